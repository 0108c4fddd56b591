/*
 * Lets the user pick a wing type by clicking one of three image grids, and writes the choice to
 * the device configuration under system.wingtype. selectType is the single path that updates the
 * stored choice, the type label, the grid backgrounds and the flaps controls. The click handlers,
 * the constructor and the configuration event all call it. The mouse enter and leave handlers swap
 * grid backgrounds between the three brushes while keeping the selected grid marked. A change of
 * the flaps selection hides or shows a toolbar tab and moves the save button.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Ixridor_1_3_6.communication;
using Ixridor_1_3_6.util;

namespace Ixridor_1_3_6.pages.modelsetup
{
    /// <summary>
    /// Interaction logic for ModelSetupEasy.xaml
    /// </summary>
    public partial class ModelSetupEasy : UserControl
    {
        /// <summary>
        /// Alpha 0 makes this brush draw nothing, so an unselected grid shows no background.
        /// </summary>
        SolidColorBrush opaque = new SolidColorBrush(Color.FromArgb(0, 0, 0, 0));
        /// <summary>
        /// Same color as highlighted but with alpha 100; it keeps the current choice visible while
        /// another grid is hovered.
        /// </summary>
        SolidColorBrush selected = new SolidColorBrush(Color.FromArgb(100, 255, 180, 35));
        SolidColorBrush highlighted = new SolidColorBrush(Color.FromArgb(255, 255, 180, 35));

        private PageSwitchInterface pageSwitch;

        /// <summary>
        /// Holds the last value passed to selectType; the hover handlers compare it with the grid
        /// tags 2, 3 and 4.
        /// </summary>
        private int selectedType = 0;

        public ModelSetupEasy(PageSwitchInterface pageSwitch)
        {
            this.pageSwitch = pageSwitch;
            InitializeComponent();
            Resources.MergedDictionaries.Add(IxridorInterface.dict);

            // Tags match the type numbers used by selectType, and OnImageMouseLeave unboxes them
            // as int, so they must stay int values.
            this.gridDeltaType.Tag = 2;
            this.gridClassicType.Tag = 3;
            this.gridVTailType.Tag = 4;

            // Besides setting the initial display, this writes wing type 2 to the device
            // configuration before any configuration has been received.
            selectType(2);

            for (int i = 0; i < 4; i++)
            {
                flapsSetup.addItem(i, StringResource.getString("system.flaps_phase_switch_" + i));
            }

            flapsSetup.ValueChange += OnFlapsChanged;
            this.differentiation.registerValueChange();
            this.flapsSetup.registerValueChange();

            // Only SystemConfigAvailable is handled here, not SystemConfigChanged.
            IxridorDevice.getInstance().SystemConfigAvailable += onSystemConfigAvailable;
        }

        public void onSystemConfigAvailable(Object sender, EventArgs args)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                long? value = IxridorDevice.getInstance().getConfigValue("system.wingtype");
                if (value.HasValue)
                {
                    // selectType writes the received value straight back through setConfigValue.
                    selectType((int)value.Value);
                }
            }));
        }

        private void selectType(int type)
        {
            this.selectedType = type; 
            // Types 1 and 2 both show the delta layout; any value outside 1 to 4 leaves the
            // display unchanged but is still stored and written to the device.
            switch (type)
            {
                case 1:
                case 2:
                    {
                        modelTypeString.Content = (String)FindResource("MODELSETUP_TYPE_DELTA");
                        gridDeltaType.Background = highlighted;
                        gridClassicType.Background = opaque;
                        gridVTailType.Background = opaque;
                        // Delta hides the flaps controls; classic and V-tail show them.
                        flapsSetup.Visibility = Visibility.Collapsed;
                        flapsLine.Visibility = Visibility.Collapsed;
                        flapsLabel.Visibility = Visibility.Collapsed;
                        imageClassicType.Source = ResourceManager.getImageResource("res/modeltype/classic.png");
                        imageVTailType.Source = ResourceManager.getImageResource("res/modeltype/vtail.png");
                        break;
                    }
                case 3:
                    {
                        modelTypeString.Content = (String)FindResource("MODELSETUP_TYPE_CLASSIC");
                        gridDeltaType.Background = opaque;
                        gridClassicType.Background = highlighted;
                        gridVTailType.Background = opaque;
                        flapsSetup.Visibility = Visibility.Visible;
                        flapsLine.Visibility = Visibility.Visible;
                        flapsLabel.Visibility = Visibility.Visible;
                        imageClassicType.Source = ResourceManager.getImageResource("res/modeltype/classic.png");
                        imageVTailType.Source = ResourceManager.getImageResource("res/modeltype/vtail.png");
                        break;
                    }
                case 4:
                    {
                        modelTypeString.Content = (String)FindResource("MODELSETUP_TYPE_VTAIL");
                        gridDeltaType.Background = opaque;
                        gridClassicType.Background = opaque;
                        gridVTailType.Background = highlighted;
                        flapsSetup.Visibility = Visibility.Visible;
                        flapsLine.Visibility = Visibility.Visible;
                        flapsLabel.Visibility = Visibility.Visible;
                        imageClassicType.Source = ResourceManager.getImageResource("res/modeltype/classic.png");
                        imageVTailType.Source = ResourceManager.getImageResource("res/modeltype/vtail.png");
                        break;
                    }
            }

            IxridorDevice.getInstance().setConfigValue("system.wingtype", type);
        }

        private void OnImageMouseEnter(object sender, MouseEventArgs e)
        {
            // While a grid is hovered, the selected grid is dimmed to the translucent brush and
            // the hovered grid gets full highlight; if the hovered grid is the selected one, the
            // later assignment overrides the first.
            if (selectedType == 2)
            {
                gridDeltaType.Background = selected;
            }
            if (selectedType == 3)
            {
                gridClassicType.Background = selected;
            }
            if (selectedType == 4)
            {
                gridVTailType.Background = selected;
            }

            (sender as Grid).Background = highlighted;
        }

        private void OnImageMouseLeave(object sender, MouseEventArgs e)
        {
            // Leaving an unselected grid restores full highlight on the selected one and clears
            // the grid that was left; leaving the selected grid keeps it highlighted.
            if (((int)(sender as Grid).Tag) != this.selectedType)
            {
                if (selectedType == 2)
                {
                    gridDeltaType.Background = highlighted;
                }
                if (selectedType == 3)
                {
                    gridClassicType.Background = highlighted;
                }
                if (selectedType == 4)
                {
                    gridVTailType.Background = highlighted;
                }

                (sender as Grid).Background = opaque;
            }
            else
            {
                (sender as Grid).Background = highlighted;
            }
        }

        private void OnDeltaSelected(object sender, MouseButtonEventArgs e)
        {
            selectType(2);
        }

        private void OnClassicSelected(object sender, MouseButtonEventArgs e)
        {
            selectType(3);
        }

        private void OnVTailSelected(object sender, MouseButtonEventArgs e)
        {
            selectType(4);
        }

        private void OnFlapsChanged(object sender, EventArgs e)
        {
            // Flaps setting 0 hides toolbar tab 3 and sets the save button's left margin to 30;
            // any other setting shows the tab and uses 70, keeping the other three margins.
            IxridorInterface.window.toolbar.hideTab(3, flapsSetup.getValue() == 0);
            IxridorInterface.window.save.Margin = new Thickness(flapsSetup.getValue() == 0 ? 30 : 70, IxridorInterface.window.save.Margin.Top, IxridorInterface.window.save.Margin.Right, IxridorInterface.window.save.Margin.Bottom);
        }
    }
}
