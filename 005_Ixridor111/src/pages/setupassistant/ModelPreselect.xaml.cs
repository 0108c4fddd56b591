/*
 * Setup assistant page listing model presets: each .WCF file in the versioned models folder
 * becomes an item showing its name, description and picture for the current locale. The first item
 * is highlighted at start and highlight moves the selection. Leaving the page loads the selected
 * file into the device configuration.
 */
using System;
using System.Windows.Controls;
using System.IO;
using Ixridor_1_1_1.util;
using Ixridor_1_1_1.communication;

namespace Ixridor_1_1_1.pages.setupassistant
{
    /// <summary>
    /// Interaction logic for ModelPreselect.xaml
    /// </summary>
    public partial class ModelPreselect : UserControl, SetupAssistantPageInterface
    {
        private SetupAssistantFrame parentFrame;
        private ModelPreselectItem selected;

        public ModelPreselect(SetupAssistantFrame parentFrame)
        {
            this.parentFrame = parentFrame;
            this.InitializeComponent();
            this.Resources.MergedDictionaries.Add(IxridorInterface.dict);

            // Preset files are read from "ixridor\<major>.<minor>.<patch>\models" under app_dir.
            String models = Path.Combine(IxridorInterface.launcher.getData()["app_dir"], "ixridor\\" + Version.VERSION_INFO_SOFTWARE_MAJOR + "." + Version.VERSION_INFO_SOFTWARE_MINOR + "." + Version.VERSION_INFO_SOFTWARE_PATCH + "\\models");
            ModelPreselectItem firstItem = null;
            // A missing folder gives an empty list and firstItem stays null. Nothing is then
            // selected, so deactivated loads nothing.
            if (Directory.Exists(models))
            {
                foreach (String file in Directory.GetFiles(models))
                {
                    // The extension test ignores case, so .wcf and .Wcf files count too.
                    if (file.ToUpper().EndsWith(".WCF"))
                    {
                        // Name, description and picture are read for the current locale.
                        ConfigHelper.AdditionalInfo addinfo = ConfigHelper.loadAdditionalInfo(file, IxridorInterface.launcher.getData()["locale"]);
                        ModelPreselectItem item = new ModelPreselectItem(this);
                        item.setName(addinfo.name);
                        item.setDescription(addinfo.description);
                        item.setImage(addinfo.picture);
                        item.filename = file;
                        contentPane.Children.Add(item);

                        // The first matching file in the order Directory.GetFiles returns becomes
                        // the default choice; that order is not guaranteed to be alphabetical.
                        if (firstItem == null)
                        {
                            firstItem = item;
                        }
                    }
                }
            }

            highlight(firstItem);
        }

        public string getName()
        {
            // FindResource throws if the key is not in the reachable resources.
            return (string)this.FindResource("SETUP_WELCOME_BUTTON_PRESELECT");
        }

        public bool canEnter()
        {
            return true;
        }

        public void activated()
        {
        }

        /// <summary>
        /// Leaving the page with a selection loads the preset into the device config.
        /// </summary>
        public void deactivated()
        {
            if (selected != null)
            {
                IxridorDevice.getInstance().loadSystemConfigFromFile(selected.filename);
            }
        }

        /// <summary>
        /// Marks one item as chosen; null means no selection.
        /// </summary>
        public void highlight(ModelPreselectItem selecteditem)
        {
            // The loop casts every child of contentPane to ModelPreselectItem, so only such items
            // may be added to it.
            foreach (ModelPreselectItem item in contentPane.Children)
            {
                item.highlight(item == selecteditem);
            }
            this.selected = selecteditem;
        }
    }
}
