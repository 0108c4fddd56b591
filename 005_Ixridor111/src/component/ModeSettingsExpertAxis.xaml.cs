using System;
using System.Windows;
using System.Windows.Controls;
using Ixridor_1_1_1.util;

namespace Ixridor_1_1_1.component
{
    /// <summary>
    /// Interaktionslogik für ModeSettingsExpertAxis.xaml
    /// </summary>
    public partial class ModeSettingsExpertAxis : UserControl
    {
        public static readonly DependencyProperty AxisNameProperty =
            DependencyProperty.RegisterAttached("AxisName", typeof(String), typeof(ModeSettingsExpertAxis), new FrameworkPropertyMetadata("def", OnAxisNameChanged));

        public ModeSettingsExpertAxis()
        {
            InitializeComponent();

            if (IxridorInterface.dict != null)
            {
                Resources.MergedDictionaries.Add(IxridorInterface.dict);
            }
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
            ((ModeSettingsExpertAxis)source).AxisName = (string)e.NewValue;
        }

        private string communicationName;
        public string CommunicationName
        {
            set
            {
                communicationName = value;
                // With a base name "x", the names run from "x.gain_direct" to "x.gain_d", and the
                // children are bound in the order shown.
                direct.CommunicationName = value + ".gain_direct";
                gain_p.CommunicationName = value + ".gain_p";
                gain_i.CommunicationName = value + ".gain_i";
                integrator_size_i.CommunicationName = value + ".max_i";
                decay_i.CommunicationName = value + ".decay";
                gain_d.CommunicationName = value + ".gain_d";
            }
            get
            {
                return communicationName;
            }
        }
    }
}
