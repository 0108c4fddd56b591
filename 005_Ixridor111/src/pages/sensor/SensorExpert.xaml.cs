/*
 * Expert sensor page: after merging the shared styles, fills the low-pass selector with seven
 * localized entries, values 0 to 6, and selects 0.
 */
using System.Windows;
using System.Windows.Controls;
using Ixridor_1_1_1.component;
using Ixridor_1_1_1.util;
using Ixridor_1_1_1.communication;

namespace Ixridor_1_1_1.pages.sensor
{
    /// <summary>
    /// Interaction logic for SensorExpert.xaml
    /// </summary>
    public partial class SensorExpert : UserControl
    {
        public SensorExpert()
        {
            InitializeComponent();
            this.Resources.MergedDictionaries.Add(IxridorInterface.dict);

            for (int i = 0; i < 7; i++)
            {
                lowpass.addItem(i, StringResource.getString("system.sensor_lowpass_" + i));
            }
            lowpass.setValue(0);
        }
    }
}
