/*
 * Holds the expert tuning inputs for one axis and routes each one to its own device field by
 * suffixing the axis's CommunicationName.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Ixridor_1_3_6.util;
using Ixridor_1_3_6.communication;

namespace Ixridor_1_3_6.component {
	public partial class ModeSettingsExpertAxis : UserControl {

        /// <summary>
        /// The default "def" is never pushed to the label, because OnAxisNameChanged fires only
        /// when a value is assigned.
        /// </summary>
        public static readonly DependencyProperty AxisNameProperty = DependencyProperty.RegisterAttached("AxisName", typeof(string), typeof(ModeSettingsExpertAxis), new FrameworkPropertyMetadata("def", OnAxisNameChanged ));

        private string communicationName;


        public ModeSettingsExpertAxis()
        {
			this.InitializeComponent();

			// Merges the shared dictionary only when one has been loaded, so the control still
			// builds without it.
			if (IxridorInterface.dict != null) {
				this.Resources.MergedDictionaries.Add(IxridorInterface.dict);
			}
        }

        public String AxisName {
            get { return axisName.Content.ToString(); }
            set { axisName.Content = value; }
        }


        private static void OnAxisNameChanged(DependencyObject source, DependencyPropertyChangedEventArgs e) {
            ((ModeSettingsExpertAxis)source).AxisName = (string)e.NewValue;
        }

        public string CommunicationName
        {
            get { return communicationName; }
            set { 
                 // Each of the eight children gets "name.suffix". For example, "axis" yields
                 // "axis.gain_direct" through "axis.decay_increment_delay". Only the dot is
                 // inserted between the parts, and a null value concatenates as empty.
                 communicationName = value;
                 direct.CommunicationName = value + ".gain_direct";
                 gain_p.CommunicationName = value + ".gain_p";
                 gain_i.CommunicationName = value + ".gain_i";
                 integrator_size_i.CommunicationName = value + ".max_i";
                 decay_i.CommunicationName = value + ".decay";
                 gain_d.CommunicationName = value + ".gain_d";
                 decay_increment.CommunicationName = value + ".decay_increment";
                 decay_increment_delay.CommunicationName = value + ".decay_increment_delay";
            }
        }

    }
}
