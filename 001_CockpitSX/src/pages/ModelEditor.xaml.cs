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
        /// Rebuilds the list from scratch, so repeated calls never show duplicate rows. Only files
        /// named "&lt;number&gt;_&lt;name&gt;.xml" (any case) are shown, sorted by full path.
        /// </summary>
        public void load()
        {
            modelList.Children.Clear();
            String ModelDataPath = Path.Combine(CockpitSXInterface.rootDrive, "MODELDATA");
            if (Directory.Exists(ModelDataPath)) {
                String[] files = Directory.GetFiles(ModelDataPath);
                Array.Sort(files);
                foreach (String file in files) {
                    // Upper-cased, so the model name shown to the user is upper case too. For
                    // example "3_Glider.xml" becomes number 3, name "GLIDER".
                    String name = Path.GetFileName(file).ToUpper();
                    if (name.IndexOf("_") != -1 && name.EndsWith(".XML")) {
                        String no = name.Substring(0, name.IndexOf("_"));
                        String mname = name.Substring(name.IndexOf("_")+1);
                        mname = mname.Substring(0, mname.Length-".xml".Length);
                        String mtype = StringResource.getResourceString("MODELEDITOR_MODELTYP_UNKNOWN");

                        try {
                            String tmp = File.ReadAllText(file);
                            // A simple text scan rather than an XML parse. If the tag is missing,
                            // or the type has no resource, the exception is swallowed and the type
                            // stays "unknown".
                            String tmp2 = tmp.Substring(tmp.IndexOf("<modelType>") + "<modelType>".Length);
                            tmp2 = tmp2.Substring(0, tmp2.IndexOf("<")).Trim();
                            mtype = StringResource.getResourceString("MODELEDITOR_MODELTYP_" + tmp2);
                        }
                        catch { }

                        String linkID = "";
                        try
                        {
                            String tmp = File.ReadAllText(file);
                            String tmp2 = tmp.Substring(tmp.IndexOf("<linkID>") + "<linkID>".Length);
                            tmp2 = tmp2.Substring(0, tmp2.IndexOf("<")).Trim();

                            // Used only as a check: linkID is kept only if the text parses as a
                            // 16-bit integer, otherwise it stays empty.
                            short num = Convert.ToInt16(tmp2);
                            linkID = tmp2;
                        }
                        catch { }

                        ModelItem item = new ModelItem();
                        // Throws if the part before "_" is not a number, which ends the whole
                        // load.
                        item.Number = Convert.ToInt32(no);
                        item.Name = mname;
                        item.Type = mtype;
                        // A link ID of 0 is treated as no link, so neither the ID nor its tooltip
                        // is shown.
                        if (linkID == "" || linkID == "0") {
                            item.ModelID = "";
                        } else {
                            item.ModelID = linkID;
                            item.ModelIDTooltip = (String)FindResource("MODELEDITOR_TOOLTIP_MODELID");
                        }
                        item.Filename = file;
                        modelList.Children.Add(item);

                    }
                }
            }
        }

        private void OnPageChanged(object sender, PageSwitchEventArgs args)
        {
            // Reloads only when this page becomes active, so files changed on the drive show up on
            // each visit.
            if (this.Equals(args.page))
                load();
        }
    }
}
