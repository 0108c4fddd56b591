// Stand-in for the external legacy programs (not the real ones, which are another product's and
// can't be had): the programs that WelsaRio starts for a device no plug-in takes (its
// legacy\DeviceMapping.xml) and the ROYALpro DataManager that the 011 Legacy tool starts.
// Like them it reads the language file and COM port that the starter wrote to the MLAUNCH registry
// values, shows a window with the caption the starter looks for (the first line of that language
// file in its own folder) and the values it read, and exits when the window is closed.
using System;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;

namespace LegacyStandIn
{
    internal static class Program
    {
        private const string MLAUNCH = @"Software\VB and VBA Program Settings\PRIBEVO\MLAUNCH";

        [STAThread]
        private static void Main()
        {
            string language = "english.ln";
            string comport = "1";
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(MLAUNCH))
            {
                if (key != null)
                {
                    language = key.GetValue("Language", language).ToString();
                    comport = key.GetValue("Comport", comport).ToString();
                }
            }
            string languageFile = Path.Combine(AppContext.BaseDirectory, language);
            string caption = File.Exists(languageFile) ? File.ReadAllLines(languageFile)[0] : Path.GetFileName(Environment.ProcessPath);

            Application.EnableVisualStyles();
            Form window = new Form { Text = caption, Width = 420, Height = 160 };
            window.Controls.Add(new Label { Dock = DockStyle.Fill, Text = "Language: " + language + "\r\nCOM port: COM" + comport });
            Application.Run(window);
        }
    }
}
