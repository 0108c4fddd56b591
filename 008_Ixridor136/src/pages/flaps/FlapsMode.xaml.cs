/*
 * Shows one flaps phase as a labelled tile whose six child controls are bound to that phase's
 * configuration keys. Assigning Mode relabels the tile and repoints every control at keys under
 * system.flaps_phase.<mode>, then has each reload its value. Selected toggles a marker image,
 * which OnSizeChanged keeps as wide as the label.
 */
using System.Windows;
using System.Windows.Controls;

namespace Ixridor_1_3_6.pages.flaps
{
    /// <summary>
    /// Interaction logic for FlapsMode.xaml
    /// </summary>
    public partial class FlapsMode : UserControl
    {
        public FlapsMode()
        {
            InitializeComponent();
            // Hidden rather than Collapsed keeps the image's layout space, so the tile does not
            // resize when selection changes.
            this.Selected = false;
        }

        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            selectedImage.Width = modeLabel.ActualWidth;
        }

        /// <summary>
        /// The initializer bypasses the setter, so the label and keys stay as the XAML defines them
        /// until Mode is assigned.
        /// </summary>
        public int mode = 1;

        public int Mode
        {
            get
            {
                return this.mode;
            }
            set
            {
                this.mode = value;
                // Mode is zero-based while the label is one-based: mode 0 shows "Phase 1".
                this.modeLabel.Content = "Phase " + (mode + 1);
                this.flaps_proportional_inner.CommunicationName = "system.flaps_phase." + mode + ".flaps_proportional_inner";
                this.spoiler_proportional_inner.CommunicationName = "system.flaps_phase." + mode + ".spoiler_proportional_inner";
                this.static_inner.CommunicationName = "system.flaps_phase." + mode + ".static_inner";
                this.flaps_proportional_outer.CommunicationName = "system.flaps_phase." + mode + ".flaps_proportional_outer";
                this.spoiler_proportional_outer.CommunicationName = "system.flaps_phase." + mode + ".spoiler_proportional_outer";
                this.static_outer.CommunicationName = "system.flaps_phase." + mode + ".static_outer";
                // Reloading after the renames makes each control show the value under its new key
                // instead of the previous phase's.
                this.flaps_proportional_inner.updateValue();
                this.spoiler_proportional_inner.updateValue();
                this.static_inner.updateValue();
                this.flaps_proportional_outer.updateValue();
                this.spoiler_proportional_outer.updateValue();
                this.static_outer.updateValue();
            }
        }

        public bool Selected
        {
            get
            {
                // Selection is not stored separately; it is read back from the image's visibility.
                return this.selectedImage.Visibility == System.Windows.Visibility.Visible;
            }
            set
            {
                this.selectedImage.Visibility = value ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden;
            }
        }
    }
}
