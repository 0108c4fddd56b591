/*
 * Drives a setup-assistant page for four-flap setups with spoiler, where the user checks servo
 * direction and sets an inner flap offset. activated maps rcout[5] and rcout[6] to the inner flap
 * functions, sets phase switch source 3 and speed 200, and sends the configuration. It then enters
 * setup mode and sends the no-throttle servo output state; this page does not subscribe to status
 * data. While the offset control changes, the private TransmitThread pushes each new value to the
 * device as a single two-byte config write on a background thread, dropping values overtaken by
 * newer ones. deactivated writes the final offset into systemConfig, restores speed and phase
 * switch, and sends the whole configuration.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using Ixridor_1_3_6.communication;
using Ixridor_1_3_6.communication.messages;
using Ixridor_1_3_6.util;

namespace Ixridor_1_3_6.pages.setupassistant.flaps
{
    /// <summary>
    /// Interaction logic for SpoilerCheck.xaml
    /// </summary>
    public partial class SpoilerCheck : UserControl, SetupAssistantPageInterface
    {
        SetupAssistantFrame parentFrame;
        /// <summary>
        /// One sender per page instance, so offset writes from this page go through a single worker
        /// at a time.
        /// </summary>
        private TransmitThread offsetSendThread = new TransmitThread();

        public SpoilerCheck(SetupAssistantFrame parentFrame)
        {
            this.parentFrame = parentFrame;
            InitializeComponent();
            this.Resources.MergedDictionaries.Add(IxridorInterface.dict);
        }

        public string getName()
        {
            return (string)this.FindResource("SETUP_PAGE_FLAPSCHECK");
        }

        public bool canEnter()
        {
            return parentFrame.CustomData.ContainsKey("flaps_activated")
                && (bool)parentFrame.CustomData["flaps_activated"]
                && (FlapsSettings.FlapsType)parentFrame.CustomData["flaps_type"]
                == FlapsSettings.FlapsType.FLAPS4_SPOILER;
        }

        public void activated()
        {
            Configuration cfg = IxridorDevice.getInstance().systemConfig;
            cfg.system.rcout[5].function = (byte)OutputMapping.Function.FLP_I;
            cfg.system.rcout[5].reverse = 1;
            cfg.system.rcout[6].function = (byte)OutputMapping.Function.FLP_I_AUX;
            // Phase switch 3 is set again by OnServoDirectionChange before each resend.
            cfg.system.flaps_phase_switch = 3;
            cfg.system.flaps_speed = 200;
            IxridorDevice.getInstance().sendConfiguration(true);

            SetupModeMessage setupmode = new SetupModeMessage();
            setupmode.reset_all_axis = 1;
            IxridorDevice.getInstance().sendMessageAndReceive(SetupModeMessage.SETSETUPMODE, setupmode.getBuffer());

            ServoOutputDisableMessage disable = new ServoOutputDisableMessage();
            disable.state = IxridorDevice.SERVO_DISABLE_MESSAGE_ENABLE_NO_THROTTLE;
            IxridorDevice.getInstance().sendMessageAndReceive(ServoOutputDisableMessage.SERVO_OUTPUT_DISABLE, disable.getBuffer());
        }

        public void deactivated(bool moveForward)
        {
            Configuration cfg = IxridorDevice.getInstance().systemConfig;
            cfg.system.flaps_phase_switch = 0;
            // The latest offset goes into the full configuration here, so it is sent with
            // sendConfiguration even if the background writer has not yet sent that value.
            cfg.system.flaps_offset_inner = offset.getValue();
            cfg.system.flaps_speed = (int)ConfigurationDefaultValues.getDefaults()["system.flaps_speed"];
            IxridorDevice.getInstance().sendConfiguration(true);

            // Saved as the outer inverted flag, unlike the inner pages.
            parentFrame.CustomData["flaps_outer_inverted"] = cbServoDirection.IsChecked;
        }

        private void OnServoDirectionChange(object sender, RoutedEventArgs e)
        {
            Configuration cfg = IxridorDevice.getInstance().systemConfig;
            cfg.system.flaps_phase_switch = 3;
            // Toggles each output's reverse flag: 1 becomes 0 and any other value becomes 1, so
            // rcout[5], set to 1 in activated, alternates 0, 1, 0.
            cfg.system.rcout[5].reverse = cfg.system.rcout[5].reverse == 1 ? 0 : 1;
            cfg.system.rcout[6].reverse = cfg.system.rcout[6].reverse == 1 ? 0 : 1;
            IxridorDevice.getInstance().sendConfiguration(true);
        }

        private void OnOffsetChanged(object sender, EventArgs e)
        {
            // Hands the value to the background writer instead of sending here, so the handler
            // does not wait on a device round trip.
            offsetSendThread.transmit(offset.getValue());
        }

        private class TransmitThread
        {
            /// <summary>
            /// Non-null while a worker runs; transmit starts a new thread only when it is null, and
            /// worker clears it on exit.
            /// </summary>
            private Thread thread;
            /// <summary>
            /// Newest requested value. transmit overwrites it while the worker runs, so
            /// intermediate values may never be sent.
            /// </summary>
            private int value;
            private bool forced;

            /// <summary>
            /// Starts at 0, so a first transmit(0) is ignored unless forced.
            /// </summary>
            private int lastTransmitted;

            public void transmit(int value, bool forced = false)
            {
                // Example: 10, 20 and 30 arriving quickly. The first call starts the worker with
                // 10, the next two only replace value, and the worker then sends 30, so 20 is
                // never written.
                if (value != lastTransmitted || forced)
                {
                    this.value = value;
                    this.forced = forced;
                    if (thread == null)
                    {
                        thread = new Thread(worker);
                        thread.Start();
                    }
                }
            }

            public void worker()
            {
                // Loops until the last sent value matches the newest request; with forced set, it
                // sends once even if the value is unchanged.
                while (value != lastTransmitted || forced)
                {
                    MessageFactory.Message dataCfg = MessageFactory.getInstance().getMessage("SystemConfiguration");

                    SingleConfigValueMessage configMessage = new SingleConfigValueMessage();
                    // Writes two bytes at the byte offset of flaps_offset_inner within the
                    // SystemConfiguration message layout, looked up from the message factory on
                    // each pass.
                    configMessage.configpart = 0x00;
                    configMessage.datasize = 0x02;
                    configMessage.dataoffset = dataCfg.getFieldOffset("flaps_offset_inner");
                    // value is copied once, so both bytes and lastTransmitted come from the same
                    // number even if transmit replaces value mid-send.
                    int sending = value;
                    // toBufferInt16 encodes the number as 16 bits, and only its first two bytes
                    // are copied.
                    configMessage.data[0] = NumberConvert.toBufferInt16(sending)[0];
                    configMessage.data[1] = NumberConvert.toBufferInt16(sending)[1];

                    IxridorDevice.getInstance().sendMessageAndReceive(SingleConfigValueMessage.SETSINGLE_CONFIGVALUE, configMessage.getBuffer());

                    lastTransmitted = sending;
                    forced = false;

                    // The 20 ms pause spaces the writes out, letting rapid changes collapse into
                    // the newest value.
                    Thread.Sleep(20);
                }
                // Clearing thread lets the next transmit start a fresh worker.
                thread = null;
            }
        }
    }
}
