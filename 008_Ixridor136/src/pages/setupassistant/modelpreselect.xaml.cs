/*
 * Lists the model presets shipped with the application and turns the chosen one into flags for
 * later assistant pages. The constructor builds one ModelPreselectItem per .wcf file in the
 * version's models folder and highlights the first. highlight marks one item, clears the shared
 * flag keys in the parent frame's CustomData and derives them again from the item's assistantInfo
 * string by substring tests. Leaving forward with a selection loads that preset file into the
 * device; any other exit clears the flags again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.IO;
using Ixridor_1_3_6.util;
using Ixridor_1_3_6.component;
using Ixridor_1_3_6.communication;
using Ixridor_1_3_6.communication.messages;
using Ixridor_1_3_6.pages.setupassistant.flaps;

namespace Ixridor_1_3_6.pages.setupassistant
{
    /// <summary>
    /// Interaction logic for ModelPreselect.xaml
    /// </summary>
    public partial class ModelPreselect : System.Windows.Controls.UserControl, SetupAssistantPageInterface
    {
        private SetupAssistantFrame parentFrame;
        /// <summary>
        /// The current item, set only through highlight; null when the folder holds no presets.
        /// </summary>
        private ModelPreselectItem selected;

        public ModelPreselect(SetupAssistantFrame parentFrame)
        {
            this.parentFrame = parentFrame;
            this.InitializeComponent();
            this.Resources.MergedDictionaries.Add(IxridorInterface.dict);

            // Preset files are read from "ixridor\<major>.<minor>.<patch>\models" under app_dir.
            String models = Path.Combine(IxridorInterface.launcher.getData()["app_dir"], "ixridor\\" + Version.VERSION_INFO_SOFTWARE_MAJOR + "." + Version.VERSION_INFO_SOFTWARE_MINOR + "." + Version.VERSION_INFO_SOFTWARE_PATCH + "\\models");
            ModelPreselectItem firstItem = null;
            // A missing folder, or one without .wcf files, leaves firstItem null, and
            // highlight(null) then only clears the flags.
            if (System.IO.Directory.Exists(models))
            {
                string[] filePaths = System.IO.Directory.GetFiles(models);
                foreach (String file in filePaths)
                {
                    // ToUpper makes the extension test case-insensitive, so both ".wcf" and ".Wcf"
                    // match.
                    if (file.ToUpper().EndsWith(".WCF"))
                    {   
                        // Name, description and picture come from the file's additional info for
                        // the launcher's locale. The file path is kept so deactivated can load it.
                        ConfigHelper.AdditionalInfo addinfo = ConfigHelper.loadAdditionalInfo(file, IxridorInterface.launcher.getData()["locale"]);
                        ModelPreselectItem item = new ModelPreselectItem(this);
                        item.setName(addinfo.name);
                        item.setDescription(addinfo.description);
                        item.setImage(addinfo.picture);
                        item.assistantInfo = addinfo.assistantInfo;
                        item.filename = file;
                        contentPane.Children.Add(item);

                        // The first matching file in GetFiles order becomes the default selection.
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
            return (string)this.FindResource("SETUP_WELCOME_BUTTON_PRESELECT");
        }

        public bool canEnter()
        {
            return true;
        }

        public void activated()
        {
            // Applying the current selection again restores the flags that a backward deactivation
            // cleared.
            highlight(selected);
        }

        public void deactivated(bool moveForward)
        {
            // Moving forward keeps the flags highlight wrote, because the return skips the reset,
            // so later pages such as AssistantFinished can read them. Going back, or having
            // nothing selected, clears them.
            if (moveForward && selected != null)
            {
                IxridorDevice.getInstance().loadSystemConfigFromFile(selected.filename);
                return;
            }
            
            resetAssistantInfo();
        }

        public void highlight(ModelPreselectItem selecteditem)
        {
            // The foreach casts every child of contentPane to ModelPreselectItem, so the panel
            // must hold only those items.
            foreach (ModelPreselectItem item in contentPane.Children)
            {
                item.highlight(item == selecteditem);
            }
            
            this.selected = selecteditem;
            
            // Clearing first means keys absent from the new item's info cannot linger from an item
            // highlighted earlier.
            resetAssistantInfo();
            if (selected == null)
            {
                return;
            }
            string info = selected.assistantInfo;
            // An empty info string leaves every flag cleared, so later pages fall back to their
            // own defaults.
            if (info != "")
            {
                // Each flag is true when its name occurs anywhere in info. For example, "PHASE1
                // PHASE3" sets PHASE1 and PHASE3 true and PHASE2 and PHASE4 false, and
                // AssistantFinished then hides phase2 and phase4.
                parentFrame.CustomData["NO_PINOUT"] = info.Contains("NO_PINOUT");
                parentFrame.CustomData["NO_FINALTEXT"] = info.Contains("NO_FINALTEXT");

                parentFrame.CustomData["AILERON"] = info.Contains("AILERON");
                parentFrame.CustomData["ELEVATOR"] = info.Contains("ELEVATOR");
                parentFrame.CustomData["RUDDER"] = info.Contains("RUDDER");

                parentFrame.CustomData["PHASE1"] = info.Contains("PHASE1");
                parentFrame.CustomData["PHASE2"] = info.Contains("PHASE2");
                parentFrame.CustomData["PHASE3"] = info.Contains("PHASE3");
                parentFrame.CustomData["PHASE4"] = info.Contains("PHASE4");

                // FLAPS4_SPOILER is tested before FLAPS4 because it contains that substring. Every
                // flaps preset also sets flaps_nofinalconfig, which makes AssistantFinished skip
                // configureFlaps' changes.
                if (info.Contains("FLAPS4_SPOILER"))
                {
                    parentFrame.CustomData["flaps_activated"] = true;
                    parentFrame.CustomData["flaps_nofinalconfig"] = true;
                    parentFrame.CustomData["flaps_type"] = FlapsSettings.FlapsType.FLAPS4_SPOILER;
                }
                else if (info.Contains("FLAPS4"))
                {
                    parentFrame.CustomData["flaps_activated"] = true;
                    parentFrame.CustomData["flaps_nofinalconfig"] = true;
                    parentFrame.CustomData["flaps_type"] = FlapsSettings.FlapsType.FLAPS4;
                }
                else if (info.Contains("FLAPS6"))
                {
                    parentFrame.CustomData["flaps_activated"] = true;
                    parentFrame.CustomData["flaps_nofinalconfig"] = true;
                    parentFrame.CustomData["flaps_type"] = FlapsSettings.FlapsType.FLAPS6;
                }

                // The same ordering reason applies: SWITCH_PROPORTIONAL contains both SWITCH and
                // PROPORTIONAL, so it is checked first. When none of the three occurs,
                // flaps_control keeps whatever value it had.
                if (info.Contains("SWITCH_PROPORTIONAL"))
                {
                    parentFrame.CustomData["flaps_control"] = FlapsSettings.FlapsControl.SWITCH_PROPORTIONAL;
                }
                else if (info.Contains("SWITCH"))
                {
                    parentFrame.CustomData["flaps_control"] = FlapsSettings.FlapsControl.SWITCH;
                }
                else if (info.Contains("PROPORTIONAL"))
                {
                    parentFrame.CustomData["flaps_control"] = FlapsSettings.FlapsControl.PROPORTIONAL;
                }
            }
        }

        /// <summary>
        /// flaps_activated is set to false rather than removed, and flaps_type and flaps_control
        /// are left in place; with flaps_activated false, configureFlaps makes no changes.
        /// </summary>
        private void resetAssistantInfo()
        {
            parentFrame.CustomData["flaps_activated"] = false;
            parentFrame.CustomData.Remove("flaps_nofinalconfig");
            parentFrame.CustomData.Remove("NO_PINOUT");
            parentFrame.CustomData.Remove("NO_FINALTEXT");
            parentFrame.CustomData.Remove("AILERON");
            parentFrame.CustomData.Remove("ELEVATOR");
            parentFrame.CustomData.Remove("RUDDER");
            parentFrame.CustomData.Remove("PHASE1");
            parentFrame.CustomData.Remove("PHASE2");
            parentFrame.CustomData.Remove("PHASE3");
            parentFrame.CustomData.Remove("PHASE4");
        }
    }
}
