using System.Windows;
using System.Windows.Controls;
using System;

using Ixridor_1_1_1.util;

namespace Ixridor_1_1_1.pages.setupassistant.model
{
    /// <summary>
    /// Interaction logic for PinoutNormal.xaml
    /// </summary>
    public partial class PinoutNormal : UserControl, SetupAssistantPageInterface
    {
        private SetupAssistantFrame parentFrame;

        /// <summary>
        /// Setup page that shows the classic-tail wiring diagram.
        /// </summary>
        public PinoutNormal(SetupAssistantFrame parentFrame)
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
        /// Entered only for wing type 3; an unset wing type still allows the page.
        /// </summary>
        public bool canEnter()
        {
            long? wingType = Ixridor_1_1_1.communication.IxridorDevice.getInstance().getConfigValue("system.wingtype");
            if (wingType.HasValue)
            {
                if (wingType != 3L) return false;
            }

            return true;
        }

        public void activated()
        {
            imgPinout.Source = ResourceManager.getImageResource("res/setupassistant/pinout_classic.png");
        }

        public void deactivated()
        {
        }
    }
}
