/*
 * Expert receiver page that fills two error-behaviour selectors with four entries each, IDs 0 to 3
 * labelled by string keys ending in the ID, and selects 0 for the first and 1 for the I2C one by
 * default.
 */
using System.Windows.Controls;
using Ixridor_1_3_6.util;

namespace Ixridor_1_3_6 {
    /// <summary>
    /// Interaktionslogik für ReceiverExpert.xaml
    /// </summary>
    public partial class ReceiverExpert : UserControl {
        public ReceiverExpert() {
            InitializeComponent();

            Resources.MergedDictionaries.Add(IxridorInterface.dict);

            for (int i = 0; i < 4; i++) {
                modeselect_error.addItem(i, StringResource.getString("system.modeselect_on_error_" + i));
            }

            modeselect_error.setValue(0);

            for (int i = 0; i < 4; i++)
            {
                modeselect_i2c_error.addItem(i, StringResource.getString("system.modeselect_on_i2c_error_" + i));
            }

            modeselect_i2c_error.setValue(1);
        }
    }
}
