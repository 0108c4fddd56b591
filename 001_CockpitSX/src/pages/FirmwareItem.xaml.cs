/*
 * Shows one firmware entry in a list with its version and changelog. The row highlights on hover
 * and while selected, and it reveals an install button only while selected. Clicking the row
 * selects it and raises SelectionChanged; the install button raises Clicked. This class never sets
 * Selected back to false itself.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace CockpitSX.pages
{
    /// <summary>
    /// Interaction logic for FirmwareItem.xaml
    /// </summary>
    public partial class FirmwareItem : UserControl
    {
        /// <summary>
        /// Alpha is 0, so an unselected row shows whatever lies behind it.
        /// </summary>
        private SolidColorBrush opaque = new SolidColorBrush(Color.FromArgb(0, 0, 0, 0));
        private SolidColorBrush highlighted = new SolidColorBrush(Color.FromArgb(255, 255, 180, 35));

        public FirmwareItem()
        {
            InitializeComponent();
            this.Resources.MergedDictionaries.Add(CockpitSXInterface.dict);
        }

        public String Path
        {
            get;
            set;
        }

        public String Version
        {
            get { return version.Content.ToString(); }
            set { version.Content = value; }
        }

        public String Changelog
        {
            get { return changelog.Content.ToString(); }
            set { changelog.Content = value; }
        }

        private Boolean selected = false;
        /// <summary>
        /// Besides storing the flag, the setter applies the background, the install button's
        /// visibility and the changelog width. A selected row narrows the changelog from two
        /// columns to one.
        /// </summary>
        public Boolean Selected
        {
            get { return selected; }
            set {
                selected = value;
                this.Background = value ? highlighted : opaque;
                this.install.Visibility = value ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
                Grid.SetColumnSpan(this.changelog, value ? 1 : 2);
                }
        }


        private void OnMouseEnter(object sender, MouseEventArgs e)
        {
            this.Background = highlighted;
        }

        private void OnMouseLeave(object sender, MouseEventArgs e)
        {
            // Restores the selection look rather than always clearing it, so a selected row stays
            // highlighted after the pointer leaves.
            this.Background = Selected ? highlighted : opaque;
        }

        private void OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            Selected = true;
            this.Background = highlighted;
            if (this.SelectionChanged != null)
                this.SelectionChanged(this, new EventArgs());
        }

        private void OnInstallClicked(object sender, RoutedEventArgs e)
        {
            if (this.Clicked != null)
                this.Clicked(this, new EventArgs());
        }

        public event EventHandler Clicked;

        public event EventHandler SelectionChanged;
    }
}
