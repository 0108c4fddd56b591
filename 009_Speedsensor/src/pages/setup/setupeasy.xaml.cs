/*
 * Setup page with six telemetry address selectors, for speed, height and vario plus their max
 * variants, and with alarm threshold controls. Each selector offers addresses 0–15 plus 255. 255
 * is set as the selector's not-found default and is never counted as a clash. Every value change
 * recomputes a shared clash flag that PluginFrame checks before saving. Opening a dropdown marks
 * in red the addresses that the other selectors already use. resetAlarmSettings writes -32768 into
 * six threshold config values and refreshes their controls.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

using Speedsensor.util;
using Speedsensor.component;
using Speedsensor.communication;

namespace Speedsensor.pages.setup
{
    public partial class SetupEasy : UserControl
    {
        /// <summary>
        /// Filled by addItems. Both the clash check and the dropdown marking iterate over this
        /// list.
        /// </summary>
        private List<InputSelectionComponent> msbSelectors = new List<InputSelectionComponent>();

        public SetupEasy()
        {
            InitializeComponent();
            this.Resources.MergedDictionaries.Add(SpeedsensorInterface.dict);

            addItems(speed);
            addItems(speedMax);
            addItems(height);
            addItems(heightMax);
            addItems(vario);
            addItems(varioMax);

            // Once the system configuration is available, the TekValue control is hidden unless
            // the device version starts with "2".
            Device.getInstance().SystemConfigAvailable += OnSystemConfigAvailable;
        }

        public void resetAlarmSettings()
        {
            // Each value is written to the device configuration first, and then the control's
            // updateValue runs. PluginFrame sends the configuration after this call.
            Device.getInstance().setConfigValue("threshold_maxSpeed", -32768L);
            threshold_maxSpeed.updateValue();
            Device.getInstance().setConfigValue("threshold_minSpeed", -32768L);
            threshold_minSpeed.updateValue();
            Device.getInstance().setConfigValue("threshold_minSpdOff", -32768L);
            threshold_minSpdOff.updateValue();
            Device.getInstance().setConfigValue("threshold_maxHoehe", -32768L);
            threshold_maxHoehe.updateValue();
            Device.getInstance().setConfigValue("threshold_minHoehe", -32768L);
            threshold_minHoehe.updateValue();
            Device.getInstance().setConfigValue("threshold_maxDecline", -32768L);
            threshold_maxDecline.updateValue();
        }

        private void OnSystemConfigAvailable(Object sender, EventArgs e)
        {
            // For example, version "1.3" collapses TekValue, while "2.0" keeps it.
            if (!Device.getInstance().version.StartsWith("2"))
            {
                TekValue.Visibility = Visibility.Collapsed;
            }
        }

        private void OnMSBDropDownOpened(Object sender, EventArgs e)
        {
            InputSelectionComponent current = (InputSelectionComponent)sender;
            // Clears the styling on items 0–15 left over from an earlier opening. Item 255 is
            // never styled, so it is not cleared here.
            for (int i = 0; i < 16; i++)
            {
                ComboBoxItem plain = current.getItemByID(i);
                plain.ClearValue(Control.ForegroundProperty);
                plain.ClearValue(Control.FontWeightProperty);
            }
            foreach (InputSelectionComponent msb in msbSelectors)
            {
                if (msb != current)
                {
                    int id = msb.getValue();
                    // Selectors on 255 are skipped, so several of them can be set to 255 without
                    // any item being marked. For example, with speed and height both on 3, opening
                    // vario shows item 3 red and bold.
                    if (id != 255)
                    {
                        ComboBoxItem item = current.getItemByID(id);
                        item.Foreground = Brushes.Red;
                        item.FontWeight = FontWeights.Bold;
                    }
                }
            }
        }

        private void OnMSBValueChanged(Object sender, EventArgs e)
        {
            // The flag is reset and then rebuilt from every pair. For example, speed and vario
            // both on 3 turn both selectors pink and set the flag, while all selectors on 255 turn
            // all of them white.
            SpeedsensorInterface.msbClashDetected = false;
            foreach (InputSelectionComponent curr in msbSelectors)
            {
                Boolean errorFound = false;
                foreach (InputSelectionComponent msb in msbSelectors)
                {
                    if (curr != msb && curr.getValue() == msb.getValue() && curr.getValue() != 255)
                    {
                        errorFound = true;
                        SpeedsensorInterface.msbClashDetected = true;
                        break;
                    }
                }
                if (errorFound)
                {
                    curr.Background = new SolidColorBrush(Color.FromRgb(255, 200, 200));
                }
                else
                {
                    curr.Background = Brushes.White;
                }
            }
        }

        private void addItems(InputSelectionComponent cmp)
        {
            for (int i = 0; i < 16; i++)
            {
                cmp.addItem(i, StringResource.getString("system.telemetry_addr_" + i));
            }
            // 255 is added after 0–15 and is set as notFoundDefault before updateValue, the first
            // read of the stored value.
            cmp.addItem(255, StringResource.getString("system.telemetry_addr_255"));
            cmp.notFoundDefault = 255;
            cmp.updateValue();

            // Registered here so that the clash logic covers exactly the selectors set up by this
            // method.
            msbSelectors.Add(cmp);
            cmp.DropDownOpened += OnMSBDropDownOpened;
            cmp.ValueChange += OnMSBValueChanged;
        }
    }
}
