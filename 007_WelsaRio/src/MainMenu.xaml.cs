/*
 * Builds a popup style menu at run time from labels stacked in a panel, and reports the chosen
 * label's key through the Clicked event. Callers add items and separators in display order. A
 * plain separator only sets a flag that gives the next label a 1 unit top margin, so a gap shows
 * between rows. Hovering shades an item grey. Releasing the mouse closes the menu and then raises
 * Clicked with the key, and losing activation closes it too.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace WelsaRio
{
    /// <summary>
    /// Interaction logic MainMenu
    /// </summary>
    public partial class MainMenu : Window
    {
        /// <summary>
        /// Shared by all menus; multiplies the 14.4 base font size, so 1.5 gives 21.6.
        /// </summary>
        public static double Scale = 1;

        public class MainMenuEventArgs : EventArgs
        {
            public string menuitem;
        };

        public event EventHandler<MainMenuEventArgs> Clicked;

        private bool separator_added = false;

        public MainMenu()
        {
            InitializeComponent();
        }

        public void addItem(string key, string text)
        {
            // item
            Label item = new Label();
            // The key lives in Tag and is what OnMouseUp hands to Clicked listeners.
            item.Tag = key;
            item.Content = text;
            item.FontSize = 14.4 * Scale;
            item.Background = new SolidColorBrush(Colors.White);
            item.Margin = new Thickness(0, (separator_added ? 1 : 0), 0, 0);
            item.MouseEnter += new MouseEventHandler(OnEnter);
            item.MouseLeave += new MouseEventHandler(OnLeave);
            item.MouseUp += new MouseButtonEventHandler(OnMouseUp);
            panel.Children.Add(item);

            // The flag is consumed, so only one margin is added however many plain separators came
            // before.
            separator_added = false;
        }

        public void addSeparator()
        {
            separator_added = true;
        }

        /// <summary>
        /// Adds a bold grey heading row; it gets no mouse handlers, so it can neither highlight nor
        /// be chosen.
        /// </summary>
        public void addSeparator(String text)
        {
            // separator
            Label item = new Label();
            item.Content = text;
            item.FontSize = 14.4 * Scale;
            item.FontWeight = FontWeights.Bold;
            item.Background = new SolidColorBrush(Color.FromRgb(200, 200, 200));
            item.Margin = new Thickness(0, (separator_added ? 1 : 0), 0, 0);
            panel.Children.Add(item);

            separator_added = false;
        }

        protected override void OnDeactivated(EventArgs e)
        {
            base.OnDeactivated(e);
            // A click already closes the menu, and the deactivation that follows can reach Close
            // on a window that is closing; any exception from that is dropped.
            try
            {
                Close();
            }
            catch (Exception)
            {
                // ignored
            }
        }

        private void OnEnter(Object sender, MouseEventArgs e)
        {
            Label label = (Label)sender;
            label.Background = new SolidColorBrush(Color.FromRgb(230, 230, 230));
        }
        private void OnLeave(Object sender, MouseEventArgs e)
        {
            Label label = (Label)sender;
            label.Background = new SolidColorBrush(Color.FromRgb(255, 255, 255));
        }
        private void OnMouseUp(Object sender, MouseButtonEventArgs e)
        {
            // Closed before listeners run, so the menu is gone by the time a handler acts on the
            // choice.
            Close();
            
            if (Clicked != null)
            {
                MainMenuEventArgs args = new MainMenuEventArgs();
                args.menuitem = ((Label) sender).Tag.ToString();
                    Clicked(this, args);
            }
        }
    }
}
