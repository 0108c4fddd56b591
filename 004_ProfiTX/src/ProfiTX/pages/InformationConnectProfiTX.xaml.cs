/*
 * Shows a static information panel with the shared resource dictionary merged in.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace ProfiTX.pages
{
    public partial class InformationConnectProfiTX : UserControl
    {
        public InformationConnectProfiTX()
        {
            InitializeComponent();
            this.Resources.MergedDictionaries.Add(ProfiTXInterface.dict);
        }
    }
}
