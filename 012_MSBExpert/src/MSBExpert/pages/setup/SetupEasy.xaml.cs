/*
 * Easy-mode setup page: the constructor fills its selection controls with value/label pairs from
 * string resources and subscribes to SystemConfigAvailable. When a configuration arrives, the
 * model type is derived from the carmode and heliMode flags. Choosing a model type writes both
 * flags back through setConfigValue and shows only the wing, heli or car controls. The
 * battery-type and auto-brake handlers show or enable the controls that depend on them.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using MSBExpert.communication;
using MSBExpert.util;

namespace MSBExpert.pages.setup
{
    /// <summary>
    /// Interaction logic for SetupEasy.xaml
    /// </summary>
    public partial class SetupEasy : UserControl
    {



        public SetupEasy()
        {
            InitializeComponent();
            Resources.MergedDictionaries.Add(MSBExpertInterface.dict);

            // The value 255 is the one that makes OnBatteryTypeChange show batteryVoltage.
            batteryType.addItem(0, StringResource.getString("batteryType_0"));
            batteryType.addItem(255, StringResource.getString("batteryType_255"));

            onBatteryEmpty.addItem(0, StringResource.getString("lowBatteryBehavior_0"));
            onBatteryEmpty.addItem(1, StringResource.getString("lowBatteryBehavior_1"));

            modeltype.setTooltip(UITool.createTooltip(StringResource.getString("SETUP_MODELTYPE.INFO"),"",""));
            modeltype.addItem(1, StringResource.getString("SETUP_MODELTYPE_WING"));
            modeltype.addItem(2, StringResource.getString("SETUP_MODELTYPE_HELI"));
            modeltype.addItem(3, StringResource.getString("SETUP_MODELTYPE_CAR"));

       
            // The loops are inclusive: softstart and startTorque get five entries (0–4),
            // presettingBrake and govResponse four, govSpeed three, each label key suffixed with
            // its value.
            for (int i = 0; i <= 4; i++)
                softstart.addItem(i, StringResource.getString("softstart_" +i));

            for (int i = 0; i <= 4; i++)
                startTorque.addItem(i, StringResource.getString("starttorque_" + i));

            for (int i = 0; i <= 3; i++)
                presettingBrake.addItem(i, StringResource.getString("presettingBrake_" + i));

            for (int i = 0; i <= 3; i++)
                govResponse.addItem(i, StringResource.getString("govresponse_" + i));
            for (int i = 0; i <= 2; i++)
                govSpeed.addItem(i, StringResource.getString("govSpeed_" + i));

            // The model type and brake state are set again each time the device reports a
            // configuration.
            Device.getInstance().SystemConfigAvailable += new EventHandler(OnSystemConfigurationAvailable);
          
        }

        void OnSystemConfigurationAvailable(object sender, EventArgs e)
        {
            SetupMessage s = Device.getInstance().systemConfig;

             // carmode is checked before heliMode, so a configuration with both flags nonzero
             // shows as car (3); both zero gives fixed wing (1).
             if (s.carmode != 0)
                modeltype.setValue(3);
            else if (s.heliMode != 0)
                modeltype.setValue(2);
            else
                modeltype.setValue(1); //fixed wing

            // Re-applies the min/max brake enable state for the current automaticBrake value.
            OnAutoBrakeChange(null,null);
        }

        void OnBatteryTypeChange(object sender, EventArgs e)
        {
            batteryVoltage.Visibility = batteryType.getValue() == 255 ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
        }

        void OnAutoBrakeChange(object sender, EventArgs e)
        {
            // Any positive value disables the manual minBrake and maxBrake; zero or less enables
            // them.
            if (automaticBrake.getValue() > 0)
            {
                minBrake.IsEnabled = false;
                maxBrake.IsEnabled = false;
            }
            else
            {
                minBrake.IsEnabled = true;
                maxBrake.IsEnabled = true;
            }
        }

        /// <summary>
        /// Each case writes both flags, so at most one is 1; for example, car sets carmode=1 and
        /// heliMode=0. startTorque is visible in all three cases.
        /// </summary>
        void OnModeltypeChange(object sender, EventArgs e)
        {
            switch (modeltype.getValue())
            {
                case 1: // fixed wing
                    Device.getInstance().setConfigValue("carmode", 0);
                    Device.getInstance().setConfigValue("heliMode", 0);
                    // Wing resets govSpeed to 0 before hiding the governor controls; heli and car
                    // reset brake to 0 before hiding it.
                    govSpeed.setValue(0);
                    govSpeed.Visibility = System.Windows.Visibility.Collapsed;
                    govResponse.Visibility = System.Windows.Visibility.Collapsed;

                    startTorque.Visibility = System.Windows.Visibility.Visible;
                    brake.Visibility = System.Windows.Visibility.Visible;
                    presettingBrake.Visibility = System.Windows.Visibility.Visible;
                    automaticBrake.Visibility = System.Windows.Visibility.Collapsed;
                    minBrake.Visibility = System.Windows.Visibility.Collapsed;
                    maxBrake.Visibility = System.Windows.Visibility.Collapsed;
                    break;

                case 2: // heli
                    Device.getInstance().setConfigValue("carmode", 0);
                    Device.getInstance().setConfigValue("heliMode", 1);
                    brake.setValue(0);
                    govSpeed.Visibility = System.Windows.Visibility.Visible;
                    govResponse.Visibility = System.Windows.Visibility.Visible;
              
                    startTorque.Visibility = System.Windows.Visibility.Visible;

                    brake.Visibility = System.Windows.Visibility.Collapsed;
                    presettingBrake.Visibility = System.Windows.Visibility.Collapsed;
                    automaticBrake.Visibility = System.Windows.Visibility.Collapsed;
                    minBrake.Visibility = System.Windows.Visibility.Collapsed;
                    maxBrake.Visibility = System.Windows.Visibility.Collapsed;

                    break;

                case 3: // car
                    Device.getInstance().setConfigValue("carmode", 1);
                    Device.getInstance().setConfigValue("heliMode", 0);
                    brake.setValue(0);
                    govSpeed.Visibility = System.Windows.Visibility.Collapsed;
                    govResponse.Visibility = System.Windows.Visibility.Collapsed;
               
                    startTorque.Visibility = System.Windows.Visibility.Visible;

                    brake.Visibility = System.Windows.Visibility.Collapsed;
                    presettingBrake.Visibility = System.Windows.Visibility.Collapsed;
                    automaticBrake.Visibility = System.Windows.Visibility.Visible;
                    minBrake.Visibility = System.Windows.Visibility.Visible;
                    maxBrake.Visibility = System.Windows.Visibility.Visible;

                    break;


            }
        }
    }
}
