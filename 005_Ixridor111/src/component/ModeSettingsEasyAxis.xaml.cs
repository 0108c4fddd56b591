/*
 * Groups the easy-mode settings for one axis under a caption. Assigning CommunicationName gives
 * each child control its own configuration name, made by adding a fixed suffix, so each child
 * binds to the device itself. The gain-source selector is filled with eleven entries, keys 0 to
 * 10, and starts with key 0 selected.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Ixridor_1_1_1.util;

namespace Ixridor_1_1_1.component
{
    /// <summary>
    /// Interaktionslogik für ModeSettingsEasyAxis.xaml
    /// </summary>
    public partial class ModeSettingsEasyAxis : UserControl
    {
        public static readonly DependencyProperty AxisNameProperty =
            DependencyProperty.RegisterAttached("AxisName", typeof(String), typeof(ModeSettingsEasyAxis), new FrameworkPropertyMetadata("def", OnAxisNameChanged));

        public ModeSettingsEasyAxis()
        {
            InitializeComponent();

            if (IxridorInterface.dict != null)
            {
                // The shared resource dictionary is merged only when it has been loaded.
                Resources.MergedDictionaries.Add(IxridorInterface.dict);
            }

            for (int i = 0; i < 11; i++)
            {
                // The labels come from the string resources "mode.gain_channel_0" to
                // "mode.gain_channel_10".
                gainFromRC.addItem(i, StringResource.getString("mode.gain_channel_" + i));
            }
            gainFromRC.setValue(0);
        }

        public string AxisName
        {
            set
            {
                axisName.Content = value;
            }
            get
            {
                return axisName.Content.ToString();
            }
        }

        static void OnAxisNameChanged(System.Windows.DependencyObject source, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            ((ModeSettingsEasyAxis)source).AxisName = (string)e.NewValue;
        }

        private string communicationName;
        public string CommunicationName
        {
            set
            {
                communicationName = value;
                // For example, a base name "x" binds the three children to "x.gain_channel",
                // "x.gain" and "x.rc_dual_rate".
                gainFromRC.CommunicationName = value + ".gain_channel";
                gain.CommunicationName = value + ".gain";
                agility.CommunicationName = value + ".rc_dual_rate";
            }
            get
            {
                return communicationName;
            }
        }
    }
}
