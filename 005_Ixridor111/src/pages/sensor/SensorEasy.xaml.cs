/*
 * Lets the user pick one of six sensor mounting orientations and shows the matching picture.
 * Selector values 1 to 6 index IMAGENAMES as value minus one, so the entries must stay in the
 * array's order. The picture is refreshed on each selection change and when device version info
 * arrives, and the pro image set is used when the device reports at least 12 servos.
 */
using Ixridor_1_1_1.communication;
using Ixridor_1_1_1.util;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Ixridor_1_1_1.pages.sensor
{
    /// <summary>
    /// Interaction logic for SensorEasy.xaml
    /// </summary>
    public partial class SensorEasy : UserControl
    {
        private String[] IMAGENAMES = new String[] { "flach", "flach_quer", "stehend", "quer", "hochkant", "hochkant_quer" };

        public SensorEasy()
        {
            InitializeComponent();
            this.Resources.MergedDictionaries.Add(IxridorInterface.dict);
                
            for (int i = 1; i < 7; i++)
            {
                orientation.addItem(i, StringResource.getString("system.sensor_orientation_" + i));
            }
            // Set before the handler is attached, so this initial value loads no image.
            orientation.setValue(1);
            orientation.ValueChange += OnOrientationChanged;

            IxridorDevice.getInstance().VersionInfoAvailable += OnOrientationChanged;
        }


        public void OnOrientationChanged(Object sender, EventArgs args)
        {
            string path = "res/sensor/sensor_";
            if (IxridorDevice.getInstance().versionInfo != null && VersionHelper.getDeviceServoCount(IxridorDevice.getInstance().versionInfo) >= 12)
            {
                path = "res/sensor_pro/sensor_";
            }

            // For example, value 3 on a device with fewer than 12 servos loads
            // "res/sensor/sensor_stehend.png".
            sensorImage.Source = ResourceManager.getImageResource(path + IMAGENAMES[orientation.getValue() - 1] + ".png");      
        }
    }
}
