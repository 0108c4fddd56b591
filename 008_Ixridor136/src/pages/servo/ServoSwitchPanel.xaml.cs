/*
 * A vertical list of 16 servo entries from which one is selected at a time. Each entry shows its
 * servo label and, beneath it, a function text refreshed on the device's config and servo-name
 * events. That text is the custom servo name, or else the configured rcout function's name.
 * Clicking an entry calls the panel's select, which repaints every entry and then raises
 * ServoChange at idle priority. When system config arrives, entries beyond the device's servo
 * count are collapsed.
 */
using Launcher;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Ixridor_1_3_6.communication;
using Ixridor_1_3_6.pages.servo;
using Ixridor_1_3_6.util;

namespace Ixridor_1_3_6.pages.servo
{
    public partial class ServoSwitchPanel : UserControl
    {
        /// <summary>
        /// Raised after each select call, with the panel as sender.
        /// </summary>
        public event EventHandler ServoChange;

        public ServoSwitchPanel()
        {
            InitializeComponent();

            for (int i = 0; i < 16; i++)
            {
                contentPanel.Children.Add(new ServoItem(i));
            }
            IxridorDevice.getInstance().SystemConfigAvailable += onSystemConfigAvailable;
            // Runs inside the constructor, before any ServoChange handler can be attached, so it
            // only sets the highlight of the first entry.
            select(0);
        }

        public void onSystemConfigAvailable(object sender, EventArgs args)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                setServoCount(VersionHelper.getDeviceServoCount(IxridorDevice.getInstance().versionInfo));
            }));
        }

        public void select(int sel)
        {
            for (int i = 0; i < contentPanel.Children.Count; i++)
            {
                ((ServoItem)contentPanel.Children[i]).setSelected(i == sel);
            }
            if (ServoChange != null)
            {
                // Handlers run later at application idle priority, not inside select itself, so
                // callers see the new selection before listeners react.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    ServoChange(this, new EventArgs());
                }), System.Windows.Threading.DispatcherPriority.ApplicationIdle);
            }
        }

        public int getSelected()
        {
            for (int i = 0; i < contentPanel.Children.Count; i++)
            {
                if (((ServoItem)contentPanel.Children[i]).isSelected())
                {
                    return i;
                }
            }
            // With no entry selected, returns 0, the same result as the first servo being
            // selected.
            return 0;
        }

        public void setServoCount(int count)
        {
            for (int i = 0; i < contentPanel.Children.Count; i++)
            {
                // Example: a count of 12 collapses entries 12 to 15, leaving servos 1 to 12
                // visible.
                contentPanel.Children[i].Visibility = i >= count ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        private class ServoItem : StackPanel
        {
            int servo;
            bool selected;

            TextBlock functionBlock;

            public ServoItem(int servo)
            {
                this.servo = servo;
                this.Margin = new Thickness(0, 2, 0, 0);

                TextBlock textBlock = new TextBlock(new Bold(new Run(" " + StringResource.getString("CONFIG_SERVO_" + (servo + 1)) + " ")));
                textBlock.TextWrapping = TextWrapping.Wrap;
                textBlock.FontSize = 14.4;
                textBlock.Padding = new Thickness(5, 0, 0, 0);
                textBlock.MouseDown += onMouseDown;
                Children.Add(textBlock);

                // Each entry subscribes to the device singleton on its own, so all 16 refresh
                // their own function text on these events.
                IxridorDevice.getInstance().SystemConfigAvailable += onSystemConfigAvailable;
                IxridorDevice.getInstance().SystemConfigChanged += onSystemConfigAvailable;
                IxridorDevice.getInstance().ServonameChanged += onSystemConfigAvailable;

                functionBlock = new TextBlock(new Italic(new Run(" -")));
                functionBlock.TextWrapping = TextWrapping.Wrap;
                functionBlock.FontSize = 12;
                functionBlock.Padding = new Thickness(5, 0, 0, 0);
                functionBlock.Foreground = new SolidColorBrush(Color.FromRgb(100, 100, 100));
                functionBlock.MouseDown += onMouseDown;
                Children.Add(functionBlock);

                Background = new SolidColorBrush(Color.FromRgb(230, 230, 230));

                MouseEnter += onMouseEnter;
                MouseLeave += onMouseLeave;
                MouseDown += onMouseDown;
            }

            public void onSystemConfigAvailable(object sender, EventArgs args)
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    String fx = IxridorDevice.getInstance().getServoName(servo);
                    // An empty servo name falls back to the configured rcout function text. If
                    // that config value is missing too, fx stays empty and only a space is shown.
                    if (fx == "")
                    {
                        long? rcoutIndex = IxridorDevice.getInstance().getConfigValue("system.rcout." + servo + ".function");
                        if (rcoutIndex != null)
                        {
                            fx = StringResource.getString("system.rcout.function_" + rcoutIndex.Value);
                        }
                    }
                    functionBlock.Inlines.Clear();
                    functionBlock.Inlines.Add(new Italic(new Run(" " + fx)));
                }));
            }

            /// <summary>
            /// Walks up two parents to reach the owning panel: the content StackPanel, then the
            /// ServoSwitchPanel. The casts depend on that nesting.
            /// </summary>
            public void onMouseDown(object sender, MouseEventArgs args)
            {
                ((ServoSwitchPanel)((StackPanel)Parent).Parent).select(servo);
            }

            public void onMouseEnter(object sender, MouseEventArgs args)
            {
                // Orange serves as both the hover colour and the selected colour.
                Background = new SolidColorBrush(Color.FromArgb(255, 255, 180, 35));
            }

            public void onMouseLeave(object sender, MouseEventArgs args)
            {
                // A selected entry keeps its orange background when the pointer leaves.
                if (!selected)
                {
                    Background = new SolidColorBrush(Color.FromRgb(230, 230, 230));
                }
            }

            public void setSelected(bool selected)
            {
                this.selected = selected;
                // Reuses the hover handlers to paint. Because the flag is already stored, a
                // deselected entry falls back to grey in onMouseLeave.
                if (selected)
                {
                    onMouseEnter(null, null);
                }
                else
                {
                    onMouseLeave(null, null);
                }
            }

            public bool isSelected()
            {
                return this.selected;
            }
        }
    }
}
