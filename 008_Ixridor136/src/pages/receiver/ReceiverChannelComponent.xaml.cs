/*
 * A list row that shows a channel name and, optionally, a progress bar with a number beside it.
 * Its background comes from two flags. setColor gives selection priority: darker grey when
 * selected, lighter grey when only highlighted, otherwise transparent. It runs on every mouse
 * enter, every mouse leave and every Selected change. The highlighted field is public so a
 * container can clear it, but the background follows only on the next setColor call.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Ixridor_1_3_6.communication;
using Ixridor_1_3_6.util;

namespace Ixridor_1_3_6.pages.receiver
{
    /// <summary>
    /// Interaction logic for ReceiverChannelComponent.xaml
    /// </summary>
    public partial class ReceiverChannelComponent : UserControl
    {
        private bool selected = false;
        public bool highlighted = false;

        public ReceiverChannelComponent()
        {
            InitializeComponent();
        }

        public String ChannelName
        {
            get { return name.Content.ToString(); }
            set { name.Content = value; }
        }

        public int ChannelValue
        {
            get { return progress.Value; }
            set 
            { 
                progress.Value = value;
                // The label shows half the bar value. For example, 200 shows "100", and because
                // integer division drops the remainder, 201 also shows "100".
                this.value.Content = (value/2).ToString();
            }
        }
        
        public bool ShowRC
        {
            get { return progress.Visibility == Visibility.Visible; }
            set 
            { 
                progress.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
                this.value.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
                // With the bar and number collapsed, the name spans both grid columns and takes
                // the freed space.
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

        private void setColor()
        {
            if (selected)
            {
                this.Background = new SolidColorBrush(Color.FromRgb(210, 210, 210));
            }
            else if (highlighted)
            {
                this.Background = new SolidColorBrush(Color.FromRgb(230, 230, 230));
            }
            else
            {
                this.Background = new SolidColorBrush(Colors.Transparent);
            }
        }


        public bool Selected 
        {
            get { return selected; }
            set
            {
                this.selected = value;
                setColor();
            }
        }
    }
}
