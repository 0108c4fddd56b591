/*
 * Lists the wave slots of the device's audio folder for the selected language as AudioConvertItem
 * rows. The language combo box and the shared CockpitSXInterface.audioSelection code (DE, EN or
 * FR) are kept in step both ways. The list is rebuilt from the device's index file each time this
 * page is shown or the language changes. Filenames come from the index file, while names,
 * descriptions and maximum lengths come from string resources keyed by slot number.
 */
using System;
using CockpitSX.component;
using CockpitSX.util;
using System.Windows;
using System.Windows.Controls;
using System.IO;
using CockpitSX.util.audio;

namespace CockpitSX.pages
{
    /// <summary>
    /// Interaction logic for AudioConvert.xaml
    /// </summary>
    public partial class AudioConvert : UserControl
    {
        public AudioConvert(PageSwitchInterface pageSwitch)
        {
            InitializeComponent();
            this.Resources.MergedDictionaries.Add(CockpitSXInterface.dict);

            // Add Language
            this.cmbLanguage.Items.Add((String)this.FindResource("AUDIOEDIT_GERMAN"));
            this.cmbLanguage.Items.Add((String)this.FindResource("AUDIOEDIT_ENGLISH"));
            this.cmbLanguage.Items.Add((String)this.FindResource("AUDIOEDIT_FRENCH"));

            // Any code other than EN or FR, including an unset one, falls back to index 0, German,
            // so the order of the combo items above must match these indices.
            if (CockpitSXInterface.audioSelection == "EN")
                this.cmbLanguage.SelectedIndex = 1;
            else if (CockpitSXInterface.audioSelection == "FR")
                this.cmbLanguage.SelectedIndex = 2;
            else
                this.cmbLanguage.SelectedIndex = 0;

            pageSwitch.PageChanged += OnPageChanged;
            // This is subscribed only after the initial SelectedIndex is set, so building the page
            // neither writes audioSelection nor loads the list.
            this.cmbLanguage.SelectionChanged += OnLanguageChanged;
        }

        private void OnPageChanged(Object sender, PageSwitchEventArgs args)
        {
            // PageChanged fires for every page switch, and only a switch to this instance reloads
            // the list.
            if (this.Equals(args.page))
            {
                loadWaveSettings();
            }
        }

        private void OnLanguageChanged(Object sender, EventArgs args)
        {
            if (this.cmbLanguage.SelectedIndex == 0)
                CockpitSXInterface.audioSelection = "DE";
            else if (this.cmbLanguage.SelectedIndex == 1)
                CockpitSXInterface.audioSelection = "EN";
            else
                CockpitSXInterface.audioSelection = "FR";

            loadWaveSettings();
        }

        private void loadWaveSettings()
        {
            // The list is cleared first so a reload never duplicates rows; rows added before an
            // exception stay on screen.
            this.audioList.Children.Clear();
            
            try
            {
                CockpitSX.util.audio.IndexFile file = new CockpitSX.util.audio.IndexFile(Path.Combine(CockpitSXInterface.rootDrive, "AUDIO\\" + CockpitSXInterface.audioSelection));
                file.load();

                String wavefilename;
                String wavename;
                String wavedescription;
                // Slots run from 1 to getWaveFileCount() - 1: with a count of 5, slots 1 to 4 are
                // checked and slot 0 is not listed.
                for (int i=1; i<file.getWaveFileCount(); i++)
                {
                    wavefilename = file.getWaveFilename(i);
                    wavename = StringResource.getString("WAVE_" + i);

                    // A slot is shown only if the index file has a filename for it and a WAVE_n
                    // resource exists; for slot 3 the keys are WAVE_3, WAVE_3_INFO and
                    // WAVE_3_LENGTH.
                    if (wavefilename != "" && wavename != "")
                    {
                        wavedescription = StringResource.getString("WAVE_" + i + "_INFO");

                        AudioConvertItem item = new AudioConvertItem();
                        item.Number = i;
                        item.Name = wavename;
                        item.Filenname = wavefilename;
                        item.Description = wavedescription;
                        item.MaxLength = StringResource.getString("WAVE_" + i + "_LENGTH");
                        item.ToolTip = UITool.createTooltip(wavedescription, wavename, (String)this.FindResource("FILENAME") + " " + wavefilename);

                        audioList.Children.Add(item);
                    }
                }
            }
            catch (Exception e)
            {
                MessageToast toast = new MessageToast((String)this.FindResource("AUDIOEDIT_LOAD_ERROR"), Window.GetWindow(CockpitSXInterface.launcher.getMainWindow()), true);
                toast.Show();
            }
        }
    }
}
