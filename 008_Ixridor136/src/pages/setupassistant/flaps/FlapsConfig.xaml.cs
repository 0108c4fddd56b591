/*
 * Setup assistant page titled by the SETUP_PAGE_PINOUT resource, shown for switch-controlled flap
 * setups. Its entry condition is identical to the outer switch check page, so the two appear
 * together. Both lifecycle hooks are empty, so the page shows only its XAML content and touches no
 * device state.
 */
using System.Windows;
using System.Windows.Controls;
using Ixridor_1_3_6.communication;
using Ixridor_1_3_6.communication.messages;
using Ixridor_1_3_6.util;

namespace Ixridor_1_3_6.pages.setupassistant.flaps
{
    /// <summary>
    /// Interaction logic for FlapsConfigInfo.xaml
    /// </summary>
    public partial class FlapsConfig : UserControl, SetupAssistantPageInterface
    {
        private SetupAssistantFrame parentFrame;

        public FlapsConfig(SetupAssistantFrame parentFrame)
        {
            this.parentFrame = parentFrame;
            InitializeComponent();
            this.Resources.MergedDictionaries.Add(IxridorInterface.dict);
        }

        public string getName()
        {
            return (string)this.FindResource("SETUP_PAGE_PINOUT");
        }

        public bool canEnter()
        {
            // The same condition as FlapsCheckOuterSwitch: activated flaps, any type except four
            // flaps with spoiler, and either switch control mode.
            return parentFrame.CustomData.ContainsKey(FlapsSettings.FlapsActivatedKey) &&
                   (bool)parentFrame.CustomData[FlapsSettings.FlapsActivatedKey] == true &&
                   (FlapsSettings.FlapsType)parentFrame.CustomData[FlapsSettings.FlapsTypeKey] != FlapsSettings.FlapsType.FLAPS4_SPOILER &&
                   ((FlapsSettings.FlapsControl)parentFrame.CustomData[FlapsSettings.FlapsControlKey] == FlapsSettings.FlapsControl.SWITCH ||
                    (FlapsSettings.FlapsControl)parentFrame.CustomData[FlapsSettings.FlapsControlKey] == FlapsSettings.FlapsControl.SWITCH_PROPORTIONAL);
        }

        /// <summary>
        /// No configuration is sent and no event is subscribed here, so deactivated has nothing to
        /// undo.
        /// </summary>
        public void activated()
        {
            
        }

        public void deactivated(bool moveForward)
        {
           
        }
    }
}
