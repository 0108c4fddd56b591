/*
 * Displays a named gain as a label, a progress bar and a numeric label. The GainName dependency
 * property forwards each change to the name label through its callback. Value stores the integer
 * and pushes the same number to both the bar and the text, so the two show one reading.
 */
using System.Windows;
using System.Windows.Controls;
using Ixridor_1_3_6.communication;

namespace Ixridor_1_3_6.pages.information
{
    /// <summary>
    /// Interaktionslogik für GainComponent.xaml
    /// </summary>
    public partial class GainComponent : UserControl
    {
        public GainComponent()
        {
            InitializeComponent();
        }

        #region dependency properties
        public static readonly DependencyProperty GainNameProperty =
            DependencyProperty.RegisterAttached("GainName",
                typeof(string), typeof(GainComponent),
                new FrameworkPropertyMetadata("def",
                    new PropertyChangedCallback(OnGainNameChanged)));

        public string GainName
        {
            // Reading returns the label's current content as text, so it reflects the last write
            // from either this setter or the change callback.
            get { return this.name.Content.ToString(); }
            set { this.name.Content = value; }
        }
        private static void OnGainNameChanged(DependencyObject source,
            DependencyPropertyChangedEventArgs e)
        {
            GainComponent c = source as GainComponent;
            c.GainName = (string)e.NewValue;
        }
        #endregion

        private int gain;
        public int Value
        {
            get { return gain; }
            set
            {
                gain = value;
                // Bar and label get the same number with no scaling, unlike RCOutputComponent,
                // which halves its text.
                this.progress.Value = value;
                this.value.Content = value.ToString();
            }
        }
    }
}
