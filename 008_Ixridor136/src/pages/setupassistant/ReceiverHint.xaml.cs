/*
 * Provides an informational setup page with no device interaction, shown unless the shared
 * CustomData marks all three control channels as skipped.
 */
using System.Windows;
using System.Windows.Controls;
using Ixridor_1_3_6.communication;
using Ixridor_1_3_6.util;

namespace Ixridor_1_3_6.pages.setupassistant
{
    /// <summary>
    /// Interaction logic for ReceiverHint.xaml
    /// </summary>
    public partial class ReceiverHint : UserControl, SetupAssistantPageInterface
    {
        private SetupAssistantFrame parentFrame;

        public ReceiverHint(SetupAssistantFrame parentFrame)
        {
            this.parentFrame = parentFrame;
            this.InitializeComponent();

            this.Resources.MergedDictionaries.Add(IxridorInterface.dict);
        }

        public string getName()
        {
            return (string)FindResource("SETUP_PAGE_RECEIVERHINT");
        }

        public bool canEnter()
        {
            // Entry is refused only when AILERON, ELEVATOR and RUDDER are all present and false,
            // the same flags that make each calibration page refuse entry; any missing key lets
            // this page show.
            if (parentFrame.CustomData.ContainsKey("AILERON") && (!(bool)parentFrame.CustomData["AILERON"]) && parentFrame.CustomData.ContainsKey("ELEVATOR") && (!(bool)parentFrame.CustomData["ELEVATOR"]) && parentFrame.CustomData.ContainsKey("RUDDER") && (!(bool)parentFrame.CustomData["RUDDER"]))
            {
                return (false);
            }
            return (true);
        }

        public void activated()
        {
        }

        public void deactivated(bool moveForward)
        {
        }
    }
}
