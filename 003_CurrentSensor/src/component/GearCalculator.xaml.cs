/*
 * Holds two number inputs, ritzel and zahnrad, both starting at 1, and raises Click when OnApply
 * fires; the listener then reads both values through getRitzel and getZahnrad.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace CurrentSensor.component
{
    /// <summary>
    /// Interaktionslogik für GearCalculator.xaml
    /// </summary>
    public partial class GearCalculator : UserControl
    {
        public event EventHandler Click;

        public GearCalculator()
        {
            InitializeComponent();
            this.ritzel.setValue(1);
            this.zahnrad.setValue(1);
        }

        private void OnApply(object sender, RoutedEventArgs e)
        {
            if (this.Click != null)
            {
                this.Click(this, EventArgs.Empty);
            }
        }

        public int getRitzel()
        {
            return ritzel.getValue();
        }

        public int getZahnrad()
        {
            return zahnrad.getValue();
        }
    }
}
