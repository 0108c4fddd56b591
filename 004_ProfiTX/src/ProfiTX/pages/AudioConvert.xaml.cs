/*
 * Builds a list of audio items for the language chosen in a combo box, read from an index under
 * the AUDIO folder of the root drive. The constructor fills the combo box and sets its selection
 * from the shared audioSelection before it hooks SelectionChanged, so that first selection does
 * not trigger a reload. Changing the language writes audioSelection back and rebuilds the list.
 * The list is also rebuilt each time this control becomes the active page.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.IO;
using NAudio.Wave;

using ProfiTX.pages;
using ProfiTX.component;
using ProfiTX.util;
using ProfiTX.util.audio;

namespace ProfiTX.pages
{
	/// <summary>
	/// Interaction logic for AudioConvert.xaml
	/// </summary>
	public partial class AudioConvert : UserControl
	{		
		public AudioConvert(PageSwitchInterface pageSwitch)
        {
			InitializeComponent();
			Resources.MergedDictionaries.Add(ProfiTXInterface.dict);
			
			cmbLanguage.Items.Add((string)FindResource("AUDIOEDIT_GERMAN"));
			cmbLanguage.Items.Add((string)FindResource("AUDIOEDIT_ENGLISH"));
			cmbLanguage.Items.Add((string)FindResource("AUDIOEDIT_FRENCH"));
			if (ProfiTXInterface.audioSelection == "EN")
				cmbLanguage.SelectedIndex = 1;
			else if (ProfiTXInterface.audioSelection == "FR")
				cmbLanguage.SelectedIndex = 2;
			else
				cmbLanguage.SelectedIndex = 0;
			
			pageSwitch.PageChanged += OnPageChanged;			
			cmbLanguage.SelectionChanged += OnLanguageChanged;
        }

		private void OnPageChanged(object sender, PageSwitchEventArgs args)
		{
			if (this.Equals(args.page))
			{
				loadWaveSettings();
			}
		}
		
		/// <summary>
		/// Index 0 maps to DE, 1 to EN, and any other index to FR, including -1 when nothing is
		/// selected.
		/// </summary>
		private void OnLanguageChanged(object sender, EventArgs args)
		{
			if (cmbLanguage.SelectedIndex == 0)
				ProfiTXInterface.audioSelection = "DE";
			else if (cmbLanguage.SelectedIndex == 1)
				ProfiTXInterface.audioSelection = "EN";
			else
				ProfiTXInterface.audioSelection = "FR";
			loadWaveSettings();
		}
		
		private void loadWaveSettings()
		{
			audioList.Children.Clear();
			
			// If anything fails, the items already added stay in the list and a toast reports the
			// error.
			try
			{
				IndexFile index = new IndexFile(Path.Combine(ProfiTXInterface.rootDrive, "AUDIO\\" + ProfiTXInterface.audioSelection));
				index.load();
				// Entries 1 through count - 1 are visited. An entry is shown only when both its
				// filename and its WAVE_i string are non-empty.
				for (int i = 1; i < index.getWaveFileCount(); i++)
				{
					string filename = index.getWaveFilename(i);
					string description = StringResource.getString("WAVE_" + i);
					if ((filename != "") && (description != ""))
					{					
						string info = StringResource.getString("WAVE_" + i + "_INFO");
						AudioConvertItem audioItem = new AudioConvertItem();
						audioItem.Number = i;
						audioItem.Name = description;
						audioItem.Filenname = filename;
						audioItem.Description = info;
						audioItem.MaxLength = StringResource.getString("WAVE_" + i + "_LENGTH");
						audioItem.ToolTip = UITool.createTooltip(info, description, (string)FindResource("FILENAME") + " " + filename);
						audioList.Children.Add(audioItem);
					}
				}
			}
			catch
			{
				MessageToast error = new MessageToast((string)FindResource("AUDIOEDIT_LOAD_ERROR"), Window.GetWindow(ProfiTXInterface.launcher.getMainWindow()), true);
				error.Show();
			}
			
		}
	}
}
