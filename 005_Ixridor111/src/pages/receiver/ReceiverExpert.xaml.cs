/*
 * Expert receiver settings: fills two four-entry selectors with localized texts, one for the mode
 * chosen on error and one for the mode on I2C error. They default to entries 0 and 1.
 */
#pragma warning disable 1591

namespace Ixridor_1_1_1 {

    /// <summary>
    /// ReceiverExpert
    /// </summary>
    public partial class ReceiverExpert : System.Windows.Controls.UserControl {

        /// <summary>
        /// ReceiverExpert
        /// </summary>
        public ReceiverExpert() {
            this.InitializeComponent();
            
            // load styles to local resources
            this.Resources.MergedDictionaries.Add(IxridorInterface.dict);
            
            // Item values 0 to 3 match the suffix of each resource key.
            for(int i = 0; i < 4; ++i)
            {
                this.modeselect_error.addItem(i, Ixridor_1_1_1.util.StringResource.getString("system.modeselect_on_error_" + i));
            }
            this.modeselect_error.setValue(0);

            for(int i = 0; i < 4; ++i)
            {
                this.modeselect_i2c_error.addItem(i, Ixridor_1_1_1.util.StringResource.getString("system.modeselect_on_i2c_error_" + i));
            }
            this.modeselect_i2c_error.setValue(1);
        }
    }
}

#pragma warning restore 1591
