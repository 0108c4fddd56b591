/*
 * Setup panel for telemetry addresses and the gear ratio. Eight selectors each get addresses 0 to
 * 15 plus 255, are kept in msbSelectors, and share two handlers. Opening a drop-down highlights
 * addresses already taken by the other selectors. Any value change re-checks every selector for
 * duplicates, tints clashing ones and sets MSBExpertInterface.msbClashDetected. Address 255 is
 * exempt from both checks. The gear calculator result is written to rpmGear and sent to the
 * device.
 */
using MSBExpert.communication;
using MSBExpert.component;
using MSBExpert.util;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace MSBExpert.pages.setup
{
    public partial class SetupMSBEasy : UserControl
    {
        private List<InputSelectionComponent> msbSelectors = new List<InputSelectionComponent>();

        public SetupMSBEasy()
        {
            InitializeComponent();
            Resources.MergedDictionaries.Add(MSBExpertInterface.dict);

            addItems(voltage);
            addItems(voltageMin);
            addItems(current);
            addItems(currentMax);
            addItems(capa);
            addItems(temperature);
            addItems(rpm);
            addItems(rpmMax);
        }

        private void OnApplyGearCalculation(object sender, EventArgs args)
        {
            // The ratio getZahnrad / getRitzel is scaled by 100; for example, 50 and 10 give 5.0,
            // stored as 500.
            double gearCalculation = ((double)gearCalculator.getZahnrad() / (double)gearCalculator.getRitzel()) * 100.0;
            rpmGear.setValue((int)gearCalculation);
            // The value is read back through getValue rather than taken from gearCalculation, so
            // the device gets the value as the control reports it.
            Device.getInstance().setConfigValue(rpmGear.CommunicationName, rpmGear.getValue());

            // Above 2500 (a ratio over 25) the value has still been applied and sent; the hint
            // only informs.
            if ((int)gearCalculation > 2500)
            {
                HintWindow window = new HintWindow();
                window.Header = (string)FindResource("GEARCALC_OUTOFRANGE_TITLE");
                window.Content = (string)FindResource("GEARCALC_OUTOFRANGE_TEXT");
                window.Owner = Window.GetWindow(this);
                window.ShowDialog();
            }
        }

        private void OnMSBDropDownOpened(object sender, EventArgs e)
        {
            InputSelectionComponent senderComponent = (InputSelectionComponent)sender;

            // Entferne Hervorhebungen bei allen Elementen der neu geöffneten Liste
            for (int i = 0; i < senderComponent.itemCount(); i++)
            {
                var item = senderComponent.getItemByIndex(i);
                item.Foreground = Brushes.Black;
                item.FontWeight = FontWeights.Normal;
            }

            // Prüfe alle anderen Dropdowns und markiere bereits belegte Werte
            foreach (InputSelectionComponent msb in msbSelectors)
            {
                if (msb != senderComponent)
                {
                    // The other selector's ID is looked up in the opened list; 255 is skipped, so
                    // it is never marked as taken.
                    int value = msb.getValue();
                    if (value != 255)
                    {
                        var itemToFlash = senderComponent.getItemByID(value);
                        itemToFlash.Foreground = Brushes.Red;
                        itemToFlash.FontWeight = FontWeights.Bold;
                    }
                }
            }
        }

        private void OnMSBValueChanged(object sender, EventArgs e)
        {
            // The flag is rebuilt from scratch on every change, so it is true only while some
            // clash remains.
            MSBExpertInterface.msbClashDetected = false;

            foreach (InputSelectionComponent msb in msbSelectors)
            {
                bool duplicate = false;

                // Compares each pair in both directions. Example: if voltage and rpm both hold 3,
                // both turn pink; two selectors at 255 stay white.
                foreach (InputSelectionComponent others in msbSelectors)
                {
                    if (msb != others && msb.getValue() == others.getValue() && msb.getValue() != 255)
                    {
                        duplicate = true;
                        MSBExpertInterface.msbClashDetected = true;
                        break;
                    }
                }

                if (duplicate)
                {
                    msb.Background = new SolidColorBrush(Color.FromRgb(255, 200, 200));
                }
                else
                {
                    msb.Background = Brushes.White;
                }
            }
        }

        private void addItems(InputSelectionComponent cmp)
        {
            // Adds IDs 0 to 15 and then 255, each with its label looked up by ID.
            for (int i = 0; i < 16; i++)
            {
                cmp.addItem(i, StringResource.getString("system.telemetry_addr_" + i));
            }

            cmp.addItem(255, StringResource.getString("system.telemetry_addr_255"));
            cmp.notFoundDefault = 255;
            cmp.updateValue();
            // Handlers are attached after updateValue, so that initial call cannot trigger them.
            // Each handler walks msbSelectors, which grows as each selector is registered.
            msbSelectors.Add(cmp);

            cmp.DropDownOpened += OnMSBDropDownOpened;
            cmp.ValueChange += OnMSBValueChanged;
        }
    }
}
