/*
 * Builds a clickable summary tile for the device error log and keeps it in step with the device.
 * The panel creates one PanelItem, subscribes to the device's ErrorLogAvailable event and runs the
 * handler once during construction. The handler sums the log's four error counters, rewrites the
 * tile's status text and switches it between normal and error colors. Clicking the tile opens an
 * error log view through the static page switch held by InformationPage, so an InformationPage
 * must exist before the first click.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Ixridor_1_3_6.communication.messages;
using Ixridor_1_3_6.communication;

namespace Ixridor_1_3_6.pages.information
{
    /// <summary>
    /// Interaktionslogik für InformationPanel.xaml
    /// </summary>
    public partial class InformationPanel : UserControl
    {
        private PanelItem item;

        public InformationPanel()
        {
            InitializeComponent();
            this.Resources.MergedDictionaries.Add(IxridorInterface.dict);

            this.item = new PanelItem((string)this.FindResource("INFO_ERRORLOG"));
            this.contentPanel.Children.Add(item);

            IxridorDevice.getInstance().ErrorLogAvailable += new EventHandler(OnErrorLogAvailable);
            // Called directly so a log the device already holds is shown at once; with a null log
            // nothing changes and the tile keeps its initial no-errors text.
            this.OnErrorLogAvailable(null, null);
        }

        private void OnErrorLogAvailable(object sender, EventArgs args)
        {
            Ixridor_1_3_6.communication.messages.ErrorLog log = IxridorDevice.getInstance().errorLog;
            if (log != null)
            {
                // Total of brownout, watchdog, I2C and RC input errors; e.g. 2 watchdog and 1 I2C
                // error give 3, shown as "3 " followed by the INFO_ERRORLOG_ERROR resource text.
                int count = log.errorcount_brownout + log.errorcount_watchdog
                    + log.errorcount_i2c + log.errorcount_rcinput;
                string str;
                if (count == 0)
                {
                    str = (string)this.FindResource("INFO_ERRORLOG_NO_ERRORS");
                }
                else
                {
                    str = count + " " + (string)this.FindResource("INFO_ERRORLOG_ERROR");
                }

                this.item.setError(count != 0);
                // Cleared first so each update replaces the status text instead of appending to
                // it.
                this.item.functionBlock.Inlines.Clear();
                this.item.functionBlock.Inlines.Add(
                    new Italic(new Run(" " + str)));
            }
        }

        /// <summary>
        /// A bold header above an italic status line, where the background signals state: grey or
        /// the highlight brush when there are no errors, red or dark red when there are errors, and
        /// the second brush of each pair is used while the mouse is over the tile.
        /// </summary>
        private class PanelItem : StackPanel
        {
            public TextBlock headerBlock;
            public TextBlock functionBlock;

            private bool error = false;

            SolidColorBrush normal = new SolidColorBrush(Color.FromRgb(
                230, 230, 230));
            SolidColorBrush highlight = new SolidColorBrush(
                Color.FromArgb(255, 255, 180, 35));
            SolidColorBrush error_normal = new SolidColorBrush(
                Colors.Red);
            SolidColorBrush error_highlight = new SolidColorBrush(
                Color.FromArgb(255, 200, 0, 0));

            public PanelItem(string title)
            {
                this.Resources.MergedDictionaries.Add(IxridorInterface.dict);

                this.Margin = new Thickness(0, 2, 0, 0);

                this.headerBlock = new TextBlock(
                    new Bold(new Run(title)));
                this.headerBlock.TextWrapping = TextWrapping.Wrap;
                this.headerBlock.FontSize = 14.4;
                this.headerBlock.MouseDown += new MouseButtonEventHandler(onMouseDown);
                this.headerBlock.Padding = new Thickness(5, 2, 5, 2);
                this.Children.Add(headerBlock);

                this.functionBlock = new TextBlock(new Italic(
                    new Run((string)this.FindResource("INFO_ERRORLOG_NO_ERRORS"))));
                this.functionBlock.TextWrapping = TextWrapping.Wrap;
                this.functionBlock.FontSize = 12;
                this.functionBlock.Foreground = new SolidColorBrush(Color.FromRgb(120, 120, 120));
                this.functionBlock.MouseDown += new MouseButtonEventHandler(onMouseDown);
                this.functionBlock.Padding = new Thickness(5, 0, 5, 2);
                this.Children.Add(functionBlock);

                setError(false);

                this.MouseEnter += new MouseEventHandler(onMouseEnter);
                this.MouseLeave += new MouseEventHandler(onMouseLeave);
                this.MouseDown += new MouseButtonEventHandler(onMouseDown);
            }
            
            private ErrorLog errorLog;
            /// <summary>
            /// Creates the error log view on the first click and reuses that instance afterwards;
            /// this depends on InformationPage.pageSwitch having been set.
            /// </summary>
            public void onMouseDown(Object sender, MouseEventArgs args)
            {
                if (errorLog == null)
                {
                    errorLog = new ErrorLog();
                }
                InformationPage.pageSwitch.switchTo(errorLog);
            }

            private bool highlighted = false;
            /// <summary>
            /// Enter and leave only flip the hover flag and reapply the stored error flag, so
            /// hovering never changes whether the tile shows an error.
            /// </summary>
            public void onMouseEnter(Object sender, MouseEventArgs args)
            {
                highlighted = true;
                setError(error);
            }
            public void onMouseLeave(Object sender, MouseEventArgs args)
            {
                highlighted = false;
                setError(error);
            }

            /// <summary>
            /// Stores the flag for later hover updates and picks one of four backgrounds from error
            /// and hover state; both text blocks share one new foreground brush, white on error and
            /// black otherwise.
            /// </summary>
            public void setError(bool error)
            {
                this.error = error;
                if (error)
                {
                    this.Background = highlighted ? error_highlight : error_normal;
                    this.headerBlock.Foreground = new SolidColorBrush(Colors.White);
                    this.functionBlock.Foreground = this.headerBlock.Foreground;
                }
                else
                {
                    this.Background = highlighted ? highlight : normal;
                    this.headerBlock.Foreground = new SolidColorBrush(Colors.Black);
                    this.functionBlock.Foreground = this.headerBlock.Foreground;
                }
            }
        }
    }
}
