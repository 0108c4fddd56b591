/*
 * Runs the outer flap servo check in the setup assistant when flaps are controlled proportionally.
 * canEnter decides from the flap choices stored in the frame's CustomData whether the page is
 * shown. activated writes temporary outer flap values into the device's shared system
 * configuration and sends it, resets all axes into setup mode, enables servo output without
 * throttle and subscribes to status updates. While the page is open, the proportional flap input
 * moves a slider and the direction checkbox flips the outer travel. deactivated undoes the
 * configuration changes, unsubscribes and stores the checkbox state for later pages.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Ixridor_1_3_6.communication;
using Ixridor_1_3_6.communication.messages;
using Ixridor_1_3_6.util;
using Ixridor_1_3_6.pages.setupassistant;

namespace Ixridor_1_3_6.pages.setupassistant.flaps
{
    /// <summary>
    /// Interaction logic for FlapsCheckOuter.xaml
    /// </summary>
    public partial class FlapsCheckOuter : UserControl, SetupAssistantPageInterface
    {
        /// <summary>
        /// Hosting frame; its CustomData carries the flap choices made on earlier pages and
        /// receives this page's result.
        /// </summary>
        private SetupAssistantFrame parentFrame;

        public FlapsCheckOuter(SetupAssistantFrame parentFrame)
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
            // The page is shown only when flaps are activated, the type is not four flaps with
            // spoiler, and control is purely proportional. Only the activated entry is checked for
            // presence, so the type and control entries must be stored whenever it is true.
            return parentFrame.CustomData.ContainsKey(FlapsSettings.FlapsActivatedKey) &&
                   (bool)parentFrame.CustomData[FlapsSettings.FlapsActivatedKey] == true &&
                   (FlapsSettings.FlapsType)parentFrame.CustomData[FlapsSettings.FlapsTypeKey] != FlapsSettings.FlapsType.FLAPS4_SPOILER &&
                    (FlapsSettings.FlapsControl)parentFrame.CustomData[FlapsSettings.FlapsControlKey] == FlapsSettings.FlapsControl.PROPORTIONAL;
        }

        public void activated()
        {
            string picture = "servocheck_flaps4_outer.png";

            // The four-flap picture is the default; only the six-flap type swaps in its own image.
            if ((FlapsSettings.FlapsType)parentFrame.CustomData[FlapsSettings.FlapsTypeKey] == FlapsSettings.FlapsType.FLAPS6)
            {
                picture = "servocheck_flaps6_outer.png";
            }

            imgPlane.Source = ResourceManager.getImageResource("res/setupassistant/" + picture);

            Configuration cfg = IxridorDevice.getInstance().systemConfig;
            // Phase switch mode 3, speed 200 and outer travel of 100 each way are temporary test
            // values; deactivated resets each of them.
            cfg.system.flaps_phase_switch = 3;
            cfg.system.flaps_speed = 200;
            cfg.system.flaps_proportional_outer_up = 100;
            cfg.system.flaps_proportional_outer_down = 100;
            IxridorDevice.getInstance().sendConfiguration(true);

            SetupModeMessage msg1 = new SetupModeMessage();
            msg1.reset_all_axis = 1;
            IxridorDevice.getInstance().sendMessageAndReceive(SetupModeMessage.SETSETUPMODE, msg1.getBuffer());

            ServoOutputDisableMessage msg2 = new ServoOutputDisableMessage();
            msg2.state = IxridorDevice.SERVO_DISABLE_MESSAGE_ENABLE_NO_THROTTLE;
            IxridorDevice.getInstance().sendMessageAndReceive(ServoOutputDisableMessage.SERVO_OUTPUT_DISABLE, msg2.getBuffer());

            // The handler is subscribed last, after the configuration and setup messages have been
            // sent.
            IxridorDevice.getInstance().StatusDataAvailable += new EventHandler(OnStatusData);
        }

        public void deactivated(bool moveForward)
        {
            Configuration cfg = IxridorDevice.getInstance().systemConfig;
            cfg.system.flaps_phase_switch = 0;
            cfg.system.flaps_speed = (int)ConfigurationDefaultValues.getDefaults()["system.flaps_speed"];
            cfg.system.flaps_proportional_outer_up = 0;
            cfg.system.flaps_proportional_outer_down = 0;
            IxridorDevice.getInstance().sendConfiguration(true);

            // A new delegate for the same method on the same instance compares equal, so this
            // removes the handler added in activated.
            IxridorDevice.getInstance().StatusDataAvailable -= new EventHandler(OnStatusData);

            // IsChecked is a nullable bool, so readers of this entry receive a boxed bool? value.
            parentFrame.CustomData[FlapsSettings.FlapsOuterInvertedKey] = cbServoDirection.IsChecked;
        }

        private void OnServoDirectionChange(object sender, RoutedEventArgs e)
        {
            Configuration cfg = IxridorDevice.getInstance().systemConfig;
            cfg.system.flaps_phase_switch = 3;
            // Negating both travel values flips the outer servo direction: 100 becomes -100, and a
            // second toggle restores 100.
            cfg.system.flaps_proportional_outer_up *= -1;
            cfg.system.flaps_proportional_outer_down *= -1;
            IxridorDevice.getInstance().sendConfiguration(true);
        }

        private void OnStatusData(object sender, EventArgs e)
        {
            this.Dispatcher.BeginInvoke((Action)(() =>
            {
                StatusMessage msg = IxridorDevice.getInstance().statusData;
                if (msg != null)
                {
                    // The raw reading is offset by 3000 and negated, so a reading of 3000 shows 0
                    // and 4000 shows -1000.
                    inputSlider.Value = -(msg.rcin_flaps_proportional_flaps - 3000);
                }
            }));
        }

    }
}
