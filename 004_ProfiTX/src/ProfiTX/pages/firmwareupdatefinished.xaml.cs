/*
 * Shows the firmware-finished text with the installed version put in place of $VERSION$. It adds
 * an optional message taken from update.ini in the firmware folder, then sets closeWhenDisconnect.
 */
using System;
using System.Windows.Controls;
using System.IO;
using System.Text;

using ProfiTX.component;
using ProfiTX.util;

namespace ProfiTX.pages
{
	/// <summary>
	/// Interaction logic for FirmwareUpdateFinished.xaml
	/// </summary>
	public partial class FirmwareUpdateFinished : UserControl
	{
		public FirmwareUpdateFinished(string version, string firmwarePath)
		{
			InitializeComponent();
			Resources.MergedDictionaries.Add(ProfiTXInterface.dict);
			
			lblFinishText.Content = ((string)FindResource("FIRMWAREUPDATE_FINISHED")).Replace("$VERSION$", version);
			messageText.Text = "";
			messageIcon.Visibility = System.Windows.Visibility.Hidden;
			string updateini = Path.Combine(firmwarePath, "update.ini");
			string locale = ProfiTXInterface.launcher.getData()["locale"];
			if (File.Exists(updateini))
			{
				string[] lines = File.ReadAllLines(updateini, ProfiTXModelfile.ANSI);
				string local_message = '\n' + "";
				// True means the current section is not the locale's section. Because it starts as
				// true, any lines before the first header are skipped.
				bool currSection = true;
				foreach (var line in lines)
				{
					string l = line.Trim();
					if (l.StartsWith("["))
					{
						string section = l.Trim(new char[] {'[', ']'});
						// Section names are matched case-insensitively, so with locale de the
						// lines under [DE] are collected.
						currSection = (section.ToUpper() != locale.ToUpper());
					}
					else if ((l != "") && (!currSection))
					{
						local_message += ('\n' + l);
					}
				}
				// The icon appears only when the collected lines are non-empty after trimming.
				messageText.Text = local_message.Trim();
				if (messageText.Text != "")
				{
					messageIcon.Visibility = System.Windows.Visibility.Visible;
				}
			}
			ProfiTXInterface.closeWhenDisconnect = true;
		}
	}
}
