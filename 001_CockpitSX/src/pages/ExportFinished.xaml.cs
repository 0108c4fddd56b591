/*
 * Confirmation view shown after an export; it only loads its markup and merges the shared resource
 * dictionary.
 */
using System.Windows;
using System.Windows.Controls;

namespace CockpitSX.pages
{
    /// <summary>
    /// Interaction logic for ExportFinished.xaml
    /// </summary>
    public partial class ExportFinished : System.Windows.Controls.UserControl
    {
        public ExportFinished()
        {
            this.InitializeComponent();
            this.Resources.MergedDictionaries.Add(CockpitSXInterface.dict);
        }
    }
}
