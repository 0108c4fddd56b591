/*
 * Shows one integrator reading as a name label, a progress bar and a number. IntegratorName is a
 * dependency property whose callback copies each new string into the name label. Value keeps the
 * integer and writes it unchanged to the bar and as decimal text to the value label.
 */
using System.Windows;
using System.Windows.Controls;
using Ixridor_1_3_6.communication;
using Ixridor_1_3_6.communication.messages;

namespace Ixridor_1_3_6.pages.information
{
    /// <summary>
    /// Interaktionslogik für IntegratorComponent.xaml
    /// </summary>
    public partial class IntegratorComponent : UserControl
    {
        public IntegratorComponent()
        {
            InitializeComponent();
        }

        #region dependency properties
        public static readonly DependencyProperty IntegratorNameProperty =
            DependencyProperty.RegisterAttached("IntegratorName",
                typeof(string), typeof(IntegratorComponent),
                new FrameworkPropertyMetadata("def",
                    new PropertyChangedCallback(OnIntegratorNameChanged)));

        public string IntegratorName
        {
            get { return this.name.Content.ToString(); }
            // This property works on the label directly and does not go through the dependency
            // property, so setting it from code leaves IntegratorNameProperty at its previous
            // value.
            set { this.name.Content = value; }
        }
        private static void OnIntegratorNameChanged(DependencyObject source,
            DependencyPropertyChangedEventArgs e)
        {
            IntegratorComponent c = source as IntegratorComponent;
            c.IntegratorName = (string)e.NewValue;
        }
        #endregion

        private int gain;
        public int Value
        {
            get { return gain; }
            set
            {
                gain = value;
                // No scaling is applied: a Value of 60 puts 60 on the bar and shows "60".
                this.progress.Value = value;
                this.value.Content = value.ToString();
            }
        }
    }
}
