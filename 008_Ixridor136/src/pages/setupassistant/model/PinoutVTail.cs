/*
 * Shows the wiring picture for a V-tail model and adds the inner and middle flap rows that fit the
 * flaps setup stored in the frame's CustomData. canEnter checks the device's wing type against
 * WingType.VTAIL and checks the NO_PINOUT flag. activated chooses the rows and the image. The page
 * changes no configuration, so deactivated is empty.
 */
using System.Windows;
using System.Windows.Controls;
using System;

using Ixridor_1_3_6.pages.setupassistant.flaps;
using Ixridor_1_3_6.util;

namespace Ixridor_1_3_6.pages.setupassistant.model
{
    /// <summary>
    /// Interaction logic for PinoutVTail.xaml
    /// </summary>
    public partial class PinoutVTail : UserControl, SetupAssistantPageInterface
    {
        private SetupAssistantFrame parentFrame;

        public PinoutVTail(SetupAssistantFrame parentFrame)
        {
            this.parentFrame = parentFrame;
            InitializeComponent();
            Resources.MergedDictionaries.Add(IxridorInterface.dict);
        }

        public string getName()
        {
            return (string)this.FindResource("SETUP_PAGE_PINOUT");
        }

        /// <summary>
        /// Entered only for wing type VTAIL; when the device has no wing type yet, the page is still
        /// allowed unless NO_PINOUT is set.
        /// </summary>
        public bool canEnter()
        {
            long? wingType = Ixridor_1_3_6.communication.IxridorDevice.getInstance().getConfigValue("system.wingtype");
            if (wingType.HasValue)
            {
                // The enum is cast to int for the comparison with the nullable long read from the
                // device.
                if (wingType != (int)Ixridor_1_3_6.communication.messages.WingType.VTAIL) return false;
            }

            if (parentFrame.CustomData.ContainsKey("NO_PINOUT") && (bool)parentFrame.CustomData["NO_PINOUT"]) return false;
            return true;
        }

        public void activated()
        {
            if (parentFrame.CustomData.ContainsKey("flaps_activated") && (bool)parentFrame.CustomData["flaps_activated"])
            {
                // This branch runs only when flaps_activated is true, so the inner rows always
                // become visible.
                Visibility visible = (bool)parentFrame.CustomData["flaps_activated"] ? Visibility.Visible : Visibility.Collapsed;
                inner1.Visibility = visible;
                inner2.Visibility = visible;

                // Middle rows appear only for FLAPS6; flaps_type is read without a key check, so
                // it must exist whenever flaps activation is stored as true.
                Visibility visibleMiddle = ((bool)parentFrame.CustomData["flaps_activated"] && (FlapsSettings.FlapsType)parentFrame.CustomData["flaps_type"] == FlapsSettings.FlapsType.FLAPS6) ? Visibility.Visible : Visibility.Collapsed;
                middle1.Visibility = visibleMiddle;
                middle2.Visibility = visibleMiddle;

                String pinout = "pinout_vtail.png";
                if ((bool)parentFrame.CustomData["flaps_activated"])
                {
                    pinout = "pinout_vtail4.png";
                    // Unlike the classic page there is no separate FLAPS4 picture: every type
                    // other than FLAPS6 uses pinout_vtail4.png.
                    if ((FlapsSettings.FlapsType)parentFrame.CustomData["flaps_type"] == FlapsSettings.FlapsType.FLAPS6)
                    {
                        pinout = "pinout_vtail6.png";
                    }
                }
                imgPinout.Source = ResourceManager.getImageResource("res/setupassistant/" + pinout);
            }
            else
            {
                // Without flaps, all extra rows are hidden and the plain V-tail picture is shown.
                inner1.Visibility = Visibility.Collapsed;
                inner2.Visibility = Visibility.Collapsed;
                middle1.Visibility = Visibility.Collapsed;
                middle2.Visibility = Visibility.Collapsed;
                imgPinout.Source = ResourceManager.getImageResource("res/setupassistant/pinout_vtail.png");
            }
        }

        public void deactivated(bool moveForward)
        {
        }
    }
}
