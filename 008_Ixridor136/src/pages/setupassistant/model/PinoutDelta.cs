/*
 * Pinout step for delta models; it is offered only when the device's wing type allows it, and it
 * has no state to set up or save.
 */
using System.Windows;
using System.Windows.Controls;

using Ixridor_1_3_6.pages.setupassistant.flaps;
using Ixridor_1_3_6.util;

namespace Ixridor_1_3_6.pages.setupassistant.model
{
    /// <summary>
    /// Interaction logic for PinoutDelta.xaml
    /// </summary>
    public partial class PinoutDelta : UserControl, SetupAssistantPageInterface
    {
        private SetupAssistantFrame parentFrame;

        /// <summary>
        /// Delta pinout page; its layout holds one fixed wiring picture, so activation changes
        /// nothing.
        /// </summary>
        public PinoutDelta(SetupAssistantFrame parentFrame)
        {
            this.parentFrame = parentFrame;
            InitializeComponent();
            Resources.MergedDictionaries.Add(IxridorInterface.dict);
        }

        public string getName()
        {
            return (string)this.FindResource("SETUP_PAGE_PINOUT");
        }

        public bool canEnter()
        {
            // Allowed only for wing type 2 or when the device reports no wing type yet; a true
            // NO_PINOUT in CustomData skips it either way.
            long? wingType = Ixridor_1_3_6.communication.IxridorDevice.getInstance().getConfigValue("system.wingtype");
            if (wingType.HasValue)
            {
                if (wingType != 2L) return false;
            }

            if (parentFrame.CustomData.ContainsKey("NO_PINOUT") && (bool)parentFrame.CustomData["NO_PINOUT"]) return false;
            return true;
        }

        /// <summary>
        /// Left empty because the picture never depends on the flaps choices that the classic and
        /// V-tail pages read.
        /// </summary>
        public void activated()
        {
        }

        public void deactivated(bool moveForward)
        {
        }
    }
}
