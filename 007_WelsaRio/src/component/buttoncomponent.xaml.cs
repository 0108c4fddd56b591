/*
 * Draws a clickable label whose colours follow the mouse and raises a bubbling Click routed event
 * when a press is released over it. Mouse down paints the pressed brushes, captures the mouse and
 * sets the pressed flag. Mouse up hit-tests the release point and either fires Click or restores
 * the normal colours. Most colour setters only store a brush for the handlers to use later.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using WelsaRio.util;

namespace WelsaRio.component
{
    /// <summary>
    /// Interaction logic for buttoncomponent.xaml
    /// </summary>
    public partial class ButtonComponent : UserControl
    {
        /// <summary>
        /// Registered under the name Content with default "def"; each change is forwarded by
        /// OnContentChanged into the label.
        /// </summary>
        public static readonly DependencyProperty InputNameProperty = DependencyProperty.RegisterAttached("Content", typeof(string), typeof(ButtonComponent), new FrameworkPropertyMetadata("def", new PropertyChangedCallback(OnContentChanged)));
        public static RoutedEvent ClickEvent = EventManager.RegisterRoutedEvent("Click", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ButtonComponent));

        /// <summary>
        /// True from mouse down to mouse up, so leaving the control mid-press keeps the pressed
        /// colours.
        /// </summary>
        private bool pushed = false;
        Brush CustomBackground = new SolidColorBrush(Color.FromRgb(200, 200, 200));
        Brush CustomBackgroundHighlighted = new SolidColorBrush(Color.FromRgb(255, 190, 80));
        Brush CustomBackgroundPressed = new SolidColorBrush(Color.FromRgb(255, 210, 120));
        Brush CustomForeground = new SolidColorBrush(Color.FromRgb(0, 0, 0));
        Brush CustomForegroundPressed = new SolidColorBrush(Color.FromRgb(0, 0, 0));
        Brush CustomForegroundHighlighted = new SolidColorBrush(Color.FromRgb(0, 0, 0));

        public ButtonComponent()
        {
            InitializeComponent();
        }

        private void OnMouseEnter(object sender, MouseEventArgs e)
        {
            // This applies even during a press, so re-entering after leaving swaps the pressed
            // look for the highlighted one.
            label.Background = ButtonBackgroundHighlighted;
            label.Foreground = ButtonForegroundHighlighted;
        }

        private void OnMouseLeave(object sender, MouseEventArgs e)
        {
            if (!pushed)
            {
                label.Background = ButtonBackground;
                label.Foreground = ButtonForeground;
            }
        }

        private void OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            label.Background = CustomBackgroundPressed;
            label.Foreground = ButtonForegroundPressed;
            // Capture routes the later mouse up here even when it is released outside the label,
            // which the hit test below depends on.
            Mouse.Capture((Label)sender);
            pushed = true;
        }

        private void OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            Mouse.Capture(null);
            Point p = e.GetPosition(label);
            // Bounds are strict: on a 100 by 30 label a release at (50, 10) clicks, while (120,
            // 10) or an edge point such as (0, 10) counts as outside and only restores the normal
            // colours.
            if (p.X > 0 && p.Y > 0 && p.X < label.ActualWidth && p.Y < label.ActualHeight)
            {
                // was within button.
                label.Background = ButtonBackgroundHighlighted;
                label.Foreground = ButtonForegroundHighlighted;
                fireClick();
            }
            else
            {
                label.Background = ButtonBackground;
                label.Foreground = ButtonForeground;
            }
            // Cleared in both branches so the next mouse leave restores normal colours.
            pushed = false;
        }

        protected virtual void fireClick()
        {
            // The control itself is the source, and the event bubbles to handlers added through
            // Click.
            RoutedEventArgs newEventArgs = new RoutedEventArgs(ButtonComponent.ClickEvent, this);
            RaiseEvent(newEventArgs);
        }

        public Brush ButtonBackgroundHighlighted
        {
            get { return CustomBackgroundHighlighted; }
            set
            {
                CustomBackgroundHighlighted = value;
            }
        }

        public Brush ButtonBackgroundPressed
        {
            get { return CustomBackgroundPressed; }
            set
            {
                CustomBackgroundPressed = value;
            }
        }

        public Brush ButtonBackground
        {
            get { return CustomBackground; }
            set
            {
                CustomBackground = value;
                // Repaints at once, as ButtonForeground does, so the resting colour shows without
                // waiting for a mouse event.
                label.Background = value;
            }
        }
        /// <summary>
        /// Hides the inherited Background from the designer; a value set here is only stored and
        /// never reaches the label, so ButtonBackground colours it instead.
        /// </summary>
        [Browsable(false)]
        public Brush Background { get; set; }

        public Brush ButtonBorderBrush
        {
            // No backing field; reads and writes go straight to the label's border.
            get { return label.BorderBrush; }
            set
            {
                label.BorderBrush = value;
            }
        }
        [Browsable(false)]
        public Brush BorderBrush { get; set; }

        public Brush ButtonForegroundHighlighted
        {
            get { return CustomForegroundHighlighted; }
            set
            {
                CustomForegroundHighlighted = value;
            }
        }

        public Brush ButtonForegroundPressed
        {
            get { return CustomForegroundPressed; }
            set
            {
                CustomForegroundPressed = value;
            }
        }

        public Brush ButtonForeground
        {
            get { return CustomForeground; }
            set
            {
                CustomForeground = value;
                label.Foreground = value;
            }
        }
        [Browsable(false)]
        public Brush Foreground { get; set; }

        private static void OnContentChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            ((ButtonComponent)source).Content = (String)e.NewValue;
        }

        /// <summary>
        /// Setting this directly updates the label only, not the registered dependency property
        /// value.
        /// </summary>
        public new string Content
        {
            get { return label.Content.ToString(); }
            set
            {
                label.Content = value;
            }
        }

        public event RoutedEventHandler Click
        {
            add { this.AddHandler(ButtonComponent.ClickEvent, value); }
            remove { this.RemoveHandler(ButtonComponent.ClickEvent, value); }
        }
    }
}
