/*
 * Popup menu window built by calls to addItem and addSeparator, each of which appends a Label to
 * panel in call order. Item labels keep their key in Tag and shade on hover; releasing the mouse
 * over one closes the window and raises Clicked with that key. Header labels from
 * addSeparator(text) have no mouse handlers. Losing activation also closes the menu.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace Ixridor_1_1_1.component
{
    /// <summary>
    /// Interaction logic for ContextMenu.xaml
    /// </summary>
    public partial class ContextMenu : Window
    {
        public class MainMenuEventArgs : EventArgs
        {
            public String menuitem;
        }

        public event System.EventHandler<MainMenuEventArgs> Clicked;

        /// <summary>
        /// Set by addSeparator(); the next appended label gets a 1-pixel top margin and the flag is
        /// cleared, so several calls in a row still give a single gap.
        /// </summary>
        bool separator_added = false;

        public ContextMenu()
        {
            InitializeComponent();
        }

        public void addItem(String key, String text)
        {
            Label button = new Label();
            button.Tag = key;
            button.Content = text;
            // Font size scales with the shared interface factor, e.g. 14.4 at scale 1 and about
            // 21.6 at scale 1.5.
            button.FontSize = 14.4 * IxridorInterface.scale;
            button.Background = new SolidColorBrush(Colors.White);
            button.Margin = new Thickness(0, separator_added?1:0, 0, 0);
            button.MouseEnter += OnEnter;
            button.MouseLeave += OnLeave;
            button.MouseUp += OnMouseUp;
            this.panel.Children.Add(button);
            separator_added = false;
        }

        public void addSeparator()
        {
            separator_added = true;
        }

        public void addSeparator(String text)
        {
            Label button = new Label();
            button.Content = "     " + text;
            button.FontSize = 14.4 * IxridorInterface.scale;
            button.FontWeight = FontWeights.Bold;
            button.Background = new SolidColorBrush(Color.FromRgb(200,200,200));
            button.Margin = new Thickness(0, separator_added ? 1 : 0, 0, 0);
            this.panel.Children.Add(button);
            separator_added = false;
        }

        protected override void OnDeactivated(EventArgs e)
        {
            base.OnDeactivated(e);
            // Exceptions from Close are discarded, for example when deactivation arrives while the
            // window is already closing.
            try
            {
                this.Close();
            }
            catch
            {
            }

        }

        void OnEnter(object sender, MouseEventArgs e)
        {
            (sender as Label).Background = new SolidColorBrush(Color.FromRgb(230, 230, 230));
        }
        void OnLeave(object sender, MouseEventArgs e)
        {
            (sender as Label).Background = new SolidColorBrush(Color.FromRgb(255, 255, 255));
        }
        void OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            // The window closes before Clicked runs, so handlers find the menu already closed; the
            // key comes back from the Tag that addItem set.
            this.Close();
            if (Clicked != null)
            {
                MainMenuEventArgs args = new MainMenuEventArgs();
                args.menuitem = (sender as Label).Tag.ToString();
                Clicked(this, args);
            }
        }
    }
}
