/*
 * A row of image buttons built from the StackPanel children of buttonPanel, which tracks three
 * indexes, each reported through its own event: the selected one, the one under the pointer, and
 * one picked with Ctrl+right-click. The constructor tags every panel and its first image with the
 * panel's position in panelList and imageList, and each mouse handler reads that tag from the
 * sending image to find its button. Selecting paints the chosen panel white and every other panel
 * transparent. Hovering paints a panel orange unless it is selected, and leaving makes it
 * transparent again.
 */
namespace MSBExpert.component
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using MSBExpert.util;

    /// <summary>
    /// Interaction logic for Toolbar.xaml
    /// </summary>
    public partial class Toolbar : UserControl
    {
        /// <summary>
        /// selectedindex starts at the first button, while -1 in the other two indexes means no
        /// button.
        /// </summary>
        private int selectedindex = 0;
        private int highlightedindex = -1;
        private int specialselectedindex = -1;
        private List<StackPanel> panelList = new List<StackPanel>();
        private List<Image> imageList = new List<Image>();

        /// <summary>
        /// Alpha 0 makes this brush fully transparent, so despite its name it clears a panel's
        /// background.
        /// </summary>
        private SolidColorBrush opaque = new SolidColorBrush(Color.FromArgb(0, 0, 0, 0));
        private SolidColorBrush selected = new SolidColorBrush(Color.FromArgb(255, 255, 255, 255));
        private SolidColorBrush highlighted = new SolidColorBrush(Color.FromArgb(255, 255, 180, 35));

        public Toolbar()
        {
            this.InitializeComponent();

            int i = 0;
            foreach (UIElement child in buttonPanel.Children)
            {
                // Children that are not StackPanels get no number, so i counts panels only and Tag
                // 0 is the first panel even when other elements come before it.
                if (child is StackPanel)
                {
                    StackPanel panel = (StackPanel)child;
                    // Each panel must hold an Image as its first child, or this cast throws.
                    Image image = (Image)panel.Children[0];

                    panelList.Add(panel);
                    imageList.Add(image);

                    panelList[i].Tag = i;
                    imageList[i].Tag = i;
                    i++;
                }
            }

            // SelectionChanged already fires here, before outside code can subscribe, so later
            // listeners read the initial choice from selectedIndex.
            this.select(0);
        }

        public void setToolTip(string[] tooltips)
        {
            int i = 0;
            foreach (StackPanel s in panelList)
            {
                // tooltips needs one entry per panel in panel order; a shorter array throws, and
                // extra entries are ignored.
                s.ToolTip = UITool.createTooltip(tooltips[i], "", "");
                i++;
            }
        }

        public void select(int index)
        {
            // The index is not range-checked: a value outside the panels leaves every panel
            // transparent, and the event fires even when the index is unchanged.
            this.selectedindex = index;

            for (int i = 0; i < panelList.Count; i++)
            {
                if (i == this.selectedindex)
                {
                    panelList[i].Background = selected;
                }
                else
                {
                    panelList[i].Background = opaque;
                }
            }
            this.fireSelectionChanged();
        }

        void OnEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            int i = (int)((Image)sender).Tag;

            // A hovered selected button keeps its white background, but highlightedindex is still
            // set and SelectionHighlighted still fires.
            if (i != selectedindex)
            {
                panelList[i].Background = highlighted;
            }

            this.highlightedindex = i;
            this.fireSelectionHighlighted();
        }

        void OnLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            int i = (int)((Image)sender).Tag;

            // Leaving resets only unselected panels, so a selected button stays white.
            if (i != selectedindex)
            {
                panelList[i].Background = opaque;
            }

            this.highlightedindex = -1;
            this.fireSelectionHighlighted();
        }

        void OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                int i = (int)((Image)sender).Tag;
                // Selection happens on left-button release, so pressing on one button and
                // releasing on another selects the second.
                this.select(i);
            }
            else if (e.ChangedButton == MouseButton.Right && Keyboard.IsKeyDown(Key.LeftCtrl))
            {
                // behandelt ctrl-right-mouse-up
                this.specialselectedindex = (int)((Image)sender).Tag;
                // Only the left Ctrl key counts, and the painted selection is not touched; the
                // special index stays until the next Ctrl+right-click.
                this.fireSpecialSelectionChanged();
            }
        }

        /// <summary>
        /// Event called when selected index changes.
        /// </summary>
        public event EventHandler SelectionChanged;

        /// <summary>
        /// Event called when a special (ctrl-right) index changes.
        /// </summary>
        public event EventHandler SpecialSelectionChanged;

        /// <summary>
        /// Event called when a selection is highlighted.
        /// </summary>
        public event EventHandler SelectionHighlighted;

        /// <summary>
        /// Fires the Selection changed event.
        /// </summary>
        private void fireSelectionChanged()
        {
            if (this.SelectionChanged != null)
            {
                this.SelectionChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Fires the Special Selection changed event.
        /// </summary>
        private void fireSpecialSelectionChanged()
        {
            if (this.SpecialSelectionChanged != null)
            {
                this.SpecialSelectionChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Fires the Selection highlighted event.
        /// </summary>
        private void fireSelectionHighlighted()
        {
            if (this.SelectionHighlighted != null)
            {
                this.SelectionHighlighted(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Gets the selected index.
        /// </summary>
        public int selectedIndex
        {
            get
            {
                return this.selectedindex;
            }

            set
            {
                // Assigning the property goes through select, so it repaints and raises
                // SelectionChanged like a click.
                this.select(value);
            }
        }

        /// <summary>
        /// Gets the special (ctrl-right) selected index.
        /// </summary>
        public int specialSelectedIndex
        {
            get
            {
                return this.specialselectedindex;
            }
        }

        /// <summary>
        /// Gets the highlighted index.
        /// </summary>
        public int highlightedIndex
        {
            get
            {
                return this.highlightedindex;
            }
        }
    }
}
