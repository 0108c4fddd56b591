/*
 * Holds two number inputs, ritzel and zahnrad, both set to 1 at start. The apply handler raises
 * Apply when it has subscribers, so the owner can then read both values through getRitzel and
 * getZahnrad.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace MSBExpert.component
{
    /// <summary>
    /// Interaktionslogik für GearCalculator.xaml
    /// </summary>
    public partial class GearCalculator : UserControl
    {
        public event EventHandler Apply;

        public GearCalculator()
        {
            InitializeComponent();
            this.ritzel.setValue(1);
            this.zahnrad.setValue(1);
        }

        private void OnApply(object sender, RoutedEventArgs e)
        {
            if (this.Apply != null)
            {
                this.Apply(this, EventArgs.Empty);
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
