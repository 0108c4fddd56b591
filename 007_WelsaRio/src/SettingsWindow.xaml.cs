/*
 * Edits the language, online update interval, fullscreen flag and scaling value through properties
 * that read and write the dialog's controls. A caller sets these before showing the dialog and
 * reads them after it closes. Like the about dialog, it is dragged with the left mouse button from
 * its header. It applies the scale passed in once, on first activation, before centring over its
 * Owner. Ten left Ctrl plus right button presses close it and open a tester dialog for the update
 * feed name, after which the external updater is started elevated with that name.
 */
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using OnlineUpdate;
using Microsoft.Win32;
using System;

namespace WelsaRio
{
    /// <summary>
    /// Interaction logic SettingsWindow
    /// </summary>
    public partial class SettingsWindow : Window
    {
        private Cursor currentCursor;
        private Point pos;
        private double orgLeft;
        private double orgTop;

        private int testerclickcount = 0;

        public SettingsWindow( ResourceDictionary dict, double scale)
        {
            InitializeComponent();
            // Must be merged before the FindResource calls below, which look up the update
            // interval captions in it.
            this.Resources.MergedDictionaries.Add(dict);
            
            language.Items.Add("deutsch");
            language.Items.Add("english");
            language.Items.Add("french");
            language.SelectedIndex = 0;

            // Item order fixes the meaning of the Update index: 0 never, 1 daily, 2 weekly, 3
            // monthly.
            update.Items.Add((string)this.FindResource("SETTINGS_ONLINEUPDATE_NEVER"));
            update.Items.Add((string)this.FindResource("SETTINGS_ONLINEUPDATE_DAILY"));
            update.Items.Add((string)this.FindResource("SETTINGS_ONLINEUPDATE_WEEKLY"));
            update.Items.Add((string)this.FindResource("SETTINGS_ONLINEUPDATE_MONTHLY"));
            update.SelectedIndex = 0;
            
            Tag = scale;
        }

        /// <summary>
        /// Values are the display names added in the constructor.
        /// </summary>
        public string Language
        {
            get { return language.SelectedItem.ToString(); }
            set { language.SelectedItem = value; }
        }
        public int Update
        {
            get { return update.SelectedIndex; }
            set { update.SelectedIndex = value; }
        }
        public bool Fullscreen
        {
            // Reads IsChecked.Value, so the checkbox has to hold true or false rather than null.
            get { return fullscreen.IsChecked.Value; }
            set { fullscreen.IsChecked = value; }
        }
        public int Scaling
        {
            get { return scaling.getValue(); }
            set { scaling.setValue(value); }
        }

        private void OnOKClick(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Only a left press starts a drag; capturing the header keeps move events arriving
            // while the pointer leaves the window.
            if (e.ButtonState == MouseButtonState.Pressed && e.ChangedButton == MouseButton.Left)
            {
                currentCursor = Cursors.Arrow;
                pos = this.PointToScreen(Mouse.GetPosition(this));
                orgLeft = this.Left;
                orgTop = this.Top;
                Mouse.Capture(header);
            }

            if (e.ButtonState == MouseButtonState.Pressed && e.ChangedButton == MouseButton.Right && Keyboard.IsKeyDown(Key.LeftCtrl))
            {
                // The count is never reset, so only the tenth qualifying press opens the tester
                // dialog; later presses pass 10 and do nothing.
                testerclickcount++;
                if (testerclickcount == 10)
                {
                    // Closed first so the tester dialog takes its place; the rest of this handler
                    // still runs after Close.
                    this.Close();

                    string programDir = Path.GetFullPath(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location));
                    UpdateManager updater = new UpdateManager(programDir);
                    TesterSettingsWindow dlg = new TesterSettingsWindow();
                    // The tester dialog's captions come from the same language dictionary.
                    dlg.Resources.MergedDictionaries.Add(this.Resources.MergedDictionaries[0]);
                    dlg.Owner = this.Owner;
                    // Prefilled with the feed name the update manager currently reports;
                    // ShowDialog blocks until the tester dialog closes.
                    dlg.FeedName = updater.getFeedName();
                    dlg.ShowDialog();

                    // Once the dialog closes, the updater is started whatever was entered, empty
                    // text included.
                    string feedurl = dlg.FeedName.Trim();

                    try
                    {
                        Process process = new Process();
                        // Shell execution is required for the runas verb to ask for elevation; if
                        // the user declines or the file is missing, the exception is dropped.
                        process.StartInfo.UseShellExecute = true;
                        process.StartInfo.CreateNoWindow = true;
                        process.StartInfo.FileName = Path.Combine(programDir, "OnlineUpdater.exe");
                        // Double quotes are stripped from the name so it stays one quoted
                        // argument, so a"b becomes -setfeed "ab".
                        process.StartInfo.Arguments = "-setfeed \"" + feedurl.Replace("\"", "") + "\"";
                        process.StartInfo.Verb = "runas"; // starten mit Verwaltungsrechten
                        process.StartInfo.WorkingDirectory = programDir;
                        process.Start();
                    }
                    catch (Exception) { }
                }
            }
        }
        private void OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            Mouse.Capture(null);
            currentCursor = null;
        }
        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            this.Cursor = getCursor(e.GetPosition(this));
            // currentCursor is Arrow only between a left press and the release, so moves without a
            // press only set the cursor.
            if (currentCursor == Cursors.Arrow)
            {
                Point posNeu = this.PointToScreen(Mouse.GetPosition(this));
                if (posNeu != pos)
                {
                    double newLeft;
                    double newTop;

                    // The window moves by the pointer's travel since the press and is clamped at
                    // 0, so it never gets negative coordinates.
                    newLeft = orgLeft + posNeu.X - pos.X;
                    newTop = orgTop + posNeu.Y - pos.Y;

                    if (newLeft < 0) newLeft = 0;
                    if (newTop < 0) newTop = 0;

                    this.Left = newLeft;
                    this.Top = newTop;
                }
            }
        }

        private void OnActivated(object sender, EventArgs e)
        {
            // Tag carries the constructor's scale only until the first activation; afterwards it
            // is null and only the recentring runs.
            if (Tag != null)
            {
                try
                {
                    double scale = (double)Tag;
                    ScaleTransform scaleTrans = new ScaleTransform(scale, scale, 0, 0);
                    windowGrid.RenderTransform = scaleTrans;
                    // Grows the window by the same factor as the grid, so ActualHeight 300 at
                    // scale 1.2 becomes 360.
                    Width = ActualWidth * scale;
                    Height = ActualHeight * scale;
                    UpdateLayout();
                }
                catch (Exception) { }
                Tag = null;
            }
            
            Point position = Owner.PointToScreen(new Point(0, 0));
            // Runs on every activation: centred horizontally on the owner with its top 150 below
            // the owner's top, so Owner must be set.
            Left = position.X + Owner.ActualWidth / 2 - this.ActualWidth / 2;
            Top = position.Y + 150;
        }

        private Cursor getCursor(Point pos)
        {
            // Always Arrow, so hovering never changes the pointer shape.
            return Cursors.Arrow;
        }
    }
}
