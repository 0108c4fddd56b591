/*
 * Runs the first page of the setup assistant, where the user picks one of four routes: the full
 * assistant, a preset-based assistant, importing a .wcf configuration file, or leaving setup with
 * a default configuration. The two assistant routes clear the frame's page list after this page,
 * refill it, reset the device configuration, put the device back into setup mode with all axes
 * reset, and move to the next page. The import and exit routes leave setup mode, show a motor
 * warning, re-enable all servo outputs and close the frame. The type field remembers which route
 * built the current page list, and activated and the assistant handler use it to decide whether
 * that list is kept or rebuilt. checkVoltageAlarm runs after every configuration reset in this
 * file.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.IO;
using Ixridor_1_3_6.component;
using Ixridor_1_3_6.communication;

namespace Ixridor_1_3_6.pages.setupassistant
{
    public partial class Welcome : UserControl, SetupAssistantPageInterface
    {
        /// <summary>
        /// Frame that hosts this page; the click handlers clear its page list from index 1 onward
        /// and append the pages for the chosen route.
        /// </summary>
        private SetupAssistantFrame parentFrame = null;
        /// <summary>
        /// Sidebar created once in the constructor; activated shows it and deactivated collapses
        /// it, so it is visible only while this page is current.
        /// </summary>
        private ManualSidebar showManualBar;
        /// <summary>
        /// Route that built the current page list; it starts at 0, which matches neither constant,
        /// so the first assistant click always builds the list.
        /// </summary>
        int type;
        const int TYPE_ASSISTANT = 1;
        const int TYPE_PRESELECT = 2;
        public Welcome(SetupAssistantFrame parentFrame)
        {
            this.parentFrame = parentFrame;
            InitializeComponent();
            // Merges the shared resource dictionary so that FindResource can resolve every string
            // key used on this page.
            this.Resources.MergedDictionaries.Add(IxridorInterface.dict);
            
            // The action label starts empty and only hover handlers fill it; the preset button
            // stays disabled unless the preset check below finds files.
            lblAction.Content = "";
            btnPreset.IsEnabled = false;
            // Preset files are looked up in app_dir\ixridor\<major>.<minor>.<patch>\models, so
            // presets saved for another software version are not offered.
            string path = System.IO.Path.Combine(IxridorInterface.launcher.getData()["app_dir"], "ixridor\\" + Version.VERSION_INFO_SOFTWARE_MAJOR + "." + Version.VERSION_INFO_SOFTWARE_MINOR + "." + Version.VERSION_INFO_SOFTWARE_PATCH+"\\models");
            // Exists is tested first because Directory.GetFiles throws on a missing directory; an
            // existing but empty directory also leaves the button disabled.
            if (System.IO.Directory.Exists(path) &&  System.IO.Directory.GetFiles(path).Length > 0)
            {
                btnPreset.IsEnabled = true;
            }

            showManualBar = new ManualSidebar();
            showManualBar.Margin = new Thickness(0, 60, 0, 0);
            // The sidebar goes into the frame's root grid rather than into this control, with a
            // 60-unit top margin.
            parentFrame.getRootGrid().Children.Add(showManualBar);
        }

        public string getName()
        {
            return (string) FindResource("SETUP_PAGE_WELCOME");
        }

        public bool canEnter()
        {
            // This page has no precondition, so the frame may always enter it.
            return true;
        }

        public void activated()
        {
            // Coming back after the preset route removes the preset pages, so they cannot be
            // reached again with Next. After the assistant route the pages stay, which lets
            // btnAssistant_Click reuse them.
            if (type == TYPE_PRESELECT)
            {
                parentFrame.deletePagesFrom(1);
            }
            // Both navigation buttons are off here, so the user can only leave this page through
            // one of the route buttons.
            parentFrame.enableBackButton(false);
            parentFrame.enableNextButton(false);
            // RC input is enabled only while this page is active; deactivated turns it off again.
            IxridorInterface.rcInputEnabled = true;

            communication.messages.SetupModeMessage setupMessage = new communication.messages.SetupModeMessage();
            setupMessage.reset_all_axis = 1;
            // Each activation resets all axes in setup mode and waits for the device reply before
            // continuing.
            communication.IxridorDevice.getInstance().sendMessageAndReceive(communication.messages.SetupModeMessage.SETSETUPMODE, setupMessage.getBuffer());

            // While this page is shown the window may close freely; both assistant routes switch
            // this to a confirmation via queryClose.
            IxridorInterface.launcher.allowClose();
            showManualBar.Visibility = Visibility.Visible;

        }

        public void deactivated(bool moveForward)
        {
            IxridorInterface.rcInputEnabled = false;
            showManualBar.Visibility = Visibility.Collapsed;
        }

        private void btnAssistant_MouseEnter(object sender, MouseEventArgs e)
        {
            lblAction.Content = (string)FindResource("SETUP_WELCOME_USE_ASSISTANT");
        }
        private void btnExit_MouseEnter(object sender, MouseEventArgs e)
        {
            lblAction.Content = (string)FindResource("SETUP_WELCOME_USE_MANUAL");
        }
        private void btnImport_MouseEnter(object sender, MouseEventArgs e)
        {
            lblAction.Content = (string)FindResource("SETUP_WELCOME_USE_IMPORT");
        }
        private void btnPreset_MouseEnter(object sender, MouseEventArgs e)
        {
            lblAction.Content = (string)FindResource("SETUP_WELCOME_USE_PRESELECT");
        }
        /// <summary>
        /// Shared leave handler for all route buttons; it clears the description set by the
        /// matching MouseEnter handler.
        /// </summary>
        private void OnMouseLeave(object sender, MouseEventArgs e)
        {
            lblAction.Content = "";
        }




        private void btnAssistant_Click(object sender, RoutedEventArgs e)
        {
            // Example: first click with type 0 builds the list; returning to this page and
            // clicking again with type 1 skips the rebuild and keeps the earlier pages; after the
            // preset route, type 2 forces a rebuild.
            if (type != TYPE_ASSISTANT)
            {
                parentFrame.deletePagesFrom(1);

                // The receiver page depends on the connected device's version info: devices that
                // are not MLINK get ReceiverType, MLINK devices get ReceiverCheck.
                if (!Ixridor_1_3_6.util.VersionHelper.isMLINK(Ixridor_1_3_6.communication.IxridorDevice.getInstance().versionInfo))
                {
                    parentFrame.addPage(new ReceiverType(parentFrame));
                }
                else
                {
                    parentFrame.addPage(new ReceiverCheck(parentFrame));
                }
                parentFrame.addPage(new ReceiverHint(parentFrame));

                // Pages for every model variant are added, including the delta, classic and V-tail
                // pinouts; pages such as ServoCheckElevatorVTail decide through canEnter whether
                // they apply.
                parentFrame.addPage(new Ixridor_1_3_6.pages.setupassistant.model.ModelType(parentFrame));
                parentFrame.addPage(new Ixridor_1_3_6.pages.setupassistant.flaps.FlapsType(parentFrame));
                parentFrame.addPage(new Ixridor_1_3_6.pages.setupassistant.flaps.FlapsControl(parentFrame));

                parentFrame.addPage(new StickAssignThrottle(parentFrame));
                parentFrame.addPage(new StickAssignAileron(parentFrame));
                parentFrame.addPage(new StickAssignElevator(parentFrame));
                parentFrame.addPage(new StickAssignRudder(parentFrame));
                parentFrame.addPage(new StickAssignFlightphase(parentFrame));

                parentFrame.addPage(new Ixridor_1_3_6.pages.setupassistant.flaps.StickAssignFlapsphase(parentFrame));
                parentFrame.addPage(new Ixridor_1_3_6.pages.setupassistant.flaps.StickAssignSpoiler(parentFrame));
                parentFrame.addPage(new Ixridor_1_3_6.pages.setupassistant.flaps.StickAssignFlaps(parentFrame));

               
                parentFrame.addPage(new ReceiverCalibrateAileron(parentFrame));
                parentFrame.addPage(new ReceiverCalibrateElevator(parentFrame));
                parentFrame.addPage(new ReceiverCalibrateRudder(parentFrame));

                parentFrame.addPage(new Ixridor_1_3_6.pages.setupassistant.flaps.ReceiverCalibrateSpoiler(parentFrame));
                parentFrame.addPage(new Ixridor_1_3_6.pages.setupassistant.flaps.ReceiverCalibrateFlaps(parentFrame));

                parentFrame.addPage(new Ixridor_1_3_6.pages.setupassistant.model.PinoutDelta(parentFrame));
                parentFrame.addPage(new Ixridor_1_3_6.pages.setupassistant.model.PinoutClassic(parentFrame));
                parentFrame.addPage(new Ixridor_1_3_6.pages.setupassistant.model.PinoutVTail(parentFrame));
                
                parentFrame.addPage(new Ixridor_1_3_6.pages.setupassistant.servo.ServoCheckAileron(parentFrame));
                parentFrame.addPage(new Ixridor_1_3_6.pages.setupassistant.servo.ServoCheckElevator(parentFrame));
                parentFrame.addPage(new Ixridor_1_3_6.pages.setupassistant.servo.ServoCheckElevatorVTail(parentFrame));
                parentFrame.addPage(new Ixridor_1_3_6.pages.setupassistant.servo.ServoCheckRudder(parentFrame));
                parentFrame.addPage(new Ixridor_1_3_6.pages.setupassistant.servo.ServoCheckRudderVTail(parentFrame));

                parentFrame.addPage(new Ixridor_1_3_6.pages.setupassistant.flaps.FlapsCheckOuter(parentFrame));
                parentFrame.addPage(new Ixridor_1_3_6.pages.setupassistant.flaps.FlapsCheckOuterSwitch(parentFrame)); 
                parentFrame.addPage(new Ixridor_1_3_6.pages.setupassistant.flaps.FlapsCheckMiddle(parentFrame));
                parentFrame.addPage(new Ixridor_1_3_6.pages.setupassistant.flaps.FlapsCheckMiddleSwitch(parentFrame));
                parentFrame.addPage(new Ixridor_1_3_6.pages.setupassistant.flaps.FlapsCheckInner(parentFrame));
                parentFrame.addPage(new Ixridor_1_3_6.pages.setupassistant.flaps.FlapsCheckInnerSwitch(parentFrame));
                parentFrame.addPage(new Ixridor_1_3_6.pages.setupassistant.flaps.SpoilerCheck(parentFrame));

                parentFrame.addPage(new Ixridor_1_3_6.pages.setupassistant.sensor.SensorOrientation(parentFrame));
                parentFrame.addPage(new SensorcheckAileron(parentFrame));
                parentFrame.addPage(new SensorcheckElevator(parentFrame));
                parentFrame.addPage(new SensorcheckRudder(parentFrame));

                parentFrame.addPage(new Ixridor_1_3_6.pages.setupassistant.flaps.SpoilerConfigInfo(parentFrame));
                parentFrame.addPage(new Ixridor_1_3_6.pages.setupassistant.flaps.FlapsConfig(parentFrame));

                parentFrame.addPage(new AssistantFinished(parentFrame));

                // The configuration is reset and sent to the device before the voltage alarm
                // values are adjusted.
                communication.IxridorDevice.getInstance().resetConfiguration(false);

                communication.IxridorDevice.getInstance().sendConfiguration(false);

                checkVoltageAlarm();

                communication.messages.SetupModeMessage setupMessage = new communication.messages.SetupModeMessage();
                setupMessage.reset_all_axis = 1;
                // Setup mode is re-sent with all axes reset after the new configuration, as in
                // activated.
                communication.IxridorDevice.getInstance().sendMessageAndReceive(communication.messages.SetupModeMessage.SETSETUPMODE, setupMessage.getBuffer());
            }

            // The list must be complete before moving on, because the next page is taken from it.
            parentFrame.showNextPage();
            type = TYPE_ASSISTANT;

            // From now on, closing the window asks the localized question, since setup is in
            // progress.
            IxridorInterface.launcher.queryClose((string)FindResource("SETUP_RUNNING_CLOSE_QUESTION"));
        }
        /// <summary>
        /// Always rebuilds the list. It starts with ModelPreselect, adds StickAssignFlightphase4,
        /// and leaves out ModelType, FlapsType, FlapsControl and the flaps and spoiler check pages
        /// of the assistant route. Unlike that route, it does not send the reset configuration
        /// here.
        /// </summary>
        private void btnPreset_Click(object sender, RoutedEventArgs e)
        {
            parentFrame.deletePagesFrom(1);

            parentFrame.addPage(new ModelPreselect(parentFrame));

            if (!Ixridor_1_3_6.util.VersionHelper.isMLINK(Ixridor_1_3_6.communication.IxridorDevice.getInstance().versionInfo))
            {
                parentFrame.addPage(new ReceiverType(parentFrame));
            }
            else
            {
                parentFrame.addPage(new ReceiverCheck(parentFrame));
            }
            parentFrame.addPage(new ReceiverHint(parentFrame));

            parentFrame.addPage(new StickAssignThrottle(parentFrame));
            parentFrame.addPage(new StickAssignAileron(parentFrame));
            parentFrame.addPage(new StickAssignElevator(parentFrame));
            parentFrame.addPage(new StickAssignRudder(parentFrame));
            parentFrame.addPage(new StickAssignFlightphase(parentFrame));
            parentFrame.addPage(new StickAssignFlightphase4(parentFrame));

            parentFrame.addPage(new Ixridor_1_3_6.pages.setupassistant.flaps.StickAssignFlapsphase(parentFrame));
            parentFrame.addPage(new Ixridor_1_3_6.pages.setupassistant.flaps.StickAssignSpoiler(parentFrame));
            parentFrame.addPage(new Ixridor_1_3_6.pages.setupassistant.flaps.StickAssignFlaps(parentFrame));


            parentFrame.addPage(new ReceiverCalibrateAileron(parentFrame));
            parentFrame.addPage(new ReceiverCalibrateElevator(parentFrame));
            parentFrame.addPage(new ReceiverCalibrateRudder(parentFrame));

            parentFrame.addPage(new Ixridor_1_3_6.pages.setupassistant.flaps.ReceiverCalibrateSpoiler(parentFrame));
            parentFrame.addPage(new Ixridor_1_3_6.pages.setupassistant.flaps.ReceiverCalibrateFlaps(parentFrame));

            parentFrame.addPage(new Ixridor_1_3_6.pages.setupassistant.model.PinoutDelta(parentFrame));
            parentFrame.addPage(new Ixridor_1_3_6.pages.setupassistant.model.PinoutClassic(parentFrame));
            parentFrame.addPage(new Ixridor_1_3_6.pages.setupassistant.model.PinoutVTail(parentFrame));
           
            parentFrame.addPage(new Ixridor_1_3_6.pages.setupassistant.servo.ServoCheckAileron(parentFrame));
            parentFrame.addPage(new Ixridor_1_3_6.pages.setupassistant.servo.ServoCheckElevator(parentFrame));
            parentFrame.addPage(new Ixridor_1_3_6.pages.setupassistant.servo.ServoCheckElevatorVTail(parentFrame));
            parentFrame.addPage(new Ixridor_1_3_6.pages.setupassistant.servo.ServoCheckRudder(parentFrame));
            parentFrame.addPage(new Ixridor_1_3_6.pages.setupassistant.servo.ServoCheckRudderVTail(parentFrame));

            parentFrame.addPage(new Ixridor_1_3_6.pages.setupassistant.sensor.SensorOrientation(parentFrame));
            parentFrame.addPage(new SensorcheckAileron(parentFrame));
            parentFrame.addPage(new SensorcheckElevator(parentFrame));
            parentFrame.addPage(new SensorcheckRudder(parentFrame));

            parentFrame.addPage(new Ixridor_1_3_6.pages.setupassistant.flaps.SpoilerConfigInfo(parentFrame));
            parentFrame.addPage(new Ixridor_1_3_6.pages.setupassistant.flaps.FlapsConfig(parentFrame));

            parentFrame.addPage(new AssistantFinished(parentFrame));

            //Need to reset for preselect
            communication.IxridorDevice.getInstance().resetConfiguration(false);
            checkVoltageAlarm();

            communication.messages.SetupModeMessage setupMessage = new communication.messages.SetupModeMessage();
            setupMessage.reset_all_axis = 1;
            communication.IxridorDevice.getInstance().sendMessageAndReceive(communication.messages.SetupModeMessage.SETSETUPMODE, setupMessage.getBuffer());


            // The type is set after the list is shown, so returning to this page later makes
            // activated discard these pages.
            parentFrame.showNextPage();
            type = TYPE_PRESELECT;

            IxridorInterface.launcher.queryClose((string)FindResource("SETUP_RUNNING_CLOSE_QUESTION"));
        }
        /// <summary>
        /// Imports a saved .wcf configuration. The dialog starts in the user data path and shows
        /// the localized file type label; cancelling leaves the page unchanged.
        /// </summary>
        private void btnImport_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog openFileDialog = new Microsoft.Win32.OpenFileDialog();
            openFileDialog.Title = (string)FindResource("IMPORT_TITLE");
            openFileDialog.InitialDirectory = IxridorInterface.userDataPath;
            openFileDialog.Filter = (string)FindResource("IXRIDOR_CONFIGFILE")+" (*.wcf)|*.wcf";

            if (openFileDialog.ShowDialog() == true)
            {
                try
                {
                    string file = openFileDialog.FileName;
                    // Load, flag change and send share one try block, so an exception from any of
                    // them shows the failure toast.
                    IxridorDevice.getInstance().loadSystemConfigFromFile(file);

                    // The imported configuration is marked as not the default before it is sent to
                    // the device.
                    IxridorDevice.getInstance().setConfigValue("system.is_default", 0);

                    IxridorDevice.getInstance().sendConfiguration(false);

                    MessageToast toast = new MessageToast((string)FindResource("IMPORT_CONFIG_SUCCESSFUL"), Window.GetWindow(this), false);
                    toast.Show();

                }
                catch (System.Exception ex)
                {
                    MessageToast toast = new MessageToast((string)FindResource("IMPORT_CONFIG_FAILED"), Window.GetWindow(this), true);
                    toast.Show();
                    // After the failure toast the handler returns, so the steps below that
                    // exit setup mode and close the frame do not run.
                    return;
                }

                // Setup mode is left with no payload only after a successful import.
                IxridorDevice.getInstance().sendMessageAndReceive(communication.messages.SetupModeMessage.EXITSETUPMODE, null);

                HintWindow hint = new HintWindow();
                hint.Header = (string)FindResource("MOTOR_WARNING_TITLE");
                hint.Content = (string)FindResource("MOTOR_WARNING_TEXT");
                hint.Owner = Window.GetWindow(this);
                // The motor warning is modal, so servo outputs are re-enabled only after the user
                // dismisses it.
                hint.ShowDialog();

                communication.messages.ServoOutputDisableMessage disableMessage = new communication.messages.ServoOutputDisableMessage();
                disableMessage.state = communication.IxridorDevice.SERVO_DISABLE_MESSAGE_ENABLE_ALL;
                // All servo outputs are enabled and the call waits for the device reply before the
                // frame closes.
                communication.IxridorDevice.getInstance().sendMessageAndReceive(communication.messages.ServoOutputDisableMessage.SERVO_OUTPUT_DISABLE, disableMessage.getBuffer());
                parentFrame.close();
            }
            
        }
        /// <summary>
        /// Leaves setup without the assistant. It resets the configuration with true, where the
        /// assistant routes pass false, sends it, and notifies configuration listeners. It then
        /// ends the same way as a successful import.
        /// </summary>
        private void btnExit_Click(object sender, RoutedEventArgs e)
        {
            communication.IxridorDevice.getInstance().resetConfiguration(true);
            checkVoltageAlarm();

            communication.IxridorDevice.getInstance().sendConfiguration(false);
            // Listeners are notified after the send, so they see the configuration now on the
            // device.
            communication.IxridorDevice.getInstance().fireSystemConfigAvailable();

            communication.IxridorDevice.getInstance().sendMessageAndReceive(communication.messages.SetupModeMessage.EXITSETUPMODE, null);

            HintWindow hint = new HintWindow();
            hint.Header = (string)FindResource("MOTOR_WARNING_TITLE");
            hint.Content = (string)FindResource("MOTOR_WARNING_TEXT");
            hint.Owner = Window.GetWindow(this);
            hint.ShowDialog();

            communication.messages.ServoOutputDisableMessage disableMessage = new communication.messages.ServoOutputDisableMessage();
            disableMessage.state = communication.IxridorDevice.SERVO_DISABLE_MESSAGE_ENABLE_ALL;
            communication.IxridorDevice.getInstance().sendMessageAndReceive(communication.messages.ServoOutputDisableMessage.SERVO_OUTPUT_DISABLE, disableMessage.getBuffer());

            parentFrame.close();
        }

        /// <summary>
        /// Changes alarm values only when version info is known and the device reports at least 12
        /// servos. For example, an 8-servo device keeps its values, while a 12- or 16-servo device
        /// gets both alarm pairs set to on 118 and off 120.
        /// </summary>
        private void checkVoltageAlarm()
        {
            if (IxridorDevice.getInstance().versionInfo != null)
            {
                if (Ixridor_1_3_6.util.VersionHelper.getDeviceServoCount(IxridorDevice.getInstance().versionInfo) >= 12)
                {

                    IxridorDevice.getInstance().setConfigValue("system.voltage_alarm1_on", 118);
                    IxridorDevice.getInstance().setConfigValue("system.voltage_alarm1_off", 120);

                    IxridorDevice.getInstance().setConfigValue("system.voltage_alarm2_on", 118);
                    IxridorDevice.getInstance().setConfigValue("system.voltage_alarm2_off", 120);
                }
            }
        }
    }
}
