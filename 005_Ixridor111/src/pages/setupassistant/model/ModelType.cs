/*
 * Setup assistant page where the user picks one of three wing layouts, delta, classic or V-tail,
 * by clicking its image tile. Every selection goes through selectType, which repaints the tiles
 * and updates the label. It also writes system.wingtype and an output function and frequency
 * mapping into the device configuration straight away. The page starts on type 3, re-reads the
 * stored wing type when activated and re-applies the current choice when left. On leaving, the
 * mapping is therefore written again with whatever digital-servo setting is checked at that
 * moment.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System;

using Ixridor_1_1_1.communication;
using Ixridor_1_1_1.communication.messages;
using Ixridor_1_1_1.util;


namespace Ixridor_1_1_1.pages.setupassistant.model
{
    /// <summary>
    /// Interaction logic for ModelType.xaml
    /// </summary>
    public partial class ModelType : UserControl, SetupAssistantPageInterface
    {
        private SetupAssistantFrame parentFrame;
        /// <summary>
        /// Alpha is 0, so a tile painted with this brush shows no background; it is used for tiles
        /// that are neither selected nor hovered.
        /// </summary>
        private SolidColorBrush opaque = new SolidColorBrush(Color.FromArgb(0, 0, 0, 0));
        /// <summary>
        /// Lighter, semi-transparent brush the selected tile falls back to while the pointer is
        /// over another tile.
        /// </summary>
        private SolidColorBrush selected = new SolidColorBrush(Color.FromArgb(100, 255, 180, 35));
        private SolidColorBrush highlighted = new SolidColorBrush(Colors.Orange);

        /// <summary>
        /// Wing type code last passed to selectType: 2 delta, 3 classic, 4 V-tail, or whatever
        /// value activated read from the device.
        /// </summary>
        private int selectedType;

        public ModelType(SetupAssistantFrame parentFrame)
        {
            this.parentFrame = parentFrame;
            InitializeComponent();
            // Added before selectType runs, so its FindResource lookups can see this dictionary.
            Resources.MergedDictionaries.Add(IxridorInterface.dict);

            // The Tags hold the same codes selectType uses; OnImageMouseLeave casts Tag to int, so
            // every tile wired to it needs one of these boxed ints.
            this.gridDeltaType.Tag = 2;
            this.gridClassicType.Tag = 3;
            this.gridVTailType.Tag = 4;
            // Constructing the page already writes wing type 3 and the classic output mapping to
            // the device configuration.
            selectType(3);
        }

        public string getName()
        {
            return (string)this.FindResource("SETUP_PAGE_MODELTYPE");
        }

        public bool canEnter()
        {
            return true;
        }

        public void activated()
        {
            Configuration conf = IxridorDevice.getInstance().systemConfig;
            if(conf != null)
            {
                // Re-selecting the stored type rewrites the output mapping from the device's wing
                // type; with no configuration loaded, the previous selection stays.
                selectType(conf.system.wingtype);
            }
        }

        public void deactivated()
        {
            // Runs selectType again so the frequencies are written with the current state of
            // btnDigitalServosNo, which can change after the last tile click.
            selectType(this.selectedType);
        }

        private void OnDeltaSelected(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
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

        private void OnImageMouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Puts the selected tile back to the lighter brush before the hovered tile turns
            // orange; if the hovered tile is the selected one, it ends orange.
            if (this.selectedType == 2) this.gridDeltaType.Background = this.selected;
            if (this.selectedType == 3) this.gridClassicType.Background = this.selected;
            if (this.selectedType == 4) this.gridVTailType.Background = this.selected;
            ((Grid)sender).Background = this.highlighted;
        }

        private void OnImageMouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Leaving another tile clears that tile and restores orange on the selected one;
            // leaving the selected tile keeps it orange.
            if((int)((Grid)sender).Tag != this.selectedType)
            {
                if (this.selectedType == 2) this.gridDeltaType.Background = this.highlighted;
                if (this.selectedType == 3) this.gridClassicType.Background = this.highlighted;
                if (this.selectedType == 4) this.gridVTailType.Background = this.highlighted;
                ((Grid)sender).Background = this.opaque;
            }
            else
            {
                ((Grid)sender).Background = this.highlighted;
            }
        }

        private void selectType(int type)
        {
            selectedType = type;

            // Values outside 1 to 4 match no case, so tile colors and label stay unchanged, yet
            // the value is still stored and written below and the else branch applies. Example: 5
            // gives wingtype 5 with functions 101, 103, 104, 105, 102.
            switch (type)
            {
                // Type 1 is shown as delta and gets the delta output mapping below, like type 2.
                case 1:
                case 2:
                    this.gridDeltaType.Background = this.highlighted;
                    this.gridClassicType.Background = this.opaque;
                    this.gridVTailType.Background = this.opaque;
                    this.imageClassicType.Source = ResourceManager.getImageResource("res/modeltype/classic.png");
                    this.imageVTailType.Source = ResourceManager.getImageResource("res/modeltype/vtail.png");
                    this.modelType.Content = (string)this.FindResource("SETUP_MODELTYPE_DELTA");
                    break;
                case 3:
                    this.gridDeltaType.Background = this.opaque;
                    this.gridClassicType.Background = this.highlighted;
                    this.gridVTailType.Background = this.opaque;
                    this.imageClassicType.Source = ResourceManager.getImageResource("res/modeltype/classic.png");
                    this.imageVTailType.Source = ResourceManager.getImageResource("res/modeltype/vtail.png");
                    this.modelType.Content = (string)this.FindResource("SETUP_MODELTYPE_CLASSIC");
                    break;
                case 4:
                    this.gridDeltaType.Background = this.opaque;
                    this.gridClassicType.Background = this.opaque;
                    this.gridVTailType.Background = this.highlighted;
                    this.imageClassicType.Source = ResourceManager.getImageResource("res/modeltype/classic.png");
                    this.imageVTailType.Source = ResourceManager.getImageResource("res/modeltype/vtail.png");
                    this.modelType.Content = (string)this.FindResource("SETUP_MODELTYPE_VTAIL");
                    break;
            }

            Ixridor_1_1_1.communication.IxridorDevice.getInstance().setConfigValue("system.wingtype", this.selectedType);

            // Example: with btnDigitalServosNo checked, outputs 0 to 2 get 42000; otherwise they
            // get 10000.
            int frequency = this.btnDigitalServosNo.IsChecked ? 42000 : 10000;

            // Types 1 and 2 share one mapping; here output 4 gets 42000 regardless of the servo
            // setting, while the other branch gives it the same frequency as outputs 0 to 2.
            if (selectedType == 1 || selectedType == 2)
            {
                Ixridor_1_1_1.communication.IxridorDevice.getInstance().setConfigValue("system.rcout.0.function", 101);
                Ixridor_1_1_1.communication.IxridorDevice.getInstance().setConfigValue("system.rcout.1.function", 102);
                Ixridor_1_1_1.communication.IxridorDevice.getInstance().setConfigValue("system.rcout.2.function", 104);
                Ixridor_1_1_1.communication.IxridorDevice.getInstance().setConfigValue("system.rcout.3.function", 105);
                Ixridor_1_1_1.communication.IxridorDevice.getInstance().setConfigValue("system.rcout.4.function", 255);

                Ixridor_1_1_1.communication.IxridorDevice.getInstance().setConfigValue("system.rcout.0.frequency", frequency);
                Ixridor_1_1_1.communication.IxridorDevice.getInstance().setConfigValue("system.rcout.1.frequency", frequency);
                Ixridor_1_1_1.communication.IxridorDevice.getInstance().setConfigValue("system.rcout.2.frequency", frequency);
                Ixridor_1_1_1.communication.IxridorDevice.getInstance().setConfigValue("system.rcout.4.frequency", 42000);
            }
            else
            {
                Ixridor_1_1_1.communication.IxridorDevice.getInstance().setConfigValue("system.rcout.0.function", 101);
                Ixridor_1_1_1.communication.IxridorDevice.getInstance().setConfigValue("system.rcout.1.function", 103);
                Ixridor_1_1_1.communication.IxridorDevice.getInstance().setConfigValue("system.rcout.2.function", 104);
                Ixridor_1_1_1.communication.IxridorDevice.getInstance().setConfigValue("system.rcout.3.function", 105);
                Ixridor_1_1_1.communication.IxridorDevice.getInstance().setConfigValue("system.rcout.4.function", 102);

                Ixridor_1_1_1.communication.IxridorDevice.getInstance().setConfigValue("system.rcout.0.frequency", frequency);
                Ixridor_1_1_1.communication.IxridorDevice.getInstance().setConfigValue("system.rcout.1.frequency", frequency);
                Ixridor_1_1_1.communication.IxridorDevice.getInstance().setConfigValue("system.rcout.2.frequency", frequency);
                Ixridor_1_1_1.communication.IxridorDevice.getInstance().setConfigValue("system.rcout.4.frequency", frequency);
            }
        }
    }
}
