/*
 * Setup assistant page for choosing how the sensor is mounted. Six orientations are offered in a
 * selector, and the matching picture is shown on each change. When the page is left, the choice is
 * written to the device configuration and sent.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Ixridor_1_1_1.communication;
using Ixridor_1_1_1.util;

namespace Ixridor_1_1_1.pages.setupassistant.sensor
{
    /// <summary>
    /// Interaction logic for SensorOrientation.xaml
    /// </summary>
    public partial class SensorOrientation : UserControl, SetupAssistantPageInterface
    {
        /// <summary>
        /// Indexed by orientation value minus one, so values 1 to 6 map to these six entries in
        /// order.
        /// </summary>
        private String[] IMAGENAMES = new String[] { "flach", "flach_quer", "stehend", "quer", "hochkant", "hochkant_quer" };
        private SetupAssistantFrame parentFrame;

        public SensorOrientation(SetupAssistantFrame parentFrame)
        {
            this.parentFrame = parentFrame;

            InitializeComponent();
            this.Resources.MergedDictionaries.Add(IxridorInterface.dict);

            // Adds values 1 to 6, with their text taken from system.sensor_orientation_1 to _6.
            for(int i = 1; i < 7; i++)
            {
                orientation.addItem(i, StringResource.getString("system.sensor_orientation_" + i));                
            }
            orientation.setValue(1);
            orientation.ValueChange += OnOrientationChanged;
            // setValue ran before the handler was attached, so the first picture is loaded by
            // calling the handler directly.
            OnOrientationChanged(null, null);
        }

        /**
          * setupassistant page
          */
        public string getName()
        {
            return (string)FindResource("SETUP_PAGE_SENSORORIENTATION");
        }

        /**
          * setupassistant page
          */
        public bool canEnter()
        {
            return true;
        }

        /**
          * setupassistant page
          */
        public void activated()
        {
        }

        /**
          * setupassistant page
          */
        public void deactivated()
        {
            // The only place the orientation reaches the device configuration;
            // sendConfiguration(true) follows right away.
            IxridorDevice.getInstance().setConfigValue("system.sensor_orientation", orientation.getValue());
            IxridorDevice.getInstance().sendConfiguration(true);
        }

        public void OnOrientationChanged(Object sender, EventArgs args)
        {
            string imagePath = "res/sensor/sensor_";
            // Devices reporting 12 or more servos use the res/sensor_pro images, and without
            // version info the standard set is used. Example: value 2 on such a device loads
            // res/sensor_pro/sensor_flach_quer.png.
            if (IxridorDevice.getInstance().versionInfo != null && VersionHelper.getDeviceServoCount(IxridorDevice.getInstance().versionInfo) >= 12)
            {
                imagePath = "res/sensor_pro/sensor_";
            }
            sensorImage.Source = ResourceManager.getImageResource(imagePath + IMAGENAMES[orientation.getValue() - 1] + ".png");
        }
    }
}
