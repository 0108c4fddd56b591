/*
 * One row of the firmware list, showing a version and a file name. Clicking the row selects it and
 * raises SelectionChanged, and the parent then deselects the other rows. The install button is
 * visible only while the row is selected and raises Clicked. Hovering highlights the row, and
 * leaving restores the look that matches the selection.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace MSBExpert.pages.firmwareupdate
{
    public partial class FirmwareItem : UserControl
    {
        public event EventHandler Clicked;
        public event EventHandler SelectionChanged;

        /// <summary>
        /// Alpha 0, so the row background is fully transparent when the row is neither selected nor
        /// hovered.
        /// </summary>
        private SolidColorBrush opaque = new SolidColorBrush(Color.FromArgb(0, 0, 0, 0));
        private SolidColorBrush highlighted = new SolidColorBrush(Color.FromArgb(255, 255, 180, 35));

        private bool selected;

        public FirmwareItem()
        {
            InitializeComponent();
            Resources.MergedDictionaries.Add(MSBExpertInterface.dict);
        }

        public string Version
        {
            get { return version.Content.ToString(); }
            set { version.Content = value; }
        }

        public string Filename
        {
            get { return filename.Content.ToString(); }
            set { filename.Content = value; }
        }

        public bool Selected
        {
            get { return selected; }
            set { 
                selected = value;
                this.Background = value ? highlighted : opaque;
                install.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
                // The file name spans two columns only while the install button is collapsed.
                Grid.SetColumnSpan(filename, value ? 1 : 2);
            }
        }

        private void OnMouseEnter(object sender, MouseEventArgs e)
        {
            this.Background = highlighted;
        }

        private void OnMouseLeave(object sender, MouseEventArgs e)
        {
            this.Background = Selected ? highlighted : opaque;
        }

        private void OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Setting Selected already applies the highlight; the event lets the parent clear the
            // other rows.
            Selected = true;
            this.Background = highlighted;
            if (SelectionChanged != null)
                SelectionChanged(this, EventArgs.Empty);
        }

        private void OnInstallClicked(object sender, RoutedEventArgs e)
        {
            if(Clicked != null)
                Clicked(this, EventArgs.Empty);
        }
    }
}
