/*
 * A selectable list row showing a firmware version, its date and its changelog. It highlights on
 * hover, becomes selected on mouse-down and raises SelectionChanged, and raises Clicked from its
 * install button. Its selection lives in one flag, which the Selected setter keeps in step with
 * the background, the install button's visibility and the changelog's column span. Clearing the
 * other rows is left to whoever handles SelectionChanged.
 */
using System.Windows.Controls;

using System.Windows;
using System.Windows.Media;
using System;
using System.Windows.Input;

namespace Ixridor_Dispatcher.component
{
	public partial class FirmwareItem : UserControl
	{
        /// <summary>
        /// Alpha 0, so an unselected, unhovered row shows whatever lies behind it.
        /// </summary>
        private SolidColorBrush opaque = new SolidColorBrush(Color.FromArgb(0x00, 0x00, 0x00, 0x00));
        private SolidColorBrush highlighted = new SolidColorBrush(Color.FromArgb(0xFF, 0xFF, 0xB4, 0x23));
        private bool selected = false;

        public event EventHandler Clicked;
        public event EventHandler SelectionChanged;

        public FirmwareItem()
		{
			this.InitializeComponent();
            this.Resources.MergedDictionaries.Add(IxridorDispatcher.dict);
		}

        public String Version
        {
            set { this.version.Content = value; }
            get { return this.version.Content.ToString(); }
        }

        public String Date
        {
            set { this.date.Content = value; }
            get { return this.date.Content.ToString(); }
        }

        public String Changelog
        {
            set { this.changelog.Content = value; }
            get { return this.changelog.Content.ToString(); }
        }

        public Boolean Selected
        {
            set
            {
                this.selected = value;
                this.Background = value ? this.highlighted : this.opaque;
                this.install.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
                // While selected, the install button is visible and the changelog is held to one
                // column; unselected, the changelog spans two columns.
                Grid.SetColumnSpan(this.changelog, value ? 1 : 2);
            }
            get
            {
                return this.selected;
            }
        }

        private void OnMouseEnter(object sender, MouseEventArgs e)
        {
            this.Background = this.highlighted;
        }

        private void OnMouseLeave(object sender, MouseEventArgs e)
        {
            // Leaving the row keeps the highlight only on a selected row, so hovering never clears
            // a selection.
            this.Background = Selected ? this.highlighted : this.opaque;
        }

        private void OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            // The event is raised even when the row was already selected, and the property setter
            // itself raises nothing.
            this.Selected = true;
            this.Background = this.highlighted;

            if (this.SelectionChanged != null)
            {
                this.SelectionChanged(this, EventArgs.Empty);
            }
        }

        private void OnInstallClicked(object sender, RoutedEventArgs e)
        {
            if (this.Clicked != null)
            {
                this.Clicked(this, EventArgs.Empty);
            }
        }
	}
}
