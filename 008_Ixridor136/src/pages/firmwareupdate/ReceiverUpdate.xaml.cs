/*
 * Hands the device's receiver link over to tunnel or binding mode. Each handler pauses status
 * updates and sends a RECEIVERTUNNEL_START message with its own baud rate and timeout. It waits a
 * fixed time on the calling thread and then closes the device connection.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using Ixridor_1_3_6.communication;
using Ixridor_1_3_6.communication.messages;
using System.Threading;

namespace Ixridor_1_3_6.pages.firmwareupdate
{
    /// <summary>
    /// Interaction logic for ReceiverUpdate.xaml
    /// </summary>
    public partial class ReceiverUpdate : UserControl
    {       
        public ReceiverUpdate()
        {
            InitializeComponent();

            this.Resources.MergedDictionaries.Add(IxridorInterface.dict);
        }


        private void tunnel_Click(object sender, RoutedEventArgs e)
        {
            // Status polling is paused before the device leaves normal mode, and neither handler
            // resumes it.
            IxridorInterface.statusUpdatePaused = true;

            ReceiverTunnelMessage msg = new ReceiverTunnelMessage();
            msg.baudrate = 38400;
            msg.timeout = 65535;

            IxridorDevice.getInstance().sendMessage(ReceiverTunnelMessage.RECEIVERTUNNEL_START, msg.getBuffer());
            // A 500 ms pause separates sending the tunnel start from closing the connection.
            Thread.Sleep(500);

            IxridorDevice.getInstance().close();
        }

        private void binding_Click(object sender, RoutedEventArgs e)
        {
            IxridorInterface.statusUpdatePaused = true;

            ReceiverTunnelMessage msg = new ReceiverTunnelMessage();
            msg.baudrate = 115200;
            msg.timeout = 60;

            IxridorDevice.getInstance().sendMessage(ReceiverTunnelMessage.RECEIVERTUNNEL_START, msg.getBuffer());
            // The one-second pause after opening the tunnel comes before the binding reset is sent
            // through it. The 100 ms pause that follows comes before the connection is closed.
            Thread.Sleep(1000);

            IxridorDevice.getInstance().sendRXCommandResetBinding();
            Thread.Sleep(100);
            IxridorDevice.getInstance().close();          
        }
    }
}
