/*
 * Lets the user pick an audio file, shows its format and length, plays it, and converts it into a
 * fixed destination on the device drive. The constructor fills the labels and builds the
 * destination path. Picking a file stores its path and probes it, and the play and convert buttons
 * are enabled only after that probe succeeds. Conversion resamples the chosen file and writes a
 * WAV file to the destination, then returns the main frame to its current page with a success or
 * failure toast.
 */
using System;
using System.Linq;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Microsoft.Win32;
using NAudio.Wave;

using ProfiTX.component;
using ProfiTX.util;

namespace ProfiTX.pages
{
    public partial class AudioConvertOptions : UserControl
    {
        /// <summary>
        /// Path chosen in the file dialog; it stays null until a file is picked, and both playback
        /// and conversion read from it.
        /// </summary>
        private String sourceFilename;
        /// <summary>
        /// Destination of the converted file,
        /// rootDrive\AUDIO\&lt;audioSelection&gt;\&lt;filename&gt;; it is fixed at construction, so
        /// a later change of the audio selection does not move it.
        /// </summary>
        private String profiTXFilename;

        public AudioConvertOptions(String filename, String name, String description, String maxlength)
        {
            InitializeComponent();
            this.Resources.MergedDictionaries.Add(ProfiTXInterface.dict);

            lblName.Content = name;
            txtDescription.Text = description;
            lblMaxLength.Content = maxlength;

            profiTXFilename = System.IO.Path.Combine(System.IO.Path.Combine(System.IO.Path.Combine(ProfiTXInterface.rootDrive, "AUDIO"), ProfiTXInterface.audioSelection), filename);
        }

        private void btnSelectFile_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog fileDialog = new OpenFileDialog();
            fileDialog.Title = (string)this.FindResource("AUDIOEDIT_FILEOPEN_TITLE");
            fileDialog.Filter = (string)this.FindResource("AUDIOEDIT_FILEOPEN_FILTER");

            if (fileDialog.ShowDialog() == true)
            {
                sourceFilename = fileDialog.FileName;
                lblFilename.Content = System.IO.Path.GetFileName(sourceFilename);

                checkAudioFile();
            }
        }

        private void checkAudioFile()
        {
            try
            {
                // Opening the file through Media Foundation also checks its format: an unreadable
                // file throws here, the error is logged, and the buttons are left as they were.
                MediaFoundationReader reader = new MediaFoundationReader(sourceFilename);

                string format = reader.WaveFormat.ToString();
                TimeSpan totalTime = reader.TotalTime;

                lblFileFormat.Content = format;

                // Shortens the TimeSpan text: "00:01:23.4560000" loses its leading zeros and
                // colons to become "1:23.4560000", and the fraction is then cut to two digits,
                // giving "1:23.45".
                string length = totalTime.ToString().TrimStart(new char[] { '0', ':' });
                string[] lengthParts = length.Split(new char[] { '.' });
                if (lengthParts.Count() == 2)
                {
                    string m = lengthParts[1];
                    if (m.Length > 2)
                    {
                        m = m.Substring(0, 2);
                    }
                    length = lengthParts[0] + "." + m;
                }
                // A clip under one second trims down to ".5000000", which becomes ".50" above and
                // "0.50" here.
                if (length.StartsWith("."))
                {
                    length = "0" + length;
                }

                lblLength.Content = length;

                reader.Close();

                btnConvertAndCopy.IsEnabled = true;
                btnPlayFile.IsEnabled = true;
            }
            catch(Exception e)
            {
                ErrorLogger.write(e, "Error while reading audio file: " + sourceFilename);
            }
        }

        private void btnPlayFile_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                MediaFoundationReader reader = new MediaFoundationReader(sourceFilename);
                WaveOutEvent waveOutEvent = new WaveOutEvent();
                waveOutEvent.Init(reader);
                // The method returns while audio is still playing, so the output and the reader
                // are released only when playback stops; any failure to open or start playback is
                // discarded without logging.
                waveOutEvent.PlaybackStopped += delegate
                {
                    waveOutEvent.Dispose();
                    reader.Close();
                };
                waveOutEvent.Play();
            }
            catch { }
        }

        private void btnConvertAndCopy_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                MediaFoundationReader reader = new MediaFoundationReader(sourceFilename);

                // NAudio's WaveFormat(sampleRate, bits, channels): 11025 Hz, 8-bit, mono.
                WaveFormat format = new WaveFormat(11025, 8, 1);

                using (MediaFoundationResampler resampler = new MediaFoundationResampler(reader, format))
                {
                    // Reads resampled samples until the source ends and writes them as a WAV file
                    // at the destination path.
                    WaveFileWriter.CreateWaveFile(profiTXFilename, resampler);
                }

                reader.Close();

                MessageToast toast = new MessageToast((string)this.FindResource("AUDIOEDIT_SUCCESS"),
                    Window.GetWindow(ProfiTXInterface.launcher.getMainWindow()));
                toast.Show();
                ProfiTXInterface.mainFrame.switchToCurrent(); 
            }
            catch(Exception ex)
            {
                ErrorLogger.write(ex, "Error while converting audio file: " + sourceFilename + " // " + profiTXFilename);

                MessageToast toast = new MessageToast((string)this.FindResource("AUDIOEDIT_FAILED"),
                    Window.GetWindow(ProfiTXInterface.launcher.getMainWindow()), true);
                toast.Show();
                ProfiTXInterface.mainFrame.switchToCurrent(); 
            }
        }
    }
}
