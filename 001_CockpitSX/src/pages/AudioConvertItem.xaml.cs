/*
 * Displays one audio entry of a list with its number and name, and offers two image buttons. Play
 * loads and plays the file from the device's audio folder for the current selection. Edit switches
 * the main frame to an AudioConvertOptions page built from this row's values. Hovering swaps each
 * button between its normal and highlight image. Filenname, Description and MaxLength are plain
 * values set by the owner and are only passed on when editing.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;
using CockpitSX.util;
using System.IO;

namespace CockpitSX.pages
{
    /// <summary>
    /// Interaction logic for AudioConvertItem.xaml
    /// </summary>
    public partial class AudioConvertItem : UserControl
    {
        public AudioConvertItem()
        {
            InitializeComponent();
            Resources.MergedDictionaries.Add(CockpitSXInterface.dict);
        }

        private void OnPlayMouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            btnPlay.Source = ResourceManager.getImageResource("/res/play_highlight.png");
        }

        private void OnPlayMouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            btnPlay.Source = ResourceManager.getImageResource("/res/play.png");
        }

        private void OnPlayMouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                // ConvertOrigin
                System.Media.SoundPlayer player = new System.Media.SoundPlayer();
                // Example: rootDrive "E:\", audioSelection "DE" and file "0001.wav" give
                // "E:\audio\DE\0001.wav". Any failure, such as a missing or non-WAV file, is
                // swallowed, so nothing plays.
                player.SoundLocation = System.IO.Path.Combine(CockpitSXInterface.rootDrive, "audio\\" + CockpitSXInterface.audioSelection + "\\" + this.Filenname);
                player.Load();
                player.Play();
            }
            catch
            { }
        }

        private void OnEditMouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            btnEdit.Source = ResourceManager.getImageResource("/res/edit_highlight.png");
        }

        private void OnEditMouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            btnEdit.Source = ResourceManager.getImageResource("/res/edit.png");
        }

        private void OnEditMouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            AudioConvertOptions op = new AudioConvertOptions(this.Filenname, this.Name, this.Description, this.MaxLength);
            CockpitSXInterface.mainFrame.switchTo(op);
        }

        /// <summary>
        /// Hides the inherited FrameworkElement.Name; setting it also rebuilds both tooltips with
        /// $NAME$ replaced by the new label text.
        /// </summary>
        public String Name
        {
            get
            {
                return lblName.Content.ToString();
            }
            set
            {
                lblName.Content = value;
                // SetTooltiops
                btnPlay.ToolTip = UITool.createTooltip(((string)FindResource("AUDIOEDIT_TOOLTIP_PLAY")).Replace("$NAME$", this.Name), "", "");
                btnEdit.ToolTip = UITool.createTooltip(((string)FindResource("AUDIOEDIT_TOOLTIP_EDIT")).Replace("$NAME$", this.Name), "", "");
            }
        }

        public String Filenname { get; set; }
        public String Description { get; set; }
        public String MaxLength { get; set; }

        public int Number
        {
            get
            {
                // The number is kept only as label text, so the getter parses it back; for
                // example, setting 7 stores "7" and reads back 7.
                return Convert.ToInt32(lblNumber.Content.ToString());
            }
            set
            {
                lblNumber.Content = value.ToString();
            }
        }
    }
}
