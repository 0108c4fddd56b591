/*
 * Shows an about dialog with the version number, a checksum of the update version list and a build
 * date, using a resource dictionary the caller passes in. The window is dragged by hand: a mouse
 * press records the screen point and the window origin, and later moves shift the window by the
 * offset from that point. The scale factor rides in Tag until the first activation, which applies
 * it once and clears Tag. Every activation recentres the dialog over its Owner, so Owner must be
 * set before it is shown.
 */
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using OnlineUpdate;
using System.IO;
using System.Windows.Media;
using System;

namespace WelsaRio
{
  /// <summary>
  /// Interaction logic AboutWindow
  /// </summary>
    public partial class AboutWindow : Window
    {
        /// <summary>
        /// Doubles as the drag flag: Cursors.Arrow while a drag is under way, null otherwise.
        /// </summary>
        private Cursor currentCursor;
        private Point pos;
        private double orgLeft;
        private double orgTop;

        public AboutWindow(ResourceDictionary dict, string builddate, double scale)
        {
            InitializeComponent();
            // Merged first so the window's resource lookups resolve against the caller's strings.
            this.Resources.MergedDictionaries.Add(dict);
            
            // The update manager is rooted at the directory holding the running assembly, made
            // absolute.
            UpdateManager updater = new UpdateManager(Path.GetFullPath(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location)));
            string checksum = updater.getVersionListChecksum();

            this.lblBuild.Content = Version.VERSION + "  (" + checksum + ")";
            this.lblDate.Content = builddate;

            // Kept in Tag rather than applied here because ActualWidth and ActualHeight are only
            // known once the window is laid out; OnActivated reads it.
            Tag = scale;
        }

        private void OnOKClick(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            currentCursor = Cursors.Arrow;
            // Capturing keeps move and release events arriving while the pointer leaves the sender
            // during a fast drag.
            Mouse.Capture(sender as IInputElement);
            pos = this.PointToScreen(Mouse.GetPosition(this));
            orgLeft = this.Left;
            orgTop = this.Top;
        }
        private void OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            Mouse.Capture(null);
            currentCursor = null;
        }
        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            this.Cursor = getCursor(e.GetPosition(this));
            if (currentCursor == Cursors.Arrow)
            {
                Point posNeu = this.PointToScreen(Mouse.GetPosition(this));
                if (posNeu != pos)
                {
                    double newLeft;
                    double newTop;

                    // Moves by the pointer's travel since the press: orgLeft 100, press at x 300,
                    // pointer now at x 250 gives newLeft 50; at x 150 it would be -50 and is
                    // clamped to 0 below.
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
            if (Tag != null)
            {
                try
                {
                    double scale = (double)Tag;
                    ScaleTransform scaleTrans = new ScaleTransform(scale, scale, 0, 0);
                    windowGrid.RenderTransform = scaleTrans;
                    // With scale 1.25 an ActualWidth of 400 becomes a Width of 500, so the
                    // enlarged grid still fits; the transform origin 0,0 grows it toward the
                    // bottom right.
                    Width = ActualWidth * scale;
                    Height = ActualHeight * scale;
                    UpdateLayout();
                }
                catch (Exception) { }
                // Cleared so later activations do not multiply the size again; a Tag that is not a
                // double is swallowed by the catch and cleared as well.
                Tag = null;
            }
            
            Point position = Owner.PointToScreen(new Point(0, 0));
            // Centred on the owner: owner left 200 and width 1000 with this width 500 gives Left
            // 450; the top sits 150 below the owner's top.
            Left = position.X + Owner.ActualWidth / 2 - this.ActualWidth / 2;
            Top = position.Y + 150;
        }

        private Cursor getCursor(Point pos)
        {
            return Cursors.Arrow;
        }
    }
}
