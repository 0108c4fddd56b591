/*
 * Page that only loads its markup and merges the shared resource dictionary, with no behavior of
 * its own.
 */
using System.Windows;
using System.Windows.Controls;

using Microsoft.Win32;

namespace ProfiTX.pages
{
    public partial class ImportFinished : UserControl
    {
        public ImportFinished()
        {
            InitializeComponent();
            this.Resources.MergedDictionaries.Add(ProfiTXInterface.dict);
        }

    }
}
