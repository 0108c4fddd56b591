using System.Windows.Controls;
using System.Windows;

namespace WelsaRio.component
{
    public partial class NumberBox : UserControl
    {
        public NumberBox()
        {
            InitializeComponent();
        }

        public void setValue(int value)
        {
            this.value.Text = "" + value;
        }

        public int getValue()
        {
            // Throws FormatException on non-numeric text; the buttons keep it numeric but typed
            // input may not.
            return int.Parse(value.Text);
        }

        private void OnDec(object sender, RoutedEventArgs e)
        {
            int value = 0;
            if (int.TryParse(this.value.Text, out value))
            {
                // The value never goes below zero through the decrement button.
                if (value > 0)
                {
                    value = value - 1;
                    this.value.Text = "" + value;
                }
            }
        }

        private void OnInc(object sender, RoutedEventArgs e)
        {
            int value = 0;
            if (int.TryParse(this.value.Text, out value))
            {
                // The upper limit is read from the Tag of the dec element and must be an integer
                // string.
                if (value < int.Parse((string)dec.Tag))
                {
                    value = value + 1;
                    this.value.Text = "" + value;
                }
            }
        }
    }
}
