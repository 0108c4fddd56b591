using System.Windows;
using System.Windows.Controls;
using System;

using Ixridor_1_1_1.util;

namespace Ixridor_1_1_1.pages.setupassistant.model
{
    /// <summary>
    /// Interaction logic for PinoutVTail.xaml
    /// </summary>
    public partial class PinoutVTail : UserControl, SetupAssistantPageInterface
    {
        private SetupAssistantFrame parentFrame;

        /// <summary>
        /// Setup page that shows the V-tail wiring diagram.
        /// </summary>
        public PinoutVTail(SetupAssistantFrame parentFrame)
        {
            this.parentFrame = parentFrame;
            InitializeComponent();
            Resources.MergedDictionaries.Add(IxridorInterface.dict);
        }

        public string getName()
        {
            return (string)this.FindResource("SETUP_PAGE_PINOUT");
        }

        /// <summary>
        /// Entered only for wing type 4; when the device has no wing type yet, the page is still
        /// allowed.
        /// </summary>
        public bool canEnter()
        {
            long? wingType = Ixridor_1_1_1.communication.IxridorDevice.getInstance().getConfigValue("system.wingtype");
            if (wingType.HasValue)
            {
                if (wingType != 4L) return false;
            }

            return true;
        }

        public void activated()
        {
            imgPinout.Source = ResourceManager.getImageResource("res/setupassistant/pinout_vtail.png");
        }

        public void deactivated()
        {
        }
    }
}
