using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Ixridor_1_3_6.pages.setupassistant.flaps
{
    /// <summary>
    /// Interaction logic for FlapsControl.xaml
    /// </summary>
    public partial class FlapsControl : System.Windows.Controls.UserControl, SetupAssistantPageInterface
    {
        private FlapsSettings.FlapsControl selectedType;
        private SetupAssistantFrame parentFrame;

        /// <summary>
        /// Alpha 0 makes this fully transparent, which un-highlights a tile.
        /// </summary>
        SolidColorBrush opaque = new SolidColorBrush(Color.FromArgb(0, 0, 0, 0));
        /// <summary>
        /// Alpha 100 of 255 gives a faint orange tint. It marks the chosen tile while another tile
        /// is hovered.
        /// </summary>
        SolidColorBrush selected = new SolidColorBrush(Color.FromArgb(100, 255, 180, 35));
        SolidColorBrush highlighted = new SolidColorBrush(Colors.Orange);

        // Constructor to initialize the control
        public FlapsControl(SetupAssistantFrame parentFrame)
        {
            this.parentFrame = parentFrame;

            // Load the XAML file
            InitializeComponent();

            // Add the resources of the form
            this.Resources.MergedDictionaries.Add(IxridorInterface.dict);

            // Attach tags to the images
            gridFlapsSwitch.Tag = FlapsSettings.FlapsControl.SWITCH;
            gridFlapsProportional.Tag = FlapsSettings.FlapsControl.PROPORTIONAL;

            // Select the correct flaps type
            selectType(FlapsSettings.FlapsControl.SWITCH);

            // Update the spoiler proportional setting
            OnSpoilerProportionalClicked(this, null);
        }

        // Get the name of the step
        public string getName()
        {
            return (string)FindResource("SETUP_PAGE_PINOUT");
        }

        // Check if the page has to be shown or if it can be skipped
        public bool canEnter()
        {
            return (parentFrame.CustomData.ContainsKey("flaps_activated") &&
                (bool)parentFrame.CustomData["flaps_activated"]);
        }

        // Gets called if the page is loaded
        public void activated()
        {
            // The spoiler checkbox is hidden for the spoiler layout. The stored control value
            // still follows its checked state.
            btnSpoilerProportional.Visibility = (FlapsSettings.FlapsType)parentFrame.CustomData["flaps_type"] == FlapsSettings.FlapsType.FLAPS4_SPOILER ? Visibility.Collapsed : Visibility.Visible;
        }

        // Gets called if the page is left
        public void deactivated(bool moveForward)
        {

        }        

        /**
         * Occurs when the separate switch element is selected
         */
        private void OnSwitchSelected(object sender, MouseButtonEventArgs e)
        {
            selectType(FlapsSettings.FlapsControl.SWITCH);
        }

        /**
         * Occurs when the the proportional element is selected
         */
        private void OnProportionalSelected(object sender, MouseButtonEventArgs e)
        {
            selectType(FlapsSettings.FlapsControl.PROPORTIONAL);
        }

        /**
         * Handles the selection of the image
         */
        private void OnImageMouseEnter(object sender, MouseEventArgs e)
        {
            // While the pointer is over any tile, the chosen tile drops to the faint tint and the
            // hovered tile takes full orange.
            if (selectedType == FlapsSettings.FlapsControl.SWITCH)
            {
                gridFlapsSwitch.Background = selected;
            }

            if (selectedType == FlapsSettings.FlapsControl.PROPORTIONAL)
            {
                gridFlapsProportional.Background = selected;
            }

            ((Grid)sender).Background = highlighted;
        }

        /**
         * Handles the selection of the image
         */
        private void OnImageMouseLeave(object sender, MouseEventArgs e)
        {
            // Leaving a tile that is not the chosen one clears it and restores full orange on the
            // chosen tile. Leaving the chosen tile keeps it orange.
            if ((FlapsSettings.FlapsControl)((Grid)sender).Tag != selectedType)
            {
                if (selectedType == FlapsSettings.FlapsControl.SWITCH)
                {
                    gridFlapsSwitch.Background = highlighted;
                }

                if (selectedType == FlapsSettings.FlapsControl.PROPORTIONAL)
                {
                    gridFlapsProportional.Background = highlighted;
                }

                ((Grid)sender).Background = opaque;
                
            } 
            else {
                ((Grid)sender).Background = highlighted;
            }
        }

        /**
         * Occurs when the spoiler proportional switch is changed
         */
        private void OnSpoilerProportionalClicked(object sender, RoutedEventArgs e)
        {
            // Re-running the current selection rewrites "flaps_control", so toggling the checkbox
            // takes effect without clicking a tile again.
            selectType(selectedType);
        }

        /**
         * Selects the type of the flaps, also displaying the info
         */
        private void selectType(FlapsSettings.FlapsControl type)
        {
            selectedType = type;

            switch (type)
            {
                case FlapsSettings.FlapsControl.SWITCH:
                    gridFlapsSwitch.Background = highlighted;
                    gridFlapsProportional.Background = opaque;
                    // IsChecked is nullable, so an indeterminate state counts as unchecked and
                    // stores plain SWITCH.
                    parentFrame.CustomData["flaps_control"] = btnSpoilerProportional.IsChecked == true ? FlapsSettings.FlapsControl.SWITCH_PROPORTIONAL : FlapsSettings.FlapsControl.SWITCH;
                    break;

                case FlapsSettings.FlapsControl.PROPORTIONAL:
                    gridFlapsSwitch.Background = opaque;
                    gridFlapsProportional.Background = highlighted;
                    parentFrame.CustomData["flaps_control"] = FlapsSettings.FlapsControl.PROPORTIONAL;
                    break;
            }
        }
    }
}
