/*
 * Groups a gain-channel selector and two number inputs for one axis, and derives their device
 * field names from the axis's CommunicationName.
 */
using System;

using System.Windows;
using System.Windows.Controls;
using Ixridor_1_3_6.util;
using Ixridor_1_3_6.communication;

namespace Ixridor_1_3_6.component {
	public partial class ModeSettingsEasyAxis : UserControl {

        public static readonly DependencyProperty AxisNameProperty = DependencyProperty.RegisterAttached("AxisName", typeof(string), typeof(ModeSettingsEasyAxis), new FrameworkPropertyMetadata("def", OnAxisNameChanged ));

        private string communicationName;


        public ModeSettingsEasyAxis()
        {
			this.InitializeComponent();

			if (IxridorInterface.dict != null) {
				this.Resources.MergedDictionaries.Add(IxridorInterface.dict);
			}
            // Offers channels 0 through 10, eleven entries in all, each labelled from
            // "mode.gain_channel_N", with 0 selected at first.
            for( int i = 0; i < 11; i++)
                gainFromRC.addItem(i, StringResource.getString("mode.gain_channel_" + i));
            gainFromRC.setValue(0);
        }

        public String AxisName {
            get { return axisName.Content.ToString(); }
            set { axisName.Content = value; }
        }


        private static void OnAxisNameChanged(DependencyObject source, DependencyPropertyChangedEventArgs e) {
            ((ModeSettingsEasyAxis)source).AxisName = (string)e.NewValue;
        }

        public string CommunicationName
        {
            get { return communicationName; }
            set { 
                 communicationName = value;
                 // Child names are suffixes of this one: "axis" gives "axis.gain_channel",
                 // "axis.gain" and "axis.rc_dual_rate". A null value yields just the suffixes,
                 // since string concatenation treats null as empty.
                 gainFromRC.CommunicationName = value + ".gain_channel";
                 gain.CommunicationName = value + ".gain";
                 agility.CommunicationName = value + ".rc_dual_rate";
            }
        }

    }
}
