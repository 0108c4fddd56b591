/*
 * Drives the easy flaps setup page. The constructor loads current values into the selection and
 * number inputs that sit directly in stackPanel. It then subscribes to device status, device
 * configuration changes and the two elevator-mix inputs. Each time this page is shown, it shows or
 * collapses the inner, middle and airbrake rows according to the device's servo-function mapping.
 * Edits and configuration changes redraw the flaps and spoiler elevator-mix diagrams. Each status
 * message highlights which value of each two-value input is active and moves the current-position
 * marker on both diagrams, with every UI change queued on the dispatcher.
 */
using System;
using System.Windows.Media.Converters;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using Ixridor_1_3_6.communication;
using Ixridor_1_3_6.communication.messages;
using Ixridor_1_3_6.component;

using System.IO.Ports;
using Ixridor_1_3_6.util;
using Ixridor_1_3_6.component;

namespace Ixridor_1_3_6.pages.flaps
{
    /// <summary>
    /// Interaction logic for FlapsSetupEasy.xaml
    /// </summary>
    public partial class FlapsSetupEasy : UserControl
    {

        /// <summary>
        /// Used by onPageChanged to hide the expert switch; the constructor also subscribes
        /// onPageChanged to this object's PageChanged event.
        /// </summary>
        private PageSwitchInterface pageSwitch;

        /// <summary>
        /// highlight marks the value of a two-value input that currently applies; neutral is
        /// transparent and marks the other one.
        /// </summary>
        private System.Windows.Media.Brush highlight = new SolidColorBrush(Color.FromRgb(240, 240, 240));
        private System.Windows.Media.Brush neutral = new SolidColorBrush(System.Windows.Media.Colors.Transparent);

        public FlapsSetupEasy(PageSwitchInterface pageSwitch)
        {
            this.pageSwitch = pageSwitch;
            InitializeComponent();
            // Merging the shared dictionary lets FindResource below resolve keys such as
            // FLAPS_ERROR_SPOILER_ELEVATORMIX_SIGNS.
            Resources.MergedDictionaries.Add(IxridorInterface.dict);

            // Only direct children of stackPanel are refreshed; an input nested inside another
            // panel is not reached by this loop.
            for (int i = 0; i < stackPanel.Children.Count; i++)
            {
                if (stackPanel.Children[i] is InputSelectionComponent)
                {
                    ((InputSelectionComponent)stackPanel.Children[i]).updateValue();
                }
                if (stackPanel.Children[i] is InputNumberComponent)
                {
                    ((InputNumberComponent)stackPanel.Children[i]).updateValue();
                }
            }
            IxridorDevice.getInstance().StatusDataAvailable += OnStatusDataAvailable;
            // Both diagram handlers also run on SystemConfigChanged, so values read from the
            // device redraw the diagrams, not only local edits.
            IxridorDevice.getInstance().SystemConfigChanged += OnElevatormixFlapsChange;
            IxridorDevice.getInstance().SystemConfigChanged += OnElevatormixSpoilerChange;
            elevatormix_flaps.ValueChange += OnElevatormixFlapsChange;
            elevatormix_spoiler.ValueChange += OnElevatormixSpoilerChange;
            pageSwitch.PageChanged += onPageChanged;
        }

        public void onPageChanged(object sender, PageSwitchEventArgs args)
        {
            // PageChanged is raised for every page switch, so work is done only when this page is
            // the target; visibility is recomputed on each visit so the rows follow the mapping at
            // that moment.
            if (args.page == this)
            {
                bool visible = IxridorDevice.getInstance().isServoFunctionMapped(107, 108, 254);
                offset_inner.Visibility = visible ? Visibility.Visible : Visibility.Collapsed;
                aileron_inner.Visibility = visible ? Visibility.Visible : Visibility.Collapsed;
                proportional_flap_inner.Visibility = visible ? Visibility.Visible : Visibility.Collapsed;
                proportional_spoiler_inner.Visibility = visible ? Visibility.Visible : Visibility.Collapsed;
                label_inner.Visibility = visible ? Visibility.Visible : Visibility.Collapsed;
                line_inner.Visibility = visible ? Visibility.Visible : Visibility.Collapsed;

                visible = IxridorDevice.getInstance().isServoFunctionMapped(110, 111, 254);
                offset_middle.Visibility = visible ? Visibility.Visible : Visibility.Collapsed;
                aileron_middle.Visibility = visible ? Visibility.Visible : Visibility.Collapsed;
                proportional_flap_middle.Visibility = visible ? Visibility.Visible : Visibility.Collapsed;
                proportional_spoiler_middle.Visibility = visible ? Visibility.Visible : Visibility.Collapsed;
                label_middle.Visibility = visible ? Visibility.Visible : Visibility.Collapsed;
                line_middle.Visibility = visible ? Visibility.Visible : Visibility.Collapsed;

                visible = IxridorDevice.getInstance().isServoFunctionMapped(112, 254, 254);
                airbrake_label.Visibility = visible ? Visibility.Visible : Visibility.Collapsed;
                airbrake_speed.Visibility = visible ? Visibility.Visible : Visibility.Collapsed;
                airbrake_elevatormix.Visibility = visible ? Visibility.Visible : Visibility.Collapsed;
                // The handler ignores its arguments, so null is passed to recheck the spoiler sign
                // rule and redraw that diagram whenever the page is entered.
                OnElevatormixSpoilerChange(null, null);
                pageSwitch.showExpertSwitch(false);
            }
        }

        private void OnElevatormixFlapsChange(object sender, EventArgs e)
        {
            // BeginInvoke queues the update asynchronously on this control's dispatcher, so the
            // handler can be called from the device event or the input event alike.
            Dispatcher.BeginInvoke(new System.Action(() =>
            {
                // The order is crossed: Value2 feeds Point0 and Value1 feeds Point2.
                flapsElevatorDiagram.Point0 = elevatormix_flaps.getValue2();
                flapsElevatorDiagram.Point2 = elevatormix_flaps.getValue1();
            }));
        }
        private void OnElevatormixSpoilerChange(object sender, EventArgs e)
        {
            Dispatcher.BeginInvoke(new System.Action(() =>
            {
                // The two spoiler mix values must not have opposite signs, while a zero on either
                // side passes; for example 10 and -5 shows the error and flattens the diagram, but
                // 10 and 0 does not.
                if ((elevatormix_spoiler.getValue1() > 0 && elevatormix_spoiler.getValue2() < 0) || (elevatormix_spoiler.getValue1() < 0 && elevatormix_spoiler.getValue2() > 0))
                {
                    elevatormix_spoiler.ErrorIconVisible = Visibility.Visible;
                    elevatormix_spoiler.setErrorIconTooltip(UITool.createTooltip(FindResource("FLAPS_ERROR_SPOILER_ELEVATORMIX_SIGNS").ToString(), "", ""));
                    spoilerElevatorDiagram.Point1 = 0;
                    spoilerElevatorDiagram.Point2 = 0;
                }
                else
                {
                    elevatormix_spoiler.ErrorIconVisible = Visibility.Hidden;
                    elevatormix_spoiler.setErrorIconTooltip(null);
                    // With matching signs only the magnitudes are plotted, crossed again; for
                    // example Value1 -20 and Value2 -10 give Point1 10 and Point2 20.
                    spoilerElevatorDiagram.Point1 =Math.Abs(elevatormix_spoiler.getValue2());
                    spoilerElevatorDiagram.Point2 = Math.Abs(elevatormix_spoiler.getValue1());
                }
            }));
        }

        private void OnStatusDataAvailable(object sender, EventArgs e)
        {
            Dispatcher.BeginInvoke(new System.Action(() =>
            {
                StatusMessage statusData = IxridorDevice.getInstance().statusData;
                // If the device holds no status data, nothing on the page is changed.
                if (statusData != null)
                {
                    // An input above 3000 highlights the second value of every proportional flap
                    // input. At 3000 or below the first value is highlighted, so exactly 3000
                    // counts as the first.
                    if (statusData.rcin_flaps_proportional_flaps > 3000)
                    {
                        elevatormix_flaps.NumberBackground1 = neutral;
                        elevatormix_flaps.NumberBackground2 = highlight;
                        proportional_flap_outer.NumberBackground1 = neutral;
                        proportional_flap_outer.NumberBackground2 = highlight;
                        proportional_flap_middle.NumberBackground1 = neutral;
                        proportional_flap_middle.NumberBackground2 = highlight;
                        proportional_flap_inner.NumberBackground1 = neutral;
                        proportional_flap_inner.NumberBackground2 = highlight;
                    }
                    else
                    {
                        elevatormix_flaps.NumberBackground1 = highlight;
                        elevatormix_flaps.NumberBackground2 = neutral;
                        proportional_flap_outer.NumberBackground1 = highlight;
                        proportional_flap_outer.NumberBackground2 = neutral;
                        proportional_flap_middle.NumberBackground1 = highlight;
                        proportional_flap_middle.NumberBackground2 = neutral;
                        proportional_flap_inner.NumberBackground1 = highlight;
                        proportional_flap_inner.NumberBackground2 = neutral;
                    }

                    if (statusData.rcin_flaps_proportional_spoiler > 3000)
                    {
                        elevatormix_spoiler.NumberBackground1 = neutral;
                        elevatormix_spoiler.NumberBackground2 = highlight;
                    }
                    else
                    {
                        elevatormix_spoiler.NumberBackground1 = highlight;
                        elevatormix_spoiler.NumberBackground2 = neutral;
                    }
                    spoilerElevatorDiagram.ShowCurrent = true;
                    // Maps the spoiler input onto the diagram scale; for example 2000 gives 0 and
                    // 3000 gives 500.
                    spoilerElevatorDiagram.Current = (statusData.rcin_flaps_proportional_spoiler - 2000) / 2;
                    flapsElevatorDiagram.ShowCurrent = true;
                    // Centres the flaps input on 3000; for example 3000 gives 500, 4000 gives 1000
                    // and 2000 gives 0.
                    flapsElevatorDiagram.Current = 500 + (statusData.rcin_flaps_proportional_flaps - 3000) / 2;
                }
            }));
        }
    }
}
