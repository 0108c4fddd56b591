/*
 * Shows the wiring picture for a classic-tail model and reveals the extra inner and middle flap
 * rows that match the flaps setup chosen earlier. canEnter decides from the device's wing type and
 * the NO_PINOUT flag in CustomData whether the step is shown. activated picks the rows and the
 * image from flaps_activated and flaps_type. Nothing is written back, so deactivated does nothing.
 */
using System.Windows;
using System.Windows.Controls;
using System;

using Ixridor_1_3_6.pages.setupassistant.flaps;
using Ixridor_1_3_6.util;

namespace Ixridor_1_3_6.pages.setupassistant.model
{
    /// <summary>
    /// Interaction logic for PinoutClassic.xaml
    /// </summary>
    public partial class PinoutClassic : UserControl, SetupAssistantPageInterface
    {
        private SetupAssistantFrame parentFrame;

        public PinoutClassic(SetupAssistantFrame parentFrame)
        {
            this.parentFrame = parentFrame;
            InitializeComponent();
            Resources.MergedDictionaries.Add(IxridorInterface.dict);
        }

        public string getName()
        {
            return (string)this.FindResource("SETUP_PAGE_PINOUT");
        }

        public bool canEnter()
        {
            // Allowed only for wing type 3 or when the device reports no wing type; a true
            // NO_PINOUT in CustomData skips the page in either case.
            long? wingType = Ixridor_1_3_6.communication.IxridorDevice.getInstance().getConfigValue("system.wingtype");
            if (wingType.HasValue)
            {
                if (wingType != 3L) return false;
            }

            if (parentFrame.CustomData.ContainsKey("NO_PINOUT") && (bool)parentFrame.CustomData["NO_PINOUT"]) return false;
            return true;
        }

        public void activated()
        {
            if (parentFrame.CustomData.ContainsKey("flaps_activated") && (bool)parentFrame.CustomData["flaps_activated"])
            {
                // Inside this branch flaps_activated is true, so the inner rows are always shown
                // here.
                Visibility visible = (bool)parentFrame.CustomData["flaps_activated"] ? Visibility.Visible : Visibility.Collapsed;
                inner1.Visibility = visible;
                inner2.Visibility = visible;

                // flaps_type is read without a key check and must be set whenever flaps_activated
                // is true.
                Visibility visibleMiddle = ((bool)parentFrame.CustomData["flaps_activated"] && (FlapsSettings.FlapsType)parentFrame.CustomData["flaps_type"] == FlapsSettings.FlapsType.FLAPS6) ? Visibility.Visible : Visibility.Collapsed;
                middle1.Visibility = visibleMiddle;
                middle2.Visibility = visibleMiddle;

                String pinout = "pinout_classic.png";
                if ((bool)parentFrame.CustomData["flaps_activated"])
                {
                    pinout = "pinout_classic4.png";
                    // FLAPS4 and FLAPS6 get glider pictures; any other flaps type keeps
                    // pinout_classic4.png.
                    if ((FlapsSettings.FlapsType)parentFrame.CustomData["flaps_type"] == FlapsSettings.FlapsType.FLAPS4)
                    {
                        pinout = "pinout_classic4_glider.png";
                    }
                    if ((FlapsSettings.FlapsType)parentFrame.CustomData["flaps_type"] == FlapsSettings.FlapsType.FLAPS6)
                    {
                        pinout = "pinout_classic6_glider.png";
                    }
                }
                imgPinout.Source = ResourceManager.getImageResource("res/setupassistant/" + pinout);
            }
            else
            {
                // Without flaps, all extra rows are hidden and the plain classic picture is used.
                inner1.Visibility = Visibility.Collapsed;
                inner2.Visibility = Visibility.Collapsed;
                middle1.Visibility = Visibility.Collapsed;
                middle2.Visibility = Visibility.Collapsed;
                imgPinout.Source = ResourceManager.getImageResource("res/setupassistant/pinout_classic.png");
            }
        }

        public void deactivated(bool moveForward)
        {
        }
    }
}
