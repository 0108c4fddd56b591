/*
 * Shows the last setup-assistant page and, on exit, writes the assistant's results to the
 * connected device. activated reads flags from the parent frame's shared CustomData dictionary,
 * which earlier pages such as ModelPreselect fill in, to show or hide the final text and the four
 * phase rows. btnExit_Click closes the frame and lets configureFlaps patch the device's
 * systemConfig from the flaps answers in CustomData. It then sends the configuration and shows a
 * success or failure toast. Whatever the outcome, it then fires the config-available notice,
 * leaves setup mode on the device and sends a servo-output message with the ENABLE_ALL state.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Ixridor_1_3_6.communication;
using Ixridor_1_3_6.communication.messages;
using Ixridor_1_3_6.component;
using Ixridor_1_3_6.pages.setupassistant.flaps;

namespace Ixridor_1_3_6.pages.setupassistant
{
    /// <summary>
    /// Interaction logic for AssistantFinished.xaml
    /// </summary>
    public partial class AssistantFinished : System.Windows.Controls.UserControl, SetupAssistantPageInterface
    {
        /// <summary>
        /// Source of the shared CustomData dictionary and of close(); set once by the constructor
        /// and used by every step below.
        /// </summary>
        SetupAssistantFrame parentFrame;

        public AssistantFinished(SetupAssistantFrame parentFrame)
        {
            this.parentFrame = parentFrame;
            this.InitializeComponent();
            // Merged after InitializeComponent so the FindResource calls in this page can also
            // resolve entries from IxridorInterface.dict.
            this.Resources.MergedDictionaries.Add(IxridorInterface.dict);
        }

        public String getName()
        {
            return (String)this.FindResource("SETUP_PAGE_ASSISTANT_FINISHED");
        }

        public bool canEnter()
        {
            return true;
        }

        public void activated()
        {
            // The final text is hidden only when NO_FINALTEXT is present and true; a missing key,
            // as after ModelPreselect's resetAssistantInfo removes it, leaves the text visible.
            if (parentFrame.CustomData.ContainsKey("NO_FINALTEXT") && (bool)parentFrame.CustomData["NO_FINALTEXT"])
            {
                finishTextGrid.Visibility = Visibility.Collapsed;
            }
            else
            {
                finishTextGrid.Visibility = Visibility.Visible;
            }

            // The phase rows use the opposite default: each is hidden only when its PHASEn key
            // exists and is false. A preset whose info string lacks "PHASE2" therefore hides
            // phase2, while having no flags at all shows all four rows.
            if (parentFrame.CustomData.ContainsKey("PHASE1") && !(bool)parentFrame.CustomData["PHASE1"])
            {
                phase1.Visibility = Visibility.Collapsed;
            }
            else
            {
                phase1.Visibility = Visibility.Visible;
            }

            if (parentFrame.CustomData.ContainsKey("PHASE2") && !(bool)parentFrame.CustomData["PHASE2"])
            {
                phase2.Visibility = Visibility.Collapsed;
            }
            else
            {
                phase2.Visibility = Visibility.Visible;
            }

            if (parentFrame.CustomData.ContainsKey("PHASE3") && !(bool)parentFrame.CustomData["PHASE3"])
            {
                phase3.Visibility = Visibility.Collapsed;
            }
            else
            {
                phase3.Visibility = Visibility.Visible;
            }

            if (parentFrame.CustomData.ContainsKey("PHASE4") && !(bool)parentFrame.CustomData["PHASE4"])
            {
                phase4.Visibility = Visibility.Collapsed;
            }
            else
            {
                phase4.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Nothing is stored when leaving this page in either direction.
        /// </summary>
        public void deactivated(bool moveForward)
        {
        }

        private void btnExit_Click(object sender, RoutedEventArgs e)
        {
            // The frame is closed before any device work, so both toasts below are parented to the
            // launcher's main window.
            this.parentFrame.close();
            // Anything thrown in this block only changes which toast is shown. That includes a
            // missing or mistyped CustomData entry read by configureFlaps, or a failed send.
            try
            {
                // config
                configureFlaps();

                // write
                IxridorDevice.getInstance().setConfigValue("system.is_default", 0);
                // configureFlaps and the is_default write both run before this call, so their
                // changes are already made when the configuration is sent.
                IxridorDevice.getInstance().sendConfiguration(false);

                // The last argument is false here and true in the catch; besides the resource key,
                // that is the only difference between the two toasts.
                MessageToast toast = new MessageToast((String)this.FindResource("SEND_CONFIG_SUCCESSFUL"), Window.GetWindow(IxridorInterface.launcher.getMainWindow()), false);
                toast.Show();
            }
            catch
            {
                MessageToast toast = new MessageToast((String)this.FindResource("SEND_CONFIG_FAILED"), Window.GetWindow(IxridorInterface.launcher.getMainWindow()), true);
                toast.Show();
            }

            // leave
            IxridorDevice.getInstance().fireSystemConfigAvailable();
            // These steps sit outside the try, so they run after both a successful and a failed
            // send; an exception thrown from one of them is not caught in this handler.
            IxridorDevice.getInstance().sendMessageAndReceive(SetupModeMessage.EXITSETUPMODE, null);

            // The message object is only used to build the payload: its state is set to ENABLE_ALL
            // and its buffer goes out as the data of the SERVO_OUTPUT_DISABLE message.
            ServoOutputDisableMessage msg = new ServoOutputDisableMessage();
            msg.state = IxridorDevice.SERVO_DISABLE_MESSAGE_ENABLE_ALL;
            IxridorDevice.getInstance().sendMessageAndReceive(ServoOutputDisableMessage.SERVO_OUTPUT_DISABLE, msg.getBuffer());
        }

        /// <summary>
        /// Writes flaps mixer values into the device's systemConfig from the assistant's flaps
        /// answers. It acts only when flaps_activated is true and flaps_nofinalconfig is absent.
        /// ModelPreselect sets flaps_nofinalconfig for every preset that names a flaps type, so
        /// this method changes nothing for those. In the branches taken, flaps_type, flaps_control
        /// and the flaps_*_inverted flags are indexed directly, so a missing key throws into
        /// btnExit_Click's catch.
        /// </summary>
        private void configureFlaps()
        {
            Configuration systemconfig = IxridorDevice.getInstance().systemConfig;

            // in case flaps are activated
            if (parentFrame.CustomData.ContainsKey("flaps_activated") && (bool)parentFrame.CustomData["flaps_activated"] 
                    && !parentFrame.CustomData.ContainsKey("flaps_nofinalconfig"))
            {
                // Both casts need the values stored by earlier pages; a missing key or a value of
                // another type throws here.
                FlapsSettings.FlapsType type = (FlapsSettings.FlapsType)parentFrame.CustomData["flaps_type"];
                FlapsSettings.FlapsControl control = (FlapsSettings.FlapsControl)parentFrame.CustomData["flaps_control"];

                // FLAPS4_SPOILER sets only the phase switch and spoiler values and reads none of
                // the inverted flags.
                if (type == FlapsSettings.FlapsType.FLAPS4_SPOILER)
                {
                    // Proportional control uses flaps_phase_switch 3 with spoiler speed 200. The
                    // switch variants in the else branch use 2 and fixed per-phase spoiler
                    // positions instead.
                    if (control == FlapsSettings.FlapsControl.PROPORTIONAL)
                    {
                        systemconfig.system.flaps_phase_switch = 3;
                        systemconfig.system.spoiler_speed = 200;
                        systemconfig.system.spoiler_proportional_inner = -100;
                    }
                    else
                    {
                        // For SWITCH and SWITCH_PROPORTIONAL, phases 0, 1 and 2 get static spoiler
                        // values 0, 800 and 1600, a step of 800 each.
                        systemconfig.system.flaps_phase_switch = 2;
                        systemconfig.system.spoiler_proportional_inner = -100;
                        systemconfig.system.flaps_phase[0].static_spoiler = 0;
                        systemconfig.system.flaps_phase[1].static_spoiler = 800;
                        systemconfig.system.flaps_phase[2].static_spoiler = 1600;
                    }
                }
                else if (type == FlapsSettings.FlapsType.FLAPS4)
                {
                    // Proportional FLAPS4 sets speed 200 for both flaps and spoiler and
                    // proportional travel on the outer and inner pairs.
                    if (control == FlapsSettings.FlapsControl.PROPORTIONAL)
                    {
                        systemconfig.system.flaps_phase_switch = 3;
                        systemconfig.system.flaps_speed = 200;
                        systemconfig.system.flaps_aileronmix_inner = 50;

                        // The servo index returned for these function codes decides the sign of
                        // the inner aileron mix. The mix is negated only when the index is below
                        // 16 and that output's reverse is not 1. For example, reverse 0 turns 50
                        // into -50, while reverse 1 keeps 50.
                        int servopos = IxridorDevice.getInstance().findFirstServoFunctionMapped(100, 101, 102);
                        if (servopos < 16 && systemconfig.system.rcout[servopos].reverse != 1)
                        {
                            systemconfig.system.flaps_aileronmix_inner = (short)(systemconfig.system.flaps_aileronmix_inner * -1);
                        }

                        // Outer flaps travel 20 up and 20 down; flaps_outer_inverted negates both,
                        // giving -20 and -20.
                        systemconfig.system.flaps_proportional_outer_up = 20;
                        systemconfig.system.flaps_proportional_outer_down = 20;
                        if ((bool)parentFrame.CustomData["flaps_outer_inverted"])
                        {
                            systemconfig.system.flaps_proportional_outer_up = (short)(systemconfig.system.flaps_proportional_outer_up * -1);
                            systemconfig.system.flaps_proportional_outer_down = (short)(systemconfig.system.flaps_proportional_outer_down * -1);
                        }

                        // The inner pair gets the same ±20 travel, negated only by
                        // flaps_inner_inverted.
                        systemconfig.system.flaps_proportional_inner_up = 20;
                        systemconfig.system.flaps_proportional_inner_down = 20;
                        if ((bool)parentFrame.CustomData["flaps_inner_inverted"])
                        {
                            systemconfig.system.flaps_proportional_inner_up = (short)(systemconfig.system.flaps_proportional_inner_up * -1);
                            systemconfig.system.flaps_proportional_inner_down = (short)(systemconfig.system.flaps_proportional_inner_down * -1);
                        }

                        // The outer and inner spoiler mix start with opposite signs, -100 and 100,
                        // and each inverted flag negates only its own side. For example, with only
                        // outer inverted both end up at +100.
                        systemconfig.system.spoiler_speed = 200;
                        systemconfig.system.spoiler_proportional_outer = -100;
                        if ((bool)parentFrame.CustomData["flaps_outer_inverted"])
                        {
                            systemconfig.system.spoiler_proportional_outer = (short)(systemconfig.system.spoiler_proportional_outer * -1);
                        }
                        systemconfig.system.spoiler_proportional_inner = 100;
                        if ((bool)parentFrame.CustomData["flaps_inner_inverted"])
                        {
                            systemconfig.system.spoiler_proportional_inner = (short)(systemconfig.system.spoiler_proportional_inner * -1);
                        }
                    }
                    else
                    {
                        // Switch-controlled FLAPS4 (SWITCH or SWITCH_PROPORTIONAL) uses phase
                        // switch 2 with the same aileron mix and flaps travel rules as the
                        // proportional branch, but sets no flaps_speed.
                        systemconfig.system.flaps_phase_switch = 2;

                        systemconfig.system.flaps_aileronmix_inner = 50;

                        // Same sign test as the proportional branch: index below 16 and reverse
                        // not 1 negates 50 to -50.
                        int servopos = IxridorDevice.getInstance().findFirstServoFunctionMapped(100, 101, 102);
                        if (servopos < 16 && systemconfig.system.rcout[servopos].reverse != 1)
                        {
                            systemconfig.system.flaps_aileronmix_inner = (short)(systemconfig.system.flaps_aileronmix_inner * -1);
                        }

                        systemconfig.system.flaps_proportional_outer_up = 20;
                        systemconfig.system.flaps_proportional_outer_down = 20;
                        if ((bool)parentFrame.CustomData["flaps_outer_inverted"])
                        {
                            systemconfig.system.flaps_proportional_outer_up = (short)(systemconfig.system.flaps_proportional_outer_up * -1);
                            systemconfig.system.flaps_proportional_outer_down = (short)(systemconfig.system.flaps_proportional_outer_down * -1);
                        }

                        systemconfig.system.flaps_proportional_inner_up = 20;
                        systemconfig.system.flaps_proportional_inner_down = 20;
                        if ((bool)parentFrame.CustomData["flaps_inner_inverted"])
                        {
                            systemconfig.system.flaps_proportional_inner_up = (short)(systemconfig.system.flaps_proportional_inner_up * -1);
                            systemconfig.system.flaps_proportional_inner_down = (short)(systemconfig.system.flaps_proportional_inner_down * -1);
                        }

                        // Static flaps positions for phases 0, 1 and 2 are -800, 0 and 800,
                        // symmetric about phase 1.
                        systemconfig.system.flaps_phase[0].static_flaps = -800;
                        systemconfig.system.flaps_phase[1].static_flaps = 0;
                        systemconfig.system.flaps_phase[2].static_flaps = 800;
                    }

                    // SWITCH_PROPORTIONAL adds the proportional spoiler mix on top of the switch
                    // phases, with the same values and sign rules as the proportional branch.
                    // Plain SWITCH skips it.
                    if (control == FlapsSettings.FlapsControl.SWITCH_PROPORTIONAL)
                    {
                        systemconfig.system.spoiler_speed = 200;
                        systemconfig.system.spoiler_proportional_outer = -100;
                        if ((bool)parentFrame.CustomData["flaps_outer_inverted"])
                        {
                            systemconfig.system.spoiler_proportional_outer = (short)(systemconfig.system.spoiler_proportional_outer * -1);
                        }
                        systemconfig.system.spoiler_proportional_inner = 100;
                        if ((bool)parentFrame.CustomData["flaps_inner_inverted"])
                        {
                            systemconfig.system.spoiler_proportional_inner = (short)(systemconfig.system.spoiler_proportional_inner * -1);
                        }
                    }
                }
                else if (type == FlapsSettings.FlapsType.FLAPS6)
                {
                    // FLAPS6 adds a middle pair: aileron mix 60 on the middle and 30 on the inner
                    // pair. Both are negated together by the same servo reverse test, e.g. 60/30
                    // become -60/-30.
                    if (control == FlapsSettings.FlapsControl.PROPORTIONAL)
                    {
                        systemconfig.system.flaps_phase_switch = 3;
                        systemconfig.system.flaps_speed = 200;
                        systemconfig.system.flaps_aileronmix_middle = 60;
                        systemconfig.system.flaps_aileronmix_inner = 30;

                        int servopos = IxridorDevice.getInstance().findFirstServoFunctionMapped(100, 101, 102);
                        if (servopos < 16 && systemconfig.system.rcout[servopos].reverse != 1)
                        {
                            systemconfig.system.flaps_aileronmix_middle = (short)(systemconfig.system.flaps_aileronmix_middle * -1);
                            systemconfig.system.flaps_aileronmix_inner = (short)(systemconfig.system.flaps_aileronmix_inner * -1);
                        }

                        systemconfig.system.flaps_proportional_outer_up = 20;
                        systemconfig.system.flaps_proportional_outer_down = 20;
                        if ((bool)parentFrame.CustomData["flaps_outer_inverted"])
                        {
                            systemconfig.system.flaps_proportional_outer_up = (short)(systemconfig.system.flaps_proportional_outer_up * -1);
                            systemconfig.system.flaps_proportional_outer_down = (short)(systemconfig.system.flaps_proportional_outer_down * -1);
                        }

                        // The middle pair gets ±20 travel negated by flaps_middle_inverted, the
                        // one key FLAPS6 reads beyond those FLAPS4 reads.
                        systemconfig.system.flaps_proportional_middle_up = 20;
                        systemconfig.system.flaps_proportional_middle_down = 20;
                        if ((bool)parentFrame.CustomData["flaps_middle_inverted"])
                        {
                            systemconfig.system.flaps_proportional_middle_up = (short)(systemconfig.system.flaps_proportional_middle_up * -1);
                            systemconfig.system.flaps_proportional_middle_down = (short)(systemconfig.system.flaps_proportional_middle_down * -1);
                        }

                        systemconfig.system.flaps_proportional_inner_up = 20;
                        systemconfig.system.flaps_proportional_inner_down = 20;
                        if ((bool)parentFrame.CustomData["flaps_inner_inverted"])
                        {
                            systemconfig.system.flaps_proportional_inner_up = (short)(systemconfig.system.flaps_proportional_inner_up * -1);
                            systemconfig.system.flaps_proportional_inner_down = (short)(systemconfig.system.flaps_proportional_inner_down * -1);
                        }

                        // Unlike FLAPS4, the outer spoiler mix starts at +100. Signs run +100,
                        // -100 and +100 for outer, middle and inner before each inverted flag
                        // negates its own pair.
                        systemconfig.system.spoiler_speed = 200;
                        systemconfig.system.spoiler_proportional_outer = 100;
                        if ((bool)parentFrame.CustomData["flaps_outer_inverted"])
                        {
                            systemconfig.system.spoiler_proportional_outer = (short)(systemconfig.system.spoiler_proportional_outer * -1);
                        }
                        systemconfig.system.spoiler_proportional_middle = -100;
                        if ((bool)parentFrame.CustomData["flaps_middle_inverted"])
                        {
                            systemconfig.system.spoiler_proportional_middle = (short)(systemconfig.system.spoiler_proportional_middle * -1);
                        }
                        systemconfig.system.spoiler_proportional_inner = 100;
                        if ((bool)parentFrame.CustomData["flaps_inner_inverted"])
                        {
                            systemconfig.system.spoiler_proportional_inner = (short)(systemconfig.system.spoiler_proportional_inner * -1);
                        }
                    }
                    else
                    {
                        // Switch FLAPS6 has the same mix, travel and inversion rules as
                        // proportional FLAPS6, but uses phase switch 2, no flaps_speed, and fixed
                        // phase flaps positions -800, 0 and 800.
                        systemconfig.system.flaps_phase_switch = 2;

                        systemconfig.system.flaps_aileronmix_middle = 60;
                        systemconfig.system.flaps_aileronmix_inner = 30;

                        int servopos = IxridorDevice.getInstance().findFirstServoFunctionMapped(100, 101, 102);
                        if (servopos < 16 && systemconfig.system.rcout[servopos].reverse != 1)
                        {
                            systemconfig.system.flaps_aileronmix_middle = (short)(systemconfig.system.flaps_aileronmix_middle * -1);
                            systemconfig.system.flaps_aileronmix_inner = (short)(systemconfig.system.flaps_aileronmix_inner * -1);
                        }

                        systemconfig.system.flaps_proportional_outer_up = 20;
                        systemconfig.system.flaps_proportional_outer_down = 20;
                        if ((bool)parentFrame.CustomData["flaps_outer_inverted"])
                        {
                            systemconfig.system.flaps_proportional_outer_up = (short)(systemconfig.system.flaps_proportional_outer_up * -1);
                            systemconfig.system.flaps_proportional_outer_down = (short)(systemconfig.system.flaps_proportional_outer_down * -1);
                        }

                        systemconfig.system.flaps_proportional_middle_up = 20;
                        systemconfig.system.flaps_proportional_middle_down = 20;
                        if ((bool)parentFrame.CustomData["flaps_middle_inverted"])
                        {
                            systemconfig.system.flaps_proportional_middle_up = (short)(systemconfig.system.flaps_proportional_middle_up * -1);
                            systemconfig.system.flaps_proportional_middle_down = (short)(systemconfig.system.flaps_proportional_middle_down * -1);
                        }

                        systemconfig.system.flaps_proportional_inner_up = 20;
                        systemconfig.system.flaps_proportional_inner_down = 20;
                        if ((bool)parentFrame.CustomData["flaps_inner_inverted"])
                        {
                            systemconfig.system.flaps_proportional_inner_up = (short)(systemconfig.system.flaps_proportional_inner_up * -1);
                            systemconfig.system.flaps_proportional_inner_down = (short)(systemconfig.system.flaps_proportional_inner_down * -1);
                        }

                        systemconfig.system.flaps_phase[0].static_flaps = -800;
                        systemconfig.system.flaps_phase[1].static_flaps = 0;
                        systemconfig.system.flaps_phase[2].static_flaps = 800;
                    }

                    // Same spoiler values and sign rules as proportional FLAPS6, applied here only
                    // for SWITCH_PROPORTIONAL.
                    if (control == FlapsSettings.FlapsControl.SWITCH_PROPORTIONAL)
                    {
                        systemconfig.system.spoiler_speed = 200;
                        systemconfig.system.spoiler_proportional_outer = 100;
                        if ((bool)parentFrame.CustomData["flaps_outer_inverted"])
                        {
                            systemconfig.system.spoiler_proportional_outer = (short)(systemconfig.system.spoiler_proportional_outer * -1);
                        }
                        systemconfig.system.spoiler_proportional_middle = -100;
                        if ((bool)parentFrame.CustomData["flaps_middle_inverted"])
                        {
                            systemconfig.system.spoiler_proportional_middle = (short)(systemconfig.system.spoiler_proportional_middle * -1);
                        }
                        systemconfig.system.spoiler_proportional_inner = 100;
                        if ((bool)parentFrame.CustomData["flaps_inner_inverted"])
                        {
                            systemconfig.system.spoiler_proportional_inner = (short)(systemconfig.system.spoiler_proportional_inner * -1);
                        }
                    }
                }
            }
        }
    }
}
