/*
 * Handles one wave slot: the user picks a source audio file, sees its format and length, can
 * preview it, and converts it into the slot's WAV file on the device. The target path is fixed in
 * the constructor from the root drive, the current audio language and the slot filename, so a
 * later language change does not move it. sourceFilename is set only from the file dialog.
 * checkAudioFile enables the play and convert buttons once Media Foundation has opened that file.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using CockpitSX.util;
using System.IO;
using NAudio;
using NAudio.Wave.Compression;
using NAudio.Wave;
using CockpitSX.util.audio;
using CockpitSX.component;

namespace CockpitSX.pages
{
    /// <summary>
    /// Interaction logic for AudioConvertOptions.xaml
    /// </summary>
    public partial class AudioConvertOptions : UserControl
    {
        String sourceFilename;
        String profiTXFilename;

        public AudioConvertOptions(String filename, String name, String description, String maxlength)
        {
            InitializeComponent();
            this.Resources.MergedDictionaries.Add(CockpitSXInterface.dict);

            this.lblName.Content = name;
            this.txtDescription.Text = description;
            this.lblMaxLength.Content = maxlength;

            this.profiTXFilename = Path.Combine(Path.Combine(Path.Combine(CockpitSXInterface.rootDrive, "AUDIO"), CockpitSXInterface.audioSelection), filename);
        }

        private void btnSelectFile_Click(object sender, RoutedEventArgs e)
        {
            // File Open
            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
            dlg.Title = (String)this.FindResource("AUDIOEDIT_FILEOPEN_TITLE");
            dlg.Filter = (String)this.FindResource("AUDIOEDIT_FILEOPEN_FILTER");
            
            bool? result = dlg.ShowDialog();

            // A cancelled dialog leaves the previous source file and labels unchanged.
            if (result == true)
            {
                this.sourceFilename = dlg.FileName;
                this.lblFilename.Content = Path.GetFileName(this.sourceFilename);

                checkAudioFile();
            }
        }

        /// <summary>
        /// The file is read once through Media Foundation to show its WaveFormat text and duration.
        /// On failure the error is logged and the labels and buttons are not changed.
        /// </summary>
        private void checkAudioFile()
        {
            try
            {
                MediaFoundationReader mr = new MediaFoundationReader(sourceFilename);
                String format = mr.WaveFormat.ToString();
                TimeSpan span = mr.TotalTime;
                this.lblFileFormat.Content = format;

                // TimeSpan text has the form hh:mm:ss.fffffff; leading zeros and colons are
                // stripped and the fraction is cut to two digits. For example, 00:01:23.4560000
                // becomes 1:23.4560000 and then 1:23.45, while 00:00:00.5000000 becomes .5000000,
                // then .50, and then 0.50 at the check below.
                String length = span.ToString().TrimStart('0',':');
                String[] tmp = length.Split('.');
                if (tmp.Count() == 2)
                {
                    String ms = tmp[1];
                    if (ms.Length > 2)
                        ms = ms.Substring(0, 2);

                    length = tmp[0] + "." + ms;
                }

                if (length.StartsWith("."))
                    length = "0" + length;

                this.lblLength.Content = length;
                mr.Close();

                this.btnConvertAndCopy.IsEnabled = true;
                this.btnPlayFile.IsEnabled = true;
            }
            catch (Exception e)
            {
                ErrorLogger.write(e, "Error while reading audio file: " + sourceFilename);
            }
        }

        private void btnPlayFile_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                MediaFoundationReader mr = new MediaFoundationReader(sourceFilename);

                WaveOutEvent player = new WaveOutEvent();
                player.Init(mr);
                // The reader and player are released only when playback stops, because both must
                // stay open while the sound plays. The method returns as soon as Play starts, and
                // any error is ignored.
                player.PlaybackStopped += delegate
                {
                    player.Dispose();
                    mr.Close();
                };
                player.Play();
            }
            catch
            {
            }
        }

        private void btnConvertAndCopy_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                MediaFoundationReader mr = new MediaFoundationReader(sourceFilename);
                // The target format is 11025 Hz, 8-bit, mono PCM. The resampler converts the
                // source to it, and CreateWaveFile writes the whole stream to the slot's path on
                // the device.
                WaveFormat format = new WaveFormat(11025, 8, 1);
                using (var resampler = new MediaFoundationResampler(mr, format))
                {
                    WaveFileWriter.CreateWaveFile(profiTXFilename, resampler);
                }
                mr.Close();

                MessageToast toast = new MessageToast((String)this.FindResource("AUDIOEDIT_SUCCESS"),
                    Window.GetWindow(CockpitSXInterface.launcher.getMainWindow()), false);
                toast.Show();
                // On both success and failure, the main frame returns to its current page after
                // the toast.
                CockpitSXInterface.mainFrame.switchToCurrent();
            }
            catch (Exception ex)
            {
                ErrorLogger.write(ex, "Error while converting audio file: " + sourceFilename + " // " + profiTXFilename);

                MessageToast toast = new MessageToast((String)this.FindResource("AUDIOEDIT_FAILED"),
                    Window.GetWindow(CockpitSXInterface.launcher.getMainWindow()), true);
                toast.Show();
                CockpitSXInterface.mainFrame.switchToCurrent();
            }
        }
    }
}
