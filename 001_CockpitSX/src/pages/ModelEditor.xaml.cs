/*
 * Lists the model files found in the MODELDATA folder of the root drive as ModelItem rows. The
 * constructor subscribes to page changes. The list is reloaded each time the switcher reports this
 * control as the new page, so files changed elsewhere show up on return.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using CockpitSX.util;
using Launcher;

namespace CockpitSX.pages
{
    /// <summary>
    /// Interaction logic for ModelEditor.xaml
    /// </summary>
    public partial class ModelEditor : System.Windows.Controls.UserControl
    {
        public ModelEditor(PageSwitchInterface pageSwitch)
        {
            this.InitializeComponent();
            this.Resources.MergedDictionaries.Add(CockpitSXInterface.dict);
            pageSwitch.PageChanged += OnPageChanged;

        }

        /// <summary>
        /// Rebuilds the list from scratch, so repeated calls never show duplicate rows.
        /// </summary>
        public void load()
        {
            modelList.Children.Clear();
            String ModelDataPath = Path.Combine(CockpitSXInterface.rootDrive, "MODELDATA");
            foreach (ModelFile model in ModelFile.list(ModelDataPath)) {
                // A type without a resource gives "".
                String mtype = StringResource.getResourceString("MODELEDITOR_MODELTYP_UNKNOWN");
                // The unknown label is used only when the model has no type; otherwise the type
                // value is appended to the resource key.
                if (model.ModelType != null)
                    mtype = StringResource.getResourceString("MODELEDITOR_MODELTYP_" + model.ModelType);

                ModelItem item = new ModelItem();
                item.Number = model.Number;
                item.Name = model.Name;
                item.Type = mtype;
                // An empty or "0" link id counts as no link: the column stays blank and no tooltip
                // is set.
                if (model.LinkID == "" || model.LinkID == "0") {
                    item.ModelID = "";
                } else {
                    item.ModelID = model.LinkID;
                    item.ModelIDTooltip = (String)FindResource("MODELEDITOR_TOOLTIP_MODELID");
                }
                item.Filename = model.Filename;
                modelList.Children.Add(item);
            }
        }

        private void OnPageChanged(object sender, PageSwitchEventArgs args)
        {
            if (this.Equals(args.page))
                load();
        }
    }
}
