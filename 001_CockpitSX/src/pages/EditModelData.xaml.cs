/*
 * Shows one model file's names for editing and writes them back. The constructor loads the file
 * into data. It then appends to editlist a header label and one EditModelDataItem row per entry
 * for controllers, controller mixers, mixers, sensors and timers, keeping each row in a list whose
 * index matches its array slot. Saving copies every row back by that index after the user
 * confirms, then calls data.save. Both save and cancel switch the frame to page 1.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using CockpitSX.util;
using CockpitSX.component;
using Launcher;
using CockpitSX.pages.modeleditor;

namespace CockpitSX.pages
{
    /// <summary>
    /// Interaction logic for EditModelData.xaml
    /// </summary>
    public partial class EditModelData : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Each list holds the rows for one array of data, in array order, so row i edits slot i;
        /// btnSave_Click relies on this to copy the values back.
        /// </summary>
        private List<EditModelDataItem> controller = new List<EditModelDataItem>();
        private List<EditModelDataItem> controllerMixer = new List<EditModelDataItem>();
        private List<EditModelDataItem> mixername = new List<EditModelDataItem>();
        private List<EditModelDataItem> sensornames = new List<EditModelDataItem>();
        private List<EditModelDataItem> timernames = new List<EditModelDataItem>();

        private ProfiTXModelfile data;
        private int modelnr;
        private string filename;
        /// <summary>
        /// Counts clicks on the HF-check label; OnHFDisableClicked sets it back to zero after each
        /// toggle.
        /// </summary>
        private int hfCheckDisabledClick = 0;

        public EditModelData(String filename, int modelnr)
        {
            this.InitializeComponent();
            // Added before the FindResource calls below so that their lookups also search this
            // dictionary.
            this.Resources.MergedDictionaries.Add(CockpitSXInterface.dict);

            this.filename = filename;
            this.modelnr = modelnr;

            data = new ProfiTXModelfile(filename);
            // When the file is not valid, no rows are built and the page leaves instead of
            // showing.
            if (data.valid) {
                tbModelName.Text = data.modelName;
                this.lblNumber.Content = modelnr;

                // Headers and rows are appended to editlist in call order, so each header sits
                // directly above its group. Row keys are the group prefix plus the index, e.g.
                // MODELEDIT_CONTROLLER0 and MODELEDIT_CONTROLLER1, and FindResource throws for a
                // key that has no resource.
                addHeader("MODELEDIT_CONTROLLER_LABEL");
                for (int i = 0; i < data.controller.Length; i++) {
                    controller.Add(addEditItem("MODELEDIT_CONTROLLER" + i, data.controller[i]));
                }

                addHeader("MODELEDIT_CONTROLLERMIXER_LABEL");
                for (int i = 0; i < data.controllerMixer.Length; i++) {
                    controllerMixer.Add(addEditItem("MODELEDIT_CONTROLLERMIXER" + i, data.controllerMixer[i]));
                }

                addHeader("MODELEDIT_MIXERNAME_LABEL");
                for (int i = 0; i < data.mixername.Length; i++) {
                    mixername.Add(addEditItem("MODELEDIT_MIXERNAME" + i, data.mixername[i]));
                }

                addHeader("MODELEDIT_SENSOR_LABEL");
                for (int i = 0; i < data.sensorname.Length; i++) {
                    sensornames.Add(addEditItem("MODELEDIT_SENSOR" + i, data.sensorname[i]));
                }

                addHeader("MODELEDIT_TIMER_LABEL");
                for (int i = 0; i < data.timername.Length; i++) {
                    timernames.Add(addEditItem("MODELEDIT_TIMER" + i, data.timername[i]));
                }
                lblHFCheckDisabled.Content = data.hfcheckdisabled ? (string)FindResource("MODELEDIT_HFCHECKDISABLED") : "";
            } else {
                // Deferred through the dispatcher, so the hint and the switch to page 1 run after
                // the constructor returns. That is also after a caller such as
                // ModelItem.OnEditMouseUp has switched the frame to this page, so the later switch
                // wins.
                this.Dispatcher.BeginInvoke(new Action(() => {
                    HintWindow hint = new HintWindow();
                    hint.Owner = CockpitSXInterface.launcher.getMainWindow();
                    hint.Content = (string)FindResource("MODELEDIT_OPEN_ERROR");
                    hint.Header = CockpitSXInterface.launcher.getMainWindow().Title;
                    hint.Show();
                    CockpitSXInterface.mainFrame.switchTo(1);
                }));
            }
        }

        /// <summary>
        /// Appends a larger-font label showing the localized text for the key.
        /// </summary>
        private void addHeader(String name)
        {
            Label lbl = new Label();
            lbl.FontSize = 16.8;
            lbl.Content = (string)FindResource(name);
            editlist.Children.Add(lbl);
        }

        /// <summary>
        /// Appends a row captioned with the localized text for the key and prefilled with the
        /// value; the caller keeps the returned row to read it back on save.
        /// </summary>
        private EditModelDataItem addEditItem(String name, String value)
        {
            EditModelDataItem input = new EditModelDataItem();
            input.Description = (string)FindResource(name);
            input.Value = value;

            editlist.Children.Add(input);
            return input;
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            QuestionWindow dialog = new QuestionWindow();
            // The dialog is placed 160 units right of and below the screen position of the main
            // window's top-left corner.
            Point matrix = Window.GetWindow(CockpitSXInterface.launcher.getMainWindow()).PointToScreen(new Point(0, 0));
            dialog.Left = matrix.X + 160;
            dialog.Top = matrix.Y + 160;

            dialog.Header = (string)this.FindResource("MODELEDIT_SAVE_QUESTION_TITLE");
            dialog.Content = (string)FindResource("MODELEDIT_SAVE_QUESTION_TEXT");
            dialog.Owner = Window.GetWindow(this);
            dialog.ShowDialog();
            // Nothing is written unless the user confirms. Each loop is bounded by the data
            // array's length, which equals its list's count because the constructor built one row
            // per slot.
            if (dialog.WasOK) {
                data.modelName = tbModelName.Text;

                for (int i = 0; i < data.controller.Length; i++) {
                    data.controller[i] = controller[i].Value;
                }
                for (int i = 0; i < data.controllerMixer.Length; i++) {
                    data.controllerMixer[i] = controllerMixer[i].Value;
                }
                for (int i = 0; i < data.mixername.Length; i++) {
                    data.mixername[i] = mixername[i].Value;
                }
                for (int i = 0; i < data.sensorname.Length; i++) {
                    data.sensorname[i] = sensornames[i].Value;
                }
                for (int i = 0; i < data.timername.Length; i++) {
                    data.timername[i] = timernames[i].Value;
                }

                data.save();

                CockpitSXInterface.mainFrame.switchTo(1);
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Edits live only in the rows until save copies them, so leaving here discards them
            // and leaves data untouched.
            CockpitSXInterface.mainFrame.switchTo(1);
        }

        private void OnHFDisableClicked(object sender, MouseButtonEventArgs e)
        {
            // The flag flips only on the eleventh click, because the counter must exceed 10; it
            // then returns to zero, so each later toggle again takes eleven clicks. The toggle
            // changes only the loaded data, and btnSave_Click's data.save is the only shown call
            // that writes it.
            hfCheckDisabledClick++;
            if (hfCheckDisabledClick > 10) {
                data.hfcheckdisabled = !data.hfcheckdisabled;
                lblHFCheckDisabled.Content = data.hfcheckdisabled ? (string)FindResource("MODELEDIT_HFCHECKDISABLED") : "";
                hfCheckDisabledClick = 0;
            }
        }

    }
}
