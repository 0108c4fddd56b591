/*
 * Lets the user pick the model's wing type, delta (type 1 or 2), classic (3) or V-tail (4), and
 * shows only the spoiler and flaps settings that fit it. selectType drives everything: it stores
 * the type in selected, highlights the matching grid, shows or hides field groups and images,
 * reapplies the spoiler and flaps rules and writes the type to the device's system.wingtype value.
 * A change on either function selector reruns that selector's rule, and new configuration from the
 * device reselects the type it reports. The hover handlers compare each grid's Tag with selected
 * to decide whether to keep the highlight.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Ixridor_1_1_1.communication;
using Ixridor_1_1_1.component;
using Ixridor_1_1_1.util;

namespace Ixridor_1_1_1.pages.modelsetup
{
    /// <summary>
    /// Page to initialy configure the type of model.
    /// </summary>
    public partial class ModelSetupEasy
    {
        private PageSwitchInterface pageSwitch;
        /// <summary>
        /// Current wing type code as handled by selectType; it is compared with the grid Tags and
        /// checked by onFlapsChange.
        /// </summary>
        private int selected;
        /// <summary>
        /// Alpha 0, so unselected grids are fully transparent; highlighted is fully opaque and
        /// marks the selected or hovered grid.
        /// </summary>
        private SolidColorBrush opaque = new SolidColorBrush(Color.FromArgb(0, 0, 0, 0));
        private SolidColorBrush highlighted = new SolidColorBrush(Color.FromArgb(255, 0xFF, 0xB4, 0x23));

        public ModelSetupEasy(PageSwitchInterface pageSwitch)
        {
            this.pageSwitch = pageSwitch;

            InitializeComponent();
            Resources.MergedDictionaries.Add(IxridorInterface.dict);

            // Each Tag holds its grid's type code so OnImageMouseLeave can tell the selected grid
            // from the others; the Tags must stay ints for its unboxing cast.
            gridDeltaType.Tag = 2;
            gridClassicType.Tag = 3;
            gridVTailType.Tag = 4;

            // Alle Elemente zu Spoiler/Flaps (rcout_aileron_flaps_mode) hinzufügen
            for (int i = 0; i < 4; i++)
            {
                // Item keys 0 to 3 are the mode values the visibility rules test; each label comes
                // from a string resource indexed by the same number.
                spoilerFunction.addItem(i, StringResource.getString("system.rcout_aileron_flaps_mode_"+i));
            }
            for (int i=0; i<4; i++)
            {
                flapsFunction.addItem(i, StringResource.getString("system.rcout_dflaps_mode_"+i));
            }

            // Starts on delta; as selectType always does, this also writes wingtype 2 to the
            // device configuration while the page is being built.
            selectType(2);

            // The handlers are attached after the initial selectType, which has already applied
            // both visibility rules itself.
            spoilerFunction.ValueChange += onSpoilerChange;
            flapsFunction.ValueChange += onFlapsChange;
            IxridorDevice.getInstance().SystemConfigAvailable += onSystemConfigAvailable;
        }

        public void onSystemConfigAvailable(object sender, EventArgs args)
        {
            // BeginInvoke queues the update on the page's dispatcher thread, the thread that may
            // change these controls, and returns without waiting.
            Dispatcher.BeginInvoke((Action)(()=>{
                long? wingType = IxridorDevice.getInstance().getConfigValue("system.wingtype");
                // A null value means no wing type is known, so the current selection stays;
                // otherwise the long is narrowed to int and selected, which also writes it back
                // through setConfigValue.
                if (wingType != null)
                {
                    selectType((int)(long)wingType);
                    onSpoilerChange(null, null);
                    onFlapsChange(null, null);
                }
            }));
        }

        public void onSpoilerChange(object sender, EventArgs args)
        {
            // Mode 2 alone shows the travel field; any nonzero mode shows speed and elevator mix,
            // and mode 0 hides all three.
            spoilerTravel.Visibility = spoilerFunction.getValue() == 2? Visibility.Visible : Visibility.Collapsed;
            spoilerSpeed.Visibility = spoilerFunction.getValue() != 0? Visibility.Visible : Visibility.Collapsed;
            spoilerElevatorMix.Visibility = spoilerFunction.getValue() != 0? Visibility.Visible : Visibility.Collapsed;
        }

        public void onFlapsChange(object sender, EventArgs args)
        {
            // Delta has no flaps fields; selectType has collapsed them, whatever the flaps mode.
            if (selected == 1 || selected == 2)
            {
                return;
            }
            // Same rule as for the spoiler: mode 2 adds travel, and any nonzero mode shows speed
            // and both dedicated spoiler mixes.
            flapsTravel.Visibility = flapsFunction.getValue() == 2? Visibility.Visible : Visibility.Collapsed;
            flapsSpeed.Visibility = flapsFunction.getValue() != 0? Visibility.Visible : Visibility.Collapsed;
            dedicatedSpoilerAileronMix.Visibility = flapsFunction.getValue() != 0? Visibility.Visible : Visibility.Collapsed;
            dedicatedSpoilerElevatorMix.Visibility = flapsFunction.getValue() != 0? Visibility.Visible : Visibility.Collapsed;
            // For classic and V-tail, the picture also switches to its flaps variant while a flaps
            // mode is active.
            if (selected == 3)
            {
                imageClassicType.Source = ResourceManager.getImageResource(flapsFunction.getValue() != 0 ? "res/modeltype/classic_flaps.png" : "res/modeltype/classic.png");
            }
            if (selected == 4)
            {
                imageVTailType.Source = ResourceManager.getImageResource(flapsFunction.getValue() != 0 ? "res/modeltype/vtail_flaps.png" : "res/modeltype/vtail.png");
            }
        }

        private void selectType(int type)
        {
            selected = type;
            switch (type)
            {
                // Types 1 and 2 both lay out the delta page, which hides every spoiler and flaps
                // field.
                case 1:
                case 2:
                    // Set background color of the case
                    gridDeltaType.Background = highlighted;
                    gridClassicType.Background = opaque;
                    gridVTailType.Background = opaque;
                    spoilerSettingsLine.Visibility = Visibility.Collapsed;
                    spoilerSettings.Visibility = Visibility.Collapsed;
                    spoilerFunction.Visibility = Visibility.Collapsed;
                    spoilerElevatorMix.Visibility = Visibility.Collapsed;
                    flapsFunction.Visibility = Visibility.Collapsed;
                    flapsSpeed.Visibility = Visibility.Collapsed;
                    flapsTravel.Visibility = Visibility.Collapsed;
                    dedicatedSpoiler.Visibility = Visibility.Collapsed;
                    dedicatedSpoilerLine.Visibility = Visibility.Collapsed;
                    dedicatedSpoilerAileronMix.Visibility = Visibility.Collapsed;
                    dedicatedSpoilerElevatorMix.Visibility = Visibility.Collapsed;
                    modelTypeString.Content = (string)FindResource("MODELSETUP_TYPE_DELTA");
                    // Resetting the spoiler mode to 0 makes the onSpoilerChange call below hide
                    // the spoiler travel and speed fields, which this case does not set.
                    spoilerFunction.setValue(0);
                    imageClassicType.Source = ResourceManager.getImageResource("res/modeltype/classic.png");
                    imageVTailType.Source = ResourceManager.getImageResource("res/modeltype/vtail.png");
                break;
                case 3:
                    // Set background color of the case
                    gridDeltaType.Background = opaque;
                    gridClassicType.Background = highlighted;
                    gridVTailType.Background = opaque;
                    spoilerSettingsLine.Visibility = Visibility.Visible;
                    spoilerSettings.Visibility = Visibility.Visible;
                    spoilerFunction.Visibility = Visibility.Visible;
                    flapsFunction.Visibility = Visibility.Visible;
                    // The flaps fields are shown wholesale here; onFlapsChange below then hides
                    // those the current flaps mode does not use.
                    flapsSpeed.Visibility = Visibility.Visible;
                    flapsTravel.Visibility = Visibility.Visible;
                    dedicatedSpoiler.Visibility = Visibility.Visible;
                    dedicatedSpoilerLine.Visibility = Visibility.Visible;
                    dedicatedSpoilerAileronMix.Visibility = Visibility.Visible;
                    dedicatedSpoilerElevatorMix.Visibility = Visibility.Visible;
                    modelTypeString.Content = (string)FindResource("MODELSETUP_TYPE_CLASSIC");
                    imageClassicType.Source = ResourceManager.getImageResource(flapsFunction.getValue() != 0 ? "res/modeltype/classic_flaps.png" : "res/modeltype/classic.png");
                    imageVTailType.Source = ResourceManager.getImageResource("res/modeltype/vtail.png");
                break;
                case 4:
                    gridDeltaType.Background = opaque;
                    gridClassicType.Background = opaque;
                    gridVTailType.Background = highlighted;
                    spoilerSettingsLine.Visibility = Visibility.Visible;
                    spoilerSettings.Visibility = Visibility.Visible;
                    spoilerFunction.Visibility = Visibility.Visible;
                    flapsFunction.Visibility = Visibility.Visible;
                    flapsSpeed.Visibility = Visibility.Visible;
                    flapsTravel.Visibility = Visibility.Visible;
                    dedicatedSpoiler.Visibility = Visibility.Visible;
                    dedicatedSpoilerLine.Visibility = Visibility.Visible;
                    dedicatedSpoilerAileronMix.Visibility = Visibility.Visible;
                    dedicatedSpoilerElevatorMix.Visibility = Visibility.Visible;
                    modelTypeString.Content = (string)FindResource("MODELSETUP_TYPE_VTAIL");
                    imageClassicType.Source = ResourceManager.getImageResource("res/modeltype/classic.png");
                    imageVTailType.Source = ResourceManager.getImageResource(flapsFunction.getValue() != 0? "res/modeltype/vtail_flaps.png" : "res/modeltype/vtail.png");
                break;
            }
            // The mode rules run after the switch so they override its blanket settings, and only
            // then is the type written to the device; a type outside 1 to 4 skips the switch but
            // is still stored and written.
            onSpoilerChange(null, null);
            onFlapsChange(null, null);
            IxridorDevice.getInstance().setConfigValue("system.wingtype", selected);
        }

        // highlighted the image
        private void OnImageMouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            ((Grid)sender).Background = highlighted;
        }

        // reset highlighting
        private void OnImageMouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // The selected grid keeps its highlight when the pointer leaves; the other grids
            // return to transparent.
            if ((int)((Grid)sender).Tag != selected) ((Grid)sender).Background = opaque;
        }

        private void OnDeltaSelected(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Clicking delta always selects type 2, never 1.
            selectType(2);
        }

        private void OnClassicSelected(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            selectType(3);
        }

        private void OnVTailSelected(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            selectType(4);
        }
    }
}
