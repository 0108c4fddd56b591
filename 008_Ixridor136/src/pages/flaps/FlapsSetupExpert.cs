/*
 * Drives the expert flaps setup page. The constructor fills the snapflap function selection with
 * four localized entries and loads values for the inputs directly in stackPanel. It then registers
 * value-change handling on three named inputs and subscribes to status data and page changes. When
 * shown, the page collapses the inner and middle rows unless the device reports those servo
 * functions as mapped. Each status message uses the sign of the processed elevator input to
 * highlight which snapflap value applies.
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
    /// Interaction logic for FlapsSetupExpert.xaml
    /// </summary>
    public partial class FlapsSetupExpert : UserControl
    {

        private PageSwitchInterface pageSwitch;
        private System.Windows.Media.Brush highlight = new SolidColorBrush(Color.FromRgb(240, 240, 240));
        private System.Windows.Media.Brush neutral = new SolidColorBrush(System.Windows.Media.Colors.Transparent);

        public FlapsSetupExpert(PageSwitchInterface pageSwitch)
        {
            this.pageSwitch = pageSwitch;
            InitializeComponent();
            Resources.MergedDictionaries.Add(IxridorInterface.dict);

            // Entries 0 to 3 take their text from keys system.rcout_snapflap_function_0 through
            // _3, so the string resources need all four keys.
            for (int i = 0; i < 4; i++)
            {
                snapflapFunction.addItem(i, StringResource.getString("system.rcout_snapflap_function_" + i));
            }
            // Called after the entries exist; the loop below refreshes it again only if it is a
            // direct child of stackPanel.
            snapflapFunction.updateValue();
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
            // Only these three inputs get an explicit registration here; the other inputs in
            // stackPanel get no such call in this constructor.
            differentiation.registerValueChange();
            snapflap.registerValueChange();
            snapflapFunction.registerValueChange();
            IxridorDevice.getInstance().StatusDataAvailable += OnStatusDataAvailable;
            pageSwitch.PageChanged += onPageChanged;
        }

        public void onPageChanged(object sender, PageSwitchEventArgs args)
        {
            // Unlike the easy page, this handler does not change the expert switch visibility.
            if (args.page == this)
            {
                bool visible = IxridorDevice.getInstance().isServoFunctionMapped(107, 108, 254);
                label_inner.Visibility = visible ? Visibility.Visible : Visibility.Collapsed;
                line_inner.Visibility = visible ? Visibility.Visible : Visibility.Collapsed;
                differentation_inner.Visibility = visible ? Visibility.Visible : Visibility.Collapsed;
                differentation_supression_inner.Visibility = visible ? Visibility.Visible : Visibility.Collapsed;
                snapflap_inner.Visibility = visible ? Visibility.Visible : Visibility.Collapsed;

                visible = IxridorDevice.getInstance().isServoFunctionMapped(110, 111, 254);
                label_middle.Visibility = visible ? Visibility.Visible : Visibility.Collapsed;
                line_middle.Visibility = visible ? Visibility.Visible : Visibility.Collapsed;
                differentation_middle.Visibility = visible ? Visibility.Visible : Visibility.Collapsed;
                differentation_supression_middle.Visibility = visible ? Visibility.Visible : Visibility.Collapsed;
                snapflap_middle.Visibility = visible ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        private void OnStatusDataAvailable(object sender, EventArgs e)
        {
            Dispatcher.BeginInvoke(new System.Action(() =>
            {
                StatusMessage statusData = IxridorDevice.getInstance().statusData;
                if (statusData != null)
                {
                    // Zero leaves both snapflap values neutral, a positive input highlights the
                    // second value and a negative one the first; for example -50 highlights Value1
                    // on all three snapflap inputs.
                    if (statusData.rcin_elevator_processed == 0)
                    {
                        snapflap.NumberBackground1 = neutral;
                        snapflap.NumberBackground2 = neutral;
                        snapflap_inner.NumberBackground1 = neutral;
                        snapflap_inner.NumberBackground2 = neutral;
                        snapflap_middle.NumberBackground1 = neutral;
                        snapflap_middle.NumberBackground2 = neutral;
                    }
                    else if (statusData.rcin_elevator_processed > 0)
                    {
                        snapflap.NumberBackground1 = neutral;
                        snapflap.NumberBackground2 = highlight;
                        snapflap_inner.NumberBackground1 = neutral;
                        snapflap_inner.NumberBackground2 = highlight;
                        snapflap_middle.NumberBackground1 = neutral;
                        snapflap_middle.NumberBackground2 = highlight;
                    }
                    else
                    {
                        snapflap.NumberBackground1 = highlight;
                        snapflap.NumberBackground2 = neutral;
                        snapflap_inner.NumberBackground1 = highlight;
                        snapflap_inner.NumberBackground2 = neutral;
                        snapflap_middle.NumberBackground1 = highlight;
                        snapflap_middle.NumberBackground2 = neutral;
                    }

                }
            }));
        }
    }
}
