/*
 * Shows one model file as an editable form and writes the edits back after confirmation. The
 * constructor loads the file and fills editlist with five sections. Each section is a header label
 * followed by one EditModelDataItem per entry of one of the file's string arrays, and each row is
 * also kept in a matching list. Saving copies each row's text into the array slot of the same
 * index and calls save, so the lists and arrays must stay aligned. Saving, cancelling and an
 * unreadable file all switch the main frame to index 1.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

using ProfiTX.util;
using ProfiTX.pages.modeleditor;
using ProfiTX.component;
using System.Windows.Input;

namespace ProfiTX.pages
{ 
    public partial class EditModelData : UserControl
    {
        /// <summary>
        /// Loaded model file; its arrays fill the form and receive the edits on save.
        /// </summary>
        private ProfiTXModelfile data;
        private int modelnr;
        private String filename;

        /// <summary>
        /// Each list holds the rows built from one array, in array order, so row i edits element i
        /// of that array.
        /// </summary>
        private List<EditModelDataItem> controller = new List<EditModelDataItem>();
        private List<EditModelDataItem> controllerMixer = new List<EditModelDataItem>();
        private List<EditModelDataItem> mixername = new List<EditModelDataItem>();
        private List<EditModelDataItem> sensornames = new List<EditModelDataItem>();
        private List<EditModelDataItem> timernames = new List<EditModelDataItem>();
        /// <summary>
        /// Counts clicks on the HF-check label since the last toggle.
        /// </summary>
        private int hfCheckDisabledClick;

        public EditModelData(String filename, int modelnr)
        {
            InitializeComponent();
            this.Resources.MergedDictionaries.Add(ProfiTXInterface.dict);

            this.filename = filename;
            this.modelnr = modelnr;
            data = new ProfiTXModelfile(filename);
            // When the file is not valid, no rows are built and every list stays empty.
            if (data.valid)
            {
                tbModelName.Text = data.modelName;
                lblNumber.Content = modelnr;

                addHeader("MODELEDIT_CONTROLLER_LABEL");
                // Row descriptions come from resource keys built from the index: index 2 gives
                // MODELEDIT_CONTROLLER2. FindResource throws for a missing key, so every index
                // needs its own resource.
                for (int i = 0; i < data.controller.Length; i++)
                    controller.Add(addEditItem("MODELEDIT_CONTROLLER" + i, data.controller[i]));

                addHeader("MODELEDIT_CONTROLLERMIXER_LABEL");
                for (int i = 0; i < data.controllerMixer.Length; i++)
                    controllerMixer.Add(addEditItem("MODELEDIT_CONTROLLERMIXER" + i, data.controllerMixer[i]));

                addHeader("MODELEDIT_MIXERNAME_LABEL");
                for (int i = 0; i < data.mixername.Length; i++)
                    mixername.Add(addEditItem("MODELEDIT_MIXERNAME" + i, data.mixername[i]));

                addHeader("MODELEDIT_SENSOR_LABEL");
                for (int i = 0; i < data.sensorname.Length; i++)
                    sensornames.Add(addEditItem("MODELEDIT_SENSOR" + i, data.sensorname[i]));

                addHeader("MODELEDIT_TIMER_LABEL");
                for (int i = 0; i < data.timername.Length; i++)
                    timernames.Add(addEditItem("MODELEDIT_TIMER" + i, data.timername[i]));

                // The label shows text only while the flag is set and is empty otherwise.
                lblHFCheckDisabled.Content = data.hfcheckdisabled ? (String)this.FindResource("MODELEDIT_HFCHECKDISABLED") : "";

            }
            else
            {
                // Deferred with BeginInvoke so it runs after the constructor returns. When a
                // ModelItem opens this page, its switchTo of the page runs first, and this switch
                // back then replaces it.
                this.Dispatcher.BeginInvoke((Action)(() =>
                {
                    HintWindow dlg = new HintWindow();
                    dlg.Owner = ProfiTXInterface.launcher.getMainWindow();
                    dlg.Content = (String)this.FindResource("MODELEDIT_OPEN_ERROR");
                    dlg.Header = ProfiTXInterface.launcher.getMainWindow().Title;
                    dlg.Show();
                    ProfiTXInterface.mainFrame.switchTo(1);
                }));
            }
        }

        /// <summary>
        /// Appends a localized section title to editlist, so the order of calls sets the order of
        /// sections.
        /// </summary>
        private void addHeader(String name)
        {
            Label header = new Label();
            header.FontSize = 16.8;
            header.Content = (String)this.FindResource(name);
            editlist.Children.Add(header);
        }

        /// <summary>
        /// Appends a row showing a localized description and the current value, and returns it so
        /// the caller can keep it for saving.
        /// </summary>
        private EditModelDataItem addEditItem(String name, String value)
        {
            EditModelDataItem item = new EditModelDataItem();
            item.Description = (String)this.FindResource(name);
            item.Value = value;

            editlist.Children.Add(item);
            return item;
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            QuestionWindow dlg = new QuestionWindow();
            // Places the confirmation 160 units right of and below the main window's top-left
            // screen corner.
            Point point = Window.GetWindow(ProfiTXInterface.launcher.getMainWindow()).PointToScreen(new Point(0,0));    
            dlg.Left = point.X + 160;
            dlg.Top = point.Y + 160;
            dlg.Header = (String)this.FindResource("MODELEDIT_SAVE_QUESTION_TITLE");
            dlg.Content = (String)this.FindResource("MODELEDIT_SAVE_QUESTION_TEXT");
            dlg.Owner = Window.GetWindow(this);
            dlg.ShowDialog();
            // Nothing is written unless OK was chosen; otherwise the form keeps its edits.
            if (dlg.WasOK)
            {
                data.modelName = tbModelName.Text;

                // Each loop runs over an array's length and indexes the list filled from that same
                // array, so the indexes match.
                for (int i = 0; i < data.controller.Length; i++)
                    data.controller[i] = controller[i].Value;

                for (int i = 0; i < data.controllerMixer.Length; i++)
                    data.controllerMixer[i] = controllerMixer[i].Value;

                for (int i = 0; i < data.mixername.Length; i++)
                    data.mixername[i] = mixername[i].Value;

                for (int i = 0; i < data.sensorname.Length; i++)
                    data.sensorname[i] = sensornames[i].Value;

                for (int i = 0; i < data.timername.Length; i++)
                    data.timername[i] = timernames[i].Value;

                // data also carries any toggle of hfcheckdisabled made on this page when save is
                // called.
                data.save();

                ProfiTXInterface.mainFrame.switchTo(1);
            }
        }

        /// <summary>
        /// Leaves without calling save.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            ProfiTXInterface.mainFrame.switchTo(1);
        }

        private void OnHFDisableClicked(object sender, MouseButtonEventArgs e)
        {
            // The flag flips on the eleventh click. Clicks 1 to 10 only count; click 11 makes the
            // count 11 > 10, flips the flag, updates the label and resets the counter to 0.
            hfCheckDisabledClick++;
            if (hfCheckDisabledClick > 10)
            {
                data.hfcheckdisabled = !data.hfcheckdisabled;
                lblHFCheckDisabled.Content = data.hfcheckdisabled ? (String)this.FindResource("MODELEDIT_HFCHECKDISABLED") : "";
                hfCheckDisabledClick = 0;
            }
        }
    }
}
