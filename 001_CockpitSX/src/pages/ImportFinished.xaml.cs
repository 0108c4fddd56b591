/*
 * Confirmation view shown after an import; it only loads its markup and merges the shared resource
 * dictionary.
 */
using System.Windows;
using System.Windows.Controls;

namespace CockpitSX.pages
{
    /// <summary>
    /// Interaction logic for ImportFinished.xaml
    /// </summary>
    public partial class ImportFinished : System.Windows.Controls.UserControl
    {
        public ImportFinished()
        {
            this.InitializeComponent();
            this.Resources.MergedDictionaries.Add(CockpitSXInterface.dict);
        }
    }
}
