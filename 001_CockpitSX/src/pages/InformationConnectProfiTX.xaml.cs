/*
 * Connection information control whose only code loads its XAML and merges the shared resource
 * dictionary set up by registerTool.
 */
namespace CockpitSX.pages
{
    using System.Windows;
    using System.Windows.Controls;
    using CockpitSX.component;
    using Launcher;

    public partial class InformationConnectProfiTX : UserControl
    {
        public InformationConnectProfiTX() {
            this.InitializeComponent();
            this.Resources.MergedDictionaries.Add(CockpitSXInterface.dict);
        }
    }
}
