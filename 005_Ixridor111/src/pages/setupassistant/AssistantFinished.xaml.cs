/*
 * Last page of the setup assistant. Its exit button closes the assistant frame and sets the
 * device's system.is_default config value to 0. It then sends the configuration and shows a
 * success or failure toast over the main window. Finally it fires fireSystemConfigAvailable and
 * sends SetupModeMessage.EXITSETUPMODE to take the device out of setup mode.
 */
using System.Windows.Controls;
using Ixridor_1_1_1.pages;
using Ixridor_1_1_1.communication;
using Ixridor_1_1_1.communication.messages;
using Ixridor_1_1_1.component;
using Ixridor_1_1_1.pages.setupassistant;
using System.Windows;
using Ixridor_1_1_1.component;
using Ixridor_1_1_1.util;

namespace Ixridor_1_1_1.pages.setupassistant
{
    public partial class AssistantFinished :  UserControl, SetupAssistantPageInterface
    {
        private SetupAssistantFrame parentFrame;

        public AssistantFinished(SetupAssistantFrame parentFrame)
        {
            this.parentFrame = parentFrame;
            InitializeComponent();
            this.Resources.MergedDictionaries.Add(IxridorInterface.dict);
        }

        public string getName()
        {
            return (string)FindResource("SETUP_PAGE_ASSISTANT_FINISHED");
        }

        public bool canEnter()
        {
            return true;
        }

        public void activated()
        {

        }

        public void deactivated()
        {
            
        }

        private void btnExit_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // The frame is closed before anything is sent, so it closes even when sending fails
            // below.
            parentFrame.close();

            // An exception from setting or sending the configuration is caught and shown as the
            // failure toast, and the steps after the catch still run.
            try
            {
                IxridorDevice.getInstance().setConfigValue("system.is_default", 0L);
                IxridorDevice.getInstance().sendConfiguration(false);

                MessageToast toast = new MessageToast((string)FindResource("SEND_CONFIG_SUCCESSFUL"), Window.GetWindow(IxridorInterface.launcher.getMainWindow()), false);
                toast.Show();

            }
            catch
            {
                MessageToast toast = new MessageToast((string)FindResource("SEND_CONFIG_FAILED"), Window.GetWindow(IxridorInterface.launcher.getMainWindow()), true);
                toast.Show();
            }

            IxridorDevice.getInstance().fireSystemConfigAvailable();

            // This runs after the toast whatever the outcome, and readMessage is called directly
            // after sendMessage.
            IxridorDevice.getInstance().sendMessage(SetupModeMessage.EXITSETUPMODE);
            IxridorDevice.getInstance().readMessage();
        }
    }
}
