using System.Windows;
using System.Windows.Controls;

namespace Ixridor_1_3_6.pages.setupassistant.flaps
{
    /// <summary>
    /// Interaction logic for SpoilerConfigInfo.xaml
    /// </summary>
    public partial class SpoilerConfigInfo : System.Windows.Controls.UserControl, SetupAssistantPageInterface
    {
        private SetupAssistantFrame parentFrame;

        // Constructor to initialize the control
        public SpoilerConfigInfo(SetupAssistantFrame parentFrame)
        {
            this.parentFrame = parentFrame;

            // Load the XAML file
            InitializeComponent();
            
            // Add the resources of the form
            this.Resources.MergedDictionaries.Add(IxridorInterface.dict);
        }

        // Get the name of the step
        public string getName()
        {
            // Uses the same page name as the flaps type and control pages.
            return (string)FindResource("SETUP_PAGE_PINOUT");
        }

        // Check if the page has to be shown or if it can be skipped
        public bool canEnter()
        {
            // Shown only for the four-flap-plus-spoiler layout with plain switch control;
            // SWITCH_PROPORTIONAL does not qualify. The unboxing casts throw if "flaps_type" or
            // "flaps_control" is missing, so the type and control pages must have stored them
            // first.
            return (parentFrame.CustomData.ContainsKey("flaps_activated") &&
                    (bool)parentFrame.CustomData["flaps_activated"] &&
                    (FlapsSettings.FlapsType)parentFrame.CustomData["flaps_type"] == FlapsSettings.FlapsType.FLAPS4_SPOILER &&
                    (FlapsSettings.FlapsControl)parentFrame.CustomData["flaps_control"] == FlapsSettings.FlapsControl.SWITCH);
        }

        // Gets called if the page is loaded
        public void activated()
        {

        }

        // Gets called if the page is left
        public void deactivated(bool moveForward)
        {

        }
        
    }
}
