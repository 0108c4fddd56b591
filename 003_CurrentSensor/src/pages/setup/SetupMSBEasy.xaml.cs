/*
 * Fills and coordinates the basic setup controls: five address selectors each offer addresses 0 to
 * 15 plus 255, and the battery type and charge selectors get their items. Changing the battery
 * type sets the disabled minimum cell voltage display. Every change to an address selector
 * recomputes the shared clash flag, which blocks sending in PluginFrame, and opening a selector
 * marks addresses already used elsewhere. When version information arrives, a "cell" device drops
 * two selectors from clash tracking, hides the charge and current limit controls and gets a
 * different alarm default.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using CurrentSensor.communication;
using CurrentSensor.component;
using CurrentSensor.util;

namespace CurrentSensor.pages.setup
{
    public partial class SetupMSBEasy : UserControl
    {
        /// <summary>
        /// Only the selectors in this list take part in clash marking and detection.
        /// </summary>
        List<InputSelectionComponent> msbSelectors = new List<InputSelectionComponent>();

        public SetupMSBEasy(PageSwitchInterface pageSwitch)
        {
            InitializeComponent();
            this.Resources.MergedDictionaries.Add(CurrentSensorInterface.dict);

            Device.getInstance().VersionInformationAvailable += OnVersionInformationAvailable;
            addItems(ID_UAkku);
            addItems(ID_UminZelle);
            addItems(ID_Strom);
            addItems(ID_StromOpt);
            addItems(ID_Ladung);

            // Battery type items 1, 3 and 4 are added; 2 is left out.
            for (int i = 1; i <= 4; i++)
            {
                if (i != 2)
                {
                    sel_AkkuType.addItem(i, StringResource.getString("sel_AkkuType_" + i));
                }
            }

            for (int i = 1; i <= 2; i++)
            {
                LadungSelect.addItem(i, StringResource.getString("LadungSelect_" + i));
            }

            // The minimum cell voltage is not edited directly; OnLIPOTypeChanged sets it from the
            // battery type.
            this.minCellVoltage.IsEnabled = false;
            minCellVoltage.setTooltip((string)FindResource("INFO_MINCELL_VOLTAGE"));

            this.sel_AkkuType.ValueChange += OnLIPOTypeChanged;
            pageSwitch.PageChanged += OnPageChanged;
        }

        public void OnPageChanged(object sender, PageSwitchEventArgs args)
        {
            // Runs on every page switch, but only relabels the current selector when this page is
            // the one shown and the device type is "cell".
            if(args.page == this && Device.getInstance().type == "cell")
            {
                ID_Strom.InputName = StringResource.getString("ID_StromExtern");
                ID_Strom.AlternameResourceName = "ID_StromExtern";
            }
        }

        public void resetAlarmSettings()
        {
            // Each threshold is written to the device configuration first and the control is then
            // refreshed from it.
            Device.getInstance().setConfigValue("threshold_Ladung", -32768);
            threshold_Ladung.updateValue();
            Device.getInstance().setConfigValue("threshold_Imax", -32768);
            threshold_Imax.updateValue();
        }

        private void OnVersionInformationAvailable(object sender, EventArgs e)
        {
            // Unsubscribes first, so this setup happens only once.
            Device.getInstance().VersionInformationAvailable -= OnVersionInformationAvailable;

            if (Device.getInstance().type == "cell")
            {
                threshold_LipoAlarm.DefaultValueString = "3.40 V";
                msbSelectors.Remove(ID_StromOpt);
                msbSelectors.Remove(ID_Ladung);
                // The visibility changes are queued on the dispatcher so they run on the UI
                // thread.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    LadungLabel.Visibility = Visibility.Collapsed;
                    ID_Ladung.Visibility = Visibility.Collapsed;
                    LadungSelect.Visibility = Visibility.Collapsed;
                    value_Ladung.Visibility = Visibility.Collapsed;
                    threshold_Ladung_label.Visibility = Visibility.Collapsed;
                    threshold_Ladung.Visibility = Visibility.Collapsed;
                    threshold_Imax_label.Visibility = Visibility.Collapsed;
                    threshold_Imax.Visibility = Visibility.Collapsed;
                    ID_StromOpt.Visibility = Visibility.Collapsed;
                }));
            }
            else
            {
                threshold_LipoAlarm.DefaultValueString = "3.30 V";
            }
        }

        private void OnLIPOTypeChanged(object sender, EventArgs e)
        {
            int value = 0;
            // Maps battery type to the value shown: 1 and 4 give 310, 3 gives 225, and anything
            // else gives 0.
            switch (sel_AkkuType.getValue())
            {
                case 1:
                    value = 310;
                    break;
                case 3:
                    value = 225;
                    break;
                case 4:
                    value = 310;
                    break;
            }
            this.minCellVoltage.setValue(value);
        }

        /*
         * If another selection is present in current selector, the item will marked as red.
         */
        private void OnMSBDropDownOpened(object sender, EventArgs e)
        {
            InputSelectionComponent msb = (InputSelectionComponent)sender;

            // Clears earlier marking first, so items no longer used elsewhere turn black again.
            for (int i = 0; i < msb.itemCount(); i++)
            {
                ComboBoxItem item = msb.getItemByIndex(i);
                item.Foreground = Brushes.Black;
                item.FontWeight = FontWeights.Normal;
            }

            foreach (InputSelectionComponent selector in msbSelectors)
            {
                if (selector != msb)
                {
                    int msbValue = selector.getValue();
                    // 255 is excluded, so several selectors may share it without being marked; for
                    // example, if another selector holds 3, item 3 here turns red and bold.
                    if (msbValue != 255)
                    {
                        ComboBoxItem item = msb.getItemByID(msbValue);
                        item.Foreground = Brushes.Red;
                        item.FontWeight = FontWeights.Bold;
                    }
                }
            }
        }

        private void OnMSBValueChanged(object sender, EventArgs e)
        {
            // Compares every pair of tracked selectors; for values 3, 3, 255, 255 and 5, the two
            // 3s turn pink and the flag is set, while the two 255s stay white.
            CurrentSensorInterface.msbClashDetected = false;
            foreach (InputSelectionComponent msb in msbSelectors)
            {
                bool marked = false;
                foreach (InputSelectionComponent msb2 in msbSelectors)
                {
                    if (msb != msb2 && msb.getValue() == msb2.getValue() && msb.getValue() != 255)
                    {
                        marked = true;
                        CurrentSensorInterface.msbClashDetected = true;
                        break;
                    }
                }

                if (marked)
                {
                    msb.Background = new SolidColorBrush(System.Windows.Media.Color.FromRgb(255, 200, 200));
                }
                else
                {
                    msb.Background = Brushes.White;
                }
            }
        }

        private void addItems(InputSelectionComponent cmp)
        {
            for (int i = 0; i <= 15; i++)
            {
                cmp.addItem(i, StringResource.getString("system.telemetry_addr_" + i));
            }
            // 255 is also the fallback when a stored value matches no item, and it is exempt from
            // clash checks.
            cmp.addItem(255, StringResource.getString("system.telemetry_addr_255"));
            cmp.notFoundDefault = 255;
            // Called once all items exist, so the control can show its value.
            cmp.updateValue();

            msbSelectors.Add(cmp);
            cmp.DropDownOpened += OnMSBDropDownOpened;
            cmp.ValueChange += OnMSBValueChanged;
        }
    }
}
