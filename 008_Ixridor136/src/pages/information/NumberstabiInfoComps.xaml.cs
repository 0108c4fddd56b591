/*
 * Holds two display controls for RC channels. RCOutputComponent shows a name, a function label, a
 * progress bar and a number. RCInputComponent shows a named progress bar that starts outside
 * progress mode, with its name as a dependency property and its width and mode passed through to
 * the bar. Both print half of a raw number as text while the bar gets an unscaled value.
 */
using System.Windows;
using System.Windows.Controls;
using Ixridor_1_3_6.communication;
using ProgressComponent = Ixridor_1_3_6.component.ProgressComponent;

namespace Ixridor_1_3_6.pages.information
{
    //--------------------------------------------------------------------------------
    /// <summary>
    /// Interaktionslogik für RCOutputComponent.xaml
    /// </summary>
    public partial class RCOutputComponent : UserControl
    {
        public RCOutputComponent()
        {
            InitializeComponent();
        }

        public string RCName
        {
            get { return name.Content.ToString(); }
            set { this.name.Content = value; }
        }
        public string Function
        {
            get { return function.Content.ToString(); }
            set { this.function.Content = value; }
        }

        private int gain;
        public int Value
        {
            get { return gain; }
            set
            {
                gain = value;
                this.progress.Value = value;
                // Integer division truncates toward zero: 201 shows "100" while the bar gets 201,
                // and -3 shows "-1".
                this.value.Content = (value / 2).ToString();
            }
        }
    }
    //--------------------------------------------------------------------------------
    /// <summary>
    /// Interaktionslogik für RCInputComponent.xaml
    /// </summary>
    public partial class RCInputComponent : UserControl
    {
        public RCInputComponent()
        {
            InitializeComponent();
            // The bar starts outside progress mode; GainProgress can switch it back.
            this.progress.ProgressMode = false;
        }

        #region dependency properties
        public static readonly DependencyProperty GainNameProperty =
            DependencyProperty.RegisterAttached("GainName",
                typeof(string), typeof(RCInputComponent),
                new FrameworkPropertyMetadata("def",
                    new PropertyChangedCallback(OnGainNameChanged)));

        public string GainName
        {
            get { return this.name.Content.ToString(); }
            set { this.name.Content = value; }
        }
        private static void OnGainNameChanged(DependencyObject source,
            DependencyPropertyChangedEventArgs e)
        {
            RCInputComponent c = source as RCInputComponent;
            c.GainName = (string)e.NewValue;
        }

        /// <summary>
        /// Setting writes the bar's Width, while reading returns its ActualWidth, which comes from
        /// layout and can differ until the next layout pass.
        /// </summary>
        public double GainWidth
        {
            get { return this.progress.ActualWidth; }
            set { this.progress.Width = value; }
        }
        public bool GainProgress
        {
            get { return this.progress.ProgressMode; }
            set { this.progress.ProgressMode = value; }
        }
        #endregion

        private int input;
        /// <summary>
        /// The bar and the text come from separate arguments: value drives the bar, while absolut
        /// is stored and printed halved, e.g. setValue(40, 150) fills the bar to 40 and shows "75".
        /// </summary>
        public void setValue(int value, int absolut)
        {
            input = absolut;
            this.progress.Value = value;
            this.value.Content = (absolut / 2).ToString();
        }
    }
}
