/*
 * Shows one error counter as a name label and a value label. The name can be set through the
 * ErrorName dependency property, whose change callback copies each new string into the label, or
 * directly through the CLR property of the same name. Value keeps the integer and writes its
 * decimal text to the value label.
 */
using System.Windows;
using System.Windows.Controls;

namespace Ixridor_1_3_6.pages.information
{
    /// <summary>
    /// Interaktionslogik für ErrorlogComponent.xaml
    /// </summary>
    public partial class ErrorlogComponent : UserControl
    {
        public ErrorlogComponent()
        {
            InitializeComponent();
        }

        #region dependency properties
        public static readonly DependencyProperty ErrorNameProperty =
            DependencyProperty.RegisterAttached("ErrorName",
                typeof(string), typeof(ErrorlogComponent),
                new FrameworkPropertyMetadata("def",
                    new PropertyChangedCallback(OnErrorNameChanged)));

        public string ErrorName
        {
            get { return this.name.Content.ToString(); }
            set { this.name.Content = value; }
        }
        private static void OnErrorNameChanged(DependencyObject source,
            DependencyPropertyChangedEventArgs e)
        {
            ErrorlogComponent c = source as ErrorlogComponent;
            c.ErrorName = (string)e.NewValue;
        }
        #endregion

        private int gain;
        public int Value
        {
            get { return gain; }
            set
            {
                gain = value;
                this.value.Content = value.ToString();
            }
        }
    }
}
