/*
 * A tools page whose buttons open setup assistants and the PDF manuals. Each assistant button
 * builds a SetupAssistantFrame with its pages in order, shows the first page, stretches the frame
 * to fill its host and hands it to the PageSwitchInterface from the constructor, which adds it to
 * the root grid. The servo and sensor checks hook OnAssistantClosed, so closing them sends
 * EXITSETUPMODE to the device; the RC input calibration attaches no such handler. The manual
 * buttons build a path from the launcher's app_dir and the numbers in Version, and show the
 * exception text in a HintWindow if opening fails.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Ixridor_1_3_6.pages.setupassistant;
using System.IO;
using Ixridor_1_3_6.util;
using Ixridor_1_3_6.component;
using Ixridor_1_3_6.pages;
using Ixridor_1_3_6.pages.setupassistant.flaps;
using Ixridor_1_3_6.pages.setupassistant.servo;



namespace Ixridor_1_3_6
{
    /// <summary>
    /// Interaction logic for toolseasy.xaml
    /// </summary>
    public partial class ToolsEasy : UserControl
    {
        private PageSwitchInterface pageSwitch;
        public ToolsEasy(PageSwitchInterface pageSwitch)
        {
            this.pageSwitch = pageSwitch;
            InitializeComponent();
            
            // Merged after InitializeComponent, so resource lookups from this control, such as
            // MANUAL_OPEN_FAILED_TITLE below, also search IxridorInterface.dict.
            this.Resources.MergedDictionaries.Add(IxridorInterface.dict);
        }

        private void btnRCInputCalibrate_Click(object sender, RoutedEventArgs e)
        {
            SetupAssistantFrame setupAssistant = new SetupAssistantFrame();
            setupAssistant.canExitWithPageChange = true;
            // Pages are shown in the order they are added, starting with aileron at index 0.
            setupAssistant.addPage(new ReceiverCalibrateAileron(setupAssistant));
            setupAssistant.addPage(new ReceiverCalibrateElevator(setupAssistant));
            setupAssistant.addPage(new ReceiverCalibrateRudder(setupAssistant));
            setupAssistant.addPage(new pages.setupassistant.flaps.ReceiverCalibrateSpoiler(setupAssistant));
            setupAssistant.addPage(new pages.setupassistant.flaps.ReceiverCalibrateFlaps(setupAssistant));
            
            setupAssistant.showPage(0, true);
            
            setupAssistant.VerticalAlignment = VerticalAlignment.Stretch;
            setupAssistant.HorizontalAlignment = HorizontalAlignment.Stretch;
            setupAssistant.Margin = new Thickness(0);
            // NaN width and height mean automatic size, which together with Stretch and a zero
            // margin lets the frame fill the root grid.
            setupAssistant.Width = double.NaN;
            setupAssistant.Height = double.NaN;
            this.pageSwitch.addToRootGrid(setupAssistant);

            // These flags are written into CustomData after the frame has already been shown. When
            // flaps_phase_switch is 0, neither flag is set, whatever the mappings; otherwise each
            // flag is set only when its channel mapping is not 18.
            Ixridor_1_3_6.communication.messages.Configuration sys = Ixridor_1_3_6.communication.IxridorDevice.getInstance().systemConfig;
            if(sys.system.flaps_phase_switch != 0){
                if (sys.system.rcin_channelmapping.flaps_proportional_flaps != 18){
                    setupAssistant.CustomData["show_flaps_calibration"] = true;
                }
                if (sys.system.rcin_channelmapping.flaps_proportional_spoiler != 18){
                    setupAssistant.CustomData["show_spoiler_calibration"] = true;
                }
            }
            
        }

        private void btnServoCheck_Click(object sender, RoutedEventArgs e)
        {
            SetupAssistantFrame setupAssistant = new SetupAssistantFrame();
            setupAssistant.canExitWithPageChange = true;
            setupAssistant.addPage(new ServoCheckAileron(setupAssistant));
            setupAssistant.addPage(new ServoCheckElevator(setupAssistant));
            setupAssistant.addPage(new ServoCheckRudder(setupAssistant));
            
            setupAssistant.showPage(0, true);
            
            setupAssistant.VerticalAlignment = VerticalAlignment.Stretch;
            setupAssistant.HorizontalAlignment = HorizontalAlignment.Stretch;
            setupAssistant.Margin = new Thickness(0);
            setupAssistant.Width = double.NaN;
            setupAssistant.Height = double.NaN;
            // The handler is attached before the frame goes into the root grid, so closing this
            // assistant sends EXITSETUPMODE through OnAssistantClosed.
            setupAssistant.Closing += OnAssistantClosed;
            this.pageSwitch.addToRootGrid(setupAssistant);
        }

        private void btnSensorCheck_Click(object sender, RoutedEventArgs e)
        {
            SetupAssistantFrame setupAssistant = new SetupAssistantFrame();
            setupAssistant.canExitWithPageChange = true;
            setupAssistant.addPage(new SensorcheckAileron(setupAssistant));
            setupAssistant.addPage(new SensorcheckElevator(setupAssistant));
            setupAssistant.addPage(new SensorcheckRudder(setupAssistant));
            
            setupAssistant.showPage(0, true);
            
            setupAssistant.VerticalAlignment = VerticalAlignment.Stretch;
            setupAssistant.HorizontalAlignment = HorizontalAlignment.Stretch;
            setupAssistant.Margin = new Thickness(0);
            setupAssistant.Width = double.NaN;
            setupAssistant.Height = double.NaN;
            // Same exit handling as the servo check.
            setupAssistant.Closing += OnAssistantClosed;
            this.pageSwitch.addToRootGrid(setupAssistant);
        }

        private void btnShowManual_Click(object sender, RoutedEventArgs e)
        {
            Dictionary<string, string> launcherdata = IxridorInterface.launcher.getData();
            // A missing app_dir key throws inside this try, so it ends in the hint window with the
            // exception's message, just as a failing openPDF does.
            try
            {
                // The path is app_dir\ixridor\MAJOR.MINOR.PATCH\manual.pdf. With version 1.3.6
                // that gives "ixridor\1.3.6\manual.pdf".
                PDFUtil.openPDF(Path.Combine(launcherdata["app_dir"],"ixridor\\" + Version.VERSION_INFO_SOFTWARE_MAJOR + "." + Version.VERSION_INFO_SOFTWARE_MINOR + "." + Version.VERSION_INFO_SOFTWARE_PATCH + "\\manual.pdf"));
            }
            catch (Exception ex)
            {
                // The header comes from the merged resources, and the body is the raw exception
                // message.
                HintWindow warningWindow = new HintWindow();
                warningWindow.Header = (string)this.FindResource("MANUAL_OPEN_FAILED_TITLE");
                warningWindow.Content = ex.Message;
                warningWindow.Owner = Window.GetWindow(this);
                warningWindow.ShowDialog();
            }
        }

        private void btnShowExtendedManual_Click(object sender, RoutedEventArgs e)
        {
            Dictionary<string, string> launcherdata = IxridorInterface.launcher.getData();
            try
            {
                string fn = Path.Combine(launcherdata["app_dir"], "ixridor\\" + Version.VERSION_INFO_SOFTWARE_MAJOR + "." + Version.VERSION_INFO_SOFTWARE_MINOR + "." + Version.VERSION_INFO_SOFTWARE_PATCH + "\\Ixridor erweiterte Anleitung.pdf");
                // Any locale other than english or french keeps the German file name. With locale
                // "french" and version 1.3.6, the file is app_dir\ixridor\1.3.6\Ixridor
                // instructions avancees.pdf.
                if (launcherdata["locale"] == "english")
                {
                    fn = Path.Combine(launcherdata["app_dir"], "ixridor\\" + Version.VERSION_INFO_SOFTWARE_MAJOR + "." + Version.VERSION_INFO_SOFTWARE_MINOR + "." + Version.VERSION_INFO_SOFTWARE_PATCH + "\\Ixridor advanced manual.pdf");
                } 
                else if(launcherdata["locale"] == "french"){
                    fn = Path.Combine(launcherdata["app_dir"], "ixridor\\" + Version.VERSION_INFO_SOFTWARE_MAJOR + "." + Version.VERSION_INFO_SOFTWARE_MINOR + "." + Version.VERSION_INFO_SOFTWARE_PATCH + "\\Ixridor instructions avancees.pdf");
                }
                PDFUtil.openPDF(fn);
            }
            catch (Exception ex)
            {
                HintWindow warningWindow = new HintWindow();
                warningWindow.Header = (string)this.FindResource("MANUAL_OPEN_FAILED_TITLE");
                warningWindow.Content = ex.Message;
                warningWindow.Owner = Window.GetWindow(this);
                warningWindow.ShowDialog();
            }
        }
        public void OnAssistantClosed(object sender, EventArgs args)
        {
            // Sends EXITSETUPMODE and waits for the device's reply; the returned message is not
            // inspected.
            communication.IxridorDevice.getInstance().sendMessageAndReceive(communication.messages.SetupModeMessage.EXITSETUPMODE, null);
        }

    }

    
}
