/*
 * Runs the outer flap servo check when flaps are controlled by a switch, alone or combined with
 * proportional input. The page layout and call order match the proportional check page. The
 * difference is that activated uses phase switch mode 2 and places fixed flap offsets on the first
 * and third flap phases. As a result, flipping the phase switch drives the outer flaps to opposite
 * ends. The direction checkbox flips those offsets, and deactivated zeroes them again along with
 * the other test values.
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
    /// Interaction logic for FlapsCheckOuterSwitch.xaml
    /// </summary>
    public partial class FlapsCheckOuterSwitch : UserControl, SetupAssistantPageInterface
    {
        /// <summary>
        /// Hosting frame whose CustomData holds the flap choices and receives the direction result.
        /// </summary>
        private SetupAssistantFrame parentFrame;

        public FlapsCheckOuterSwitch(SetupAssistantFrame parentFrame)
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
            // Accepts both switch control modes, so SWITCH_PROPORTIONAL setups see this page
            // rather than the proportional check page. As on that page, the type and control
            // entries are read without a presence check.
            return parentFrame.CustomData.ContainsKey(FlapsSettings.FlapsActivatedKey) &&
                   (bool)parentFrame.CustomData[FlapsSettings.FlapsActivatedKey] == true &&
                   (FlapsSettings.FlapsType)parentFrame.CustomData[FlapsSettings.FlapsTypeKey] != FlapsSettings.FlapsType.FLAPS4_SPOILER &&
                   ((FlapsSettings.FlapsControl)parentFrame.CustomData[FlapsSettings.FlapsControlKey] == FlapsSettings.FlapsControl.SWITCH ||
                    (FlapsSettings.FlapsControl)parentFrame.CustomData[FlapsSettings.FlapsControlKey] == FlapsSettings.FlapsControl.SWITCH_PROPORTIONAL);                   
        }

        public void activated()
        {
            string picture = "servocheck_flaps4_outer.png";

            if ((FlapsSettings.FlapsType)parentFrame.CustomData[FlapsSettings.FlapsTypeKey] == FlapsSettings.FlapsType.FLAPS6)
            {
                picture = "servocheck_flaps6_outer.png";
            }

            imgPlane.Source = ResourceManager.getImageResource("res/setupassistant/" + picture);

            Configuration cfg = IxridorDevice.getInstance().systemConfig;
            // Mode 2 with static offsets of -800 for phase 0 and +800 for phase 2 moves the outer
            // flaps to opposite ends as the switch changes phase. Phase 1 is left unchanged.
            cfg.system.flaps_phase_switch = 2;
            cfg.system.flaps_speed = 200;
            cfg.system.flaps_proportional_outer_up = 100;
            cfg.system.flaps_proportional_outer_down = 100;
            cfg.system.flaps_phase[0].static_flaps = -800;
            cfg.system.flaps_phase[2].static_flaps = 800;
            IxridorDevice.getInstance().sendConfiguration(true);

            SetupModeMessage msg1 = new SetupModeMessage();
            msg1.reset_all_axis = 1;
            IxridorDevice.getInstance().sendMessageAndReceive(SetupModeMessage.SETSETUPMODE, msg1.getBuffer());

            ServoOutputDisableMessage msg2 = new ServoOutputDisableMessage();
            msg2.state = IxridorDevice.SERVO_DISABLE_MESSAGE_ENABLE_NO_THROTTLE;
            IxridorDevice.getInstance().sendMessageAndReceive(ServoOutputDisableMessage.SERVO_OUTPUT_DISABLE, msg2.getBuffer());

            IxridorDevice.getInstance().StatusDataAvailable += new EventHandler(OnStatusData);
        }

        public void deactivated(bool moveForward)
        {
            Configuration cfg = IxridorDevice.getInstance().systemConfig;
            cfg.system.flaps_phase_switch = 0;
            cfg.system.flaps_speed = (int)ConfigurationDefaultValues.getDefaults()["system.flaps_speed"];
            cfg.system.flaps_proportional_outer_up = 0;
            cfg.system.flaps_proportional_outer_down = 0;
            // Both offsets are zeroed again, so the test positions do not remain in the
            // configuration sent below.
            cfg.system.flaps_phase[0].static_flaps = 0;
            cfg.system.flaps_phase[2].static_flaps = 0;
            IxridorDevice.getInstance().sendConfiguration(true);

            IxridorDevice.getInstance().StatusDataAvailable -= new EventHandler(OnStatusData);

            // Stored under the same outer inverted key that the proportional check page writes.
            parentFrame.CustomData[FlapsSettings.FlapsOuterInvertedKey] = cbServoDirection.IsChecked;
        }

        private void OnServoDirectionChange(object sender, RoutedEventArgs e)
        {
            Configuration cfg = IxridorDevice.getInstance().systemConfig;
            // The direction is flipped by negating the phase offsets, so -800/800 becomes
            // 800/-800. Unlike the proportional page, the outer travel values keep their sign
            // here.
            cfg.system.flaps_phase[0].static_flaps *= -1;
            cfg.system.flaps_phase[2].static_flaps *= -1;
            IxridorDevice.getInstance().sendConfiguration(true);
        }

        private void OnStatusData(object sender, EventArgs e)
        {
            this.Dispatcher.BeginInvoke((Action)(() =>
            {
                StatusMessage msg = IxridorDevice.getInstance().statusData;
                if (msg != null)
                {
                    // The slider follows the phase switch channel rather than the proportional
                    // flap channel, using the same offset of 3000 and negation.
                    inputSlider.Value = -(msg.rcin_flapsphase_switch - 3000);
                }
            }));
        }

    }
}
