/*
 * A setup assistant step where the user picks one of three flap layouts by clicking an image: four
 * flaps with spoiler, four flaps, or six flaps. The choice is written to
 * parentFrame.CustomData["flaps_type"], which the other flaps steps read to decide whether they
 * appear and what they show. Each image grid carries its enum value as a Tag, so the mouse-leave
 * handler can tell whether the pointer left the selected grid or another one. selectType
 * highlights the chosen grid, clears the others, sets the label and hint text, and stores the
 * choice. The constructor selects four flaps with spoiler, so the key holds a value before the
 * user clicks anything.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Ixridor_1_3_6.communication;
using Ixridor_1_3_6.communication.messages;

namespace Ixridor_1_3_6.pages.setupassistant.flaps
{
    /// <summary>
    /// Interaction logic for FlapsType.xaml
    /// </summary>
    public partial class FlapsType : System.Windows.Controls.UserControl, SetupAssistantPageInterface
    {
        /// <summary>
        /// Read by the hover handlers to decide which grid keeps the selection colour.
        /// </summary>
        private FlapsSettings.FlapsType selectedType;
        private SetupAssistantFrame parentFrame;

        /// <summary>
        /// Alpha 0, so a grid given this brush shows no background at all.
        /// </summary>
        SolidColorBrush opaque = new SolidColorBrush(Color.FromArgb(0, 0, 0, 0));
        /// <summary>
        /// Semi-transparent orange (alpha 100), used on the selected grid while the pointer hovers
        /// over a different grid.
        /// </summary>
        SolidColorBrush selected = new SolidColorBrush(Color.FromArgb(100, 255, 180, 35));
        /// <summary>
        /// Full orange marks both the selected grid and the grid under the pointer.
        /// </summary>
        SolidColorBrush highlighted = new SolidColorBrush(Colors.Orange);


        // Constructor to initialize the control
        public FlapsType(SetupAssistantFrame parentFrame)
        {
            this.parentFrame = parentFrame;

            // Load the XAML file
            InitializeComponent();

            // Add the resources of the form
            this.Resources.MergedDictionaries.Add(IxridorInterface.dict);

            // Attach tags to the images
            grid4FlapsSpoiler.Tag = FlapsSettings.FlapsType.FLAPS4_SPOILER;
            // OnImageMouseLeave casts these tags back to FlapsSettings.FlapsType to compare them
            // with selectedType.
            grid4Flaps.Tag = FlapsSettings.FlapsType.FLAPS4;
            grid6Flaps.Tag = FlapsSettings.FlapsType.FLAPS6;

            // Select the correct flaps type
            selectType(FlapsSettings.FlapsType.FLAPS4_SPOILER);
        }

        // Get the name of the step
        public string getName()
        {
            return (string)FindResource("SETUP_PAGE_PINOUT");
        }

        // Check if the page has to be shown or if it can be skipped
        public bool canEnter()
        {
            // The ContainsKey test runs first, so the indexer is only reached when the key exists,
            // and the stored value must be a bool.
            return (parentFrame.CustomData.ContainsKey("flaps_activated") &&
                (bool)parentFrame.CustomData["flaps_activated"]);
        }

        // Gets called if the page is loaded
        public void activated()
        {
            // The images are picked each time the page is shown, so a wing type set earlier in the
            // assistant is taken into account.
            Configuration config = IxridorDevice.getInstance().systemConfig;
            // Wing type 4 selects the V-tail variant of each picture, and any other value selects
            // the standard one.
            image4FlapsSpoiler.Source = util.ResourceManager.getImageResource("res/flapstype/" + (config.system.wingtype == 4 ? "spoilervtail.png" : "spoiler.png"));
            image4Flaps.Source = util.ResourceManager.getImageResource     ("res/flapstype/" + (config.system.wingtype == 4 ? "flaps4vtail.png" : "flaps4.png"));
            image6Flaps.Source = util.ResourceManager.getImageResource      ("res/flapstype/" + (config.system.wingtype == 4 ? "flaps6vtail.png" : "flaps6.png"));
        }

        // Gets called if the page is left
        public void deactivated(bool moveForward)
        {

        }

        /**
         * Occurs when the 4 flaps with spoiler image is selected
         */
        private void On4FlapsSpoilerSelected(object sender, MouseButtonEventArgs e)
        {
            selectType(FlapsSettings.FlapsType.FLAPS4_SPOILER);
        }

        /**
         * Occurs when the 4 flaps image is selected
         */
        private void On4FlapsSelected(object sender, MouseButtonEventArgs e)
        {
            selectType(FlapsSettings.FlapsType.FLAPS4);
        }

        /**
         * Occurs when the 6 flaps image is selected
         */
        private void On6FlapsSelected(object sender, MouseButtonEventArgs e)
        {
            selectType(FlapsSettings.FlapsType.FLAPS6);
        }

        /**
         * Handles the selection of the image
         */
        private void OnImageMouseEnter(object sender, MouseEventArgs e)
        {
            // Example: with FLAPS4 selected, moving onto the six-flaps grid dims grid4Flaps to the
            // semi-transparent brush and highlights grid6Flaps; entering the selected grid itself
            // ends highlighted, because the last line overrides the dimming.
            if (selectedType == FlapsSettings.FlapsType.FLAPS4_SPOILER)
            {
                grid4FlapsSpoiler.Background = selected;
            }

            if (selectedType == FlapsSettings.FlapsType.FLAPS4)
            {
                grid4Flaps.Background = selected;
            }

            if (selectedType == FlapsSettings.FlapsType.FLAPS6)
            {
                grid6Flaps.Background = selected;
            }

            ((Grid)sender).Background = highlighted;
        }

        /**
         * Handles the selection of the image
         */
        private void OnImageMouseLeave(object sender, MouseEventArgs e)
        {
            // Leaving an unselected grid restores full orange on the selected grid and clears the
            // left grid, while leaving the selected grid keeps it highlighted.
            if ((FlapsSettings.FlapsType)((Grid)sender).Tag != selectedType)
            {
                if (selectedType == FlapsSettings.FlapsType.FLAPS4_SPOILER)
                {
                    grid4FlapsSpoiler.Background = highlighted;
                }

                if (selectedType == FlapsSettings.FlapsType.FLAPS4)
                {
                    grid4Flaps.Background = highlighted;
                }

                if (selectedType == FlapsSettings.FlapsType.FLAPS6)
                {
                    grid6Flaps.Background = highlighted;
                }

                ((Grid)sender).Background = opaque;
                
            } 
            else {
                ((Grid)sender).Background = highlighted;
            }
        }

        /**
         * Selects the type of the flaps, also displaying the info
         */
        private void selectType(FlapsSettings.FlapsType type)
        {
            // Set before the backgrounds change, so later hover events compare against the new
            // choice.
            selectedType = type;

            switch (type)
            {
                case FlapsSettings.FlapsType.FLAPS4_SPOILER:
                    grid4FlapsSpoiler.Background = highlighted;
                    grid4Flaps.Background = opaque;
                    grid6Flaps.Background = opaque;
                    modelType.Content = (string)FindResource("SETUP_FLAPTYPE_SPOILER");
                    infoText.Text = (string)FindResource("SETUP_FLAPTYPE_SPOILER_HINT");
                    break;

                case FlapsSettings.FlapsType.FLAPS4:
                    grid4FlapsSpoiler.Background = opaque;
                    grid4Flaps.Background = highlighted;
                    grid6Flaps.Background = opaque;
                    modelType.Content = (string)FindResource("SETUP_FLAPTYPE_FLAP4");
                    // Four and six flaps share the same hint text, and only the spoiler layout has
                    // its own hint.
                    infoText.Text = (string)FindResource("SETUP_FLAPTYPE_FLAPS_HINT");
                    break;

                case FlapsSettings.FlapsType.FLAPS6:
                    grid4FlapsSpoiler.Background = opaque;
                    grid4Flaps.Background = opaque;
                    grid6Flaps.Background = highlighted;
                    modelType.Content = (string)FindResource("SETUP_FLAPTYPE_FLAP6");
                    infoText.Text = (string)FindResource("SETUP_FLAPTYPE_FLAPS_HINT");
                    break;
            }
            // Stored after every selection, including the constructor's default, so later steps
            // can cast CustomData["flaps_type"] without it being missing.
            parentFrame.CustomData["flaps_type"] = type;
        }
    }
}
