/*
 * Backs one selectable row in the firmware list, showing a version, a date and a changelog.
 * Clicking the row marks it selected and raises SelectionChanged, so the hosting page can clear
 * the other rows. Only a selected row shows the install control, whose click is passed on through
 * Clicked. Hover and selection share one highlight brush, and the row drops back to a fully
 * transparent background (alpha 0) when it is neither hovered nor selected.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Ixridor_1_3_6.util;

namespace Ixridor_1_3_6.pages.firmwareupdate
{
    /// <summary>
    /// Interaction logic for FirmwareItem.xaml
    /// </summary>
    public partial class FirmwareItem : UserControl
    {
        /// <summary>
        /// Alpha 0, so an unselected, unhovered row lets whatever is behind it show through.
        /// </summary>
        SolidColorBrush opaque = new SolidColorBrush(Color.FromArgb(0, 0, 0, 0));
        SolidColorBrush highlighted = new SolidColorBrush(Color.FromArgb(255, 255, 180, 35));

        private bool selected = false;

        public FirmwareItem()
        {
            InitializeComponent();

            this.Resources.MergedDictionaries.Add(IxridorInterface.dict);
        }

        public string Version
        {
            get { return version.Content.ToString(); }
            set { version.Content = value; }
        }

        public string Date
        {
            get { return date.Content.ToString(); }
            set { date.Content = value; }
        }

        public string Changelog
        {
            get { return changelog.Content.ToString(); }
            set { changelog.Content = value; }
        }

        /// <summary>
        /// Setting this only changes the row's look. It never raises SelectionChanged, so code that
        /// assigns it directly has to clear the other rows itself.
        /// </summary>
        public bool Selected
        {
            get { return selected; }
            set
            {
                selected = value;
                this.Background = (value) ? highlighted : opaque;
                install.Visibility = (value) ? Visibility.Visible : Visibility.Collapsed;
                // Together with the install control's visibility, this gives the changelog one
                // grid column while the row is selected and two columns otherwise.
                Grid.SetColumnSpan(changelog, (value) ? 1 : 2);
            }
        }

        private void OnMouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            this.Background = highlighted;
        }

        private void OnMouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Leaving the row keeps the highlight if it is selected, so hover can't undo the
            // selection colour.
            this.Background = (Selected) ? highlighted : opaque;
        }

        /// <summary>
        /// This is the only place SelectionChanged is raised. The row selects itself first, and the
        /// listener then deselects the others.
        /// </summary>
        private void OnMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            Selected = true;
            this.Background = highlighted;
            if (SelectionChanged != null)
            {
                SelectionChanged(this, EventArgs.Empty);
            }
        }

        private void OnInstallClicked(object sender, RoutedEventArgs e)
        {
            if (Clicked != null)
            {
                Clicked(this, EventArgs.Empty);
            }
        }

        public event EventHandler Clicked;
        public event EventHandler SelectionChanged;


    }
}
