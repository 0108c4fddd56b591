/*
 * Sets up the easy sensor page. It fills the orientation selector with six entries keyed 1 to 6,
 * starts at 1, and shows a picture of the chosen orientation. The picture is redrawn when the
 * orientation changes and when the device reports version info, because the image folder depends
 * on the connected device's servo count.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Ixridor_1_3_6.communication;
using Ixridor_1_3_6.component;
using Ixridor_1_3_6.util;

namespace Ixridor_1_3_6.pages.sensor
{
    /// <summary>
    /// Interaction logic for SensorEasy.xaml
    /// </summary>
    public partial class SensorEasy : UserControl
    {
        /// <summary>
        /// Indexed by orientation value minus one, so this order must match the selector's keys 1
        /// to 6.
        /// </summary>
        private String[] IMAGENAMES = { "flach", "flach_quer", "stehend", "quer", "hochkant", "hochkant_quer" };

        public SensorEasy()
        {
            InitializeComponent();

            this.Resources.MergedDictionaries.Add(IxridorInterface.dict);

            for (int i = 1; i < 7; i++)
            {
                orientation.addItem(i, StringResource.getString("system.sensor_orientation_" + i));
            }

            orientation.setValue(1);
            orientation.ValueChange += OnOrientationChanged;

            // source device change
            IxridorDevice.getInstance().VersionInfoAvailable += OnOrientationChanged;

            invertAileron.registerValueChange();
            invertElevator.registerValueChange();
            invertRudder.registerValueChange();
        }

        public void OnOrientationChanged(object sender, EventArgs args)
        {
            // When called off the UI thread, the handler re-queues itself on the dispatcher and
            // returns, so the image is set only on the UI thread.
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(new Action(() => OnOrientationChanged(sender, args)));
                return;
            }
            String file = "res/sensor/sensor_";
            // Devices reporting 12 or more servos get the pro image set; without version info the
            // standard set is used.
            if (IxridorDevice.getInstance().versionInfo != null && VersionHelper.getDeviceServoCount(IxridorDevice.getInstance().versionInfo) >= 12)
            {
                file = "res/sensor_pro/sensor_";
            }
            sensorImage.Source = ResourceManager.getImageResource(file + IMAGENAMES[orientation.getValue() - 1] + ".png");
        }
    }
}
