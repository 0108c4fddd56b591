/*
 * One row of the receiver channel list, made of a name label, a bar fed with the raw channel
 * value, and a text label showing half that value. The background follows two flags, selection and
 * mouse hover, and is recomputed whenever either changes; selection takes precedence. ShowRC hides
 * the bar and number and lets the name span both columns.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Ixridor_1_1_1.pages.receiver
{
    /// <summary>
    /// Interaction logic for ReceiverChannelComponent.xaml
    /// </summary>
    public partial class ReceiverChannelComponent : UserControl
    {
        public ReceiverChannelComponent()
        {
            InitializeComponent();
        }

        public string ChannelName
        {
            get
            {
                return name.Content.ToString();
            }
            set
            {
                name.Content = value;
            }
        }

        public int ChannelValue
        {
            get
            {
                return progress.Value;
            }
            set
            {
                progress.Value = value;
                // Integer division, so a value of 1000 shows "500" and so does 1001.
                this.value.Content = (value / 2).ToString();
            }
        }

        public bool ShowRC
        {
            get
            {
                return progress.Visibility == System.Windows.Visibility.Visible;
            }
            set
            {
                progress.Visibility = value ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
                this.value.Visibility = value ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
                // With the bar and number hidden, the name takes over their column as well.
                Grid.SetColumnSpan(name, value ? 1 : 2);
            }
        }

        private void OnMouseEnter(object sender, MouseEventArgs e)
        {
            highlighted = true;
            setColor();
        }

        private void OnMouseLeave(object sender, MouseEventArgs e)
        {
            highlighted = false;
            setColor();
        }

        private bool selected = false;
        /// <summary>
        /// Public so that the channel window can clear the hover flag on a row it hides. The
        /// background is not repainted until setColor next runs.
        /// </summary>
        public bool highlighted = false;
        /// <summary>
        /// Selected gives RGB 210 grey, hover without selection gives the lighter 230 grey, and
        /// otherwise the row is transparent. A new brush is created on each call.
        /// </summary>
        private void setColor()
        {
            if (selected)
            {
                Background = new SolidColorBrush(Color.FromRgb(210, 210, 210));
            }
            else if (highlighted)
            {
                Background = new SolidColorBrush(Color.FromRgb(230, 230, 230));
            }
            else
            {
                Background = new SolidColorBrush(Colors.Transparent);
            }
        }

        public bool Selected
        {
            get
            {
                return selected;
            }
            set
            {
                this.selected = value;
                setColor();
            }
        }

    }
}
