/*
 * Page shown after a successful export; it only loads its markup and the shared resource
 * dictionary.
 */
using System.Windows;
using System.Windows.Controls;

using Microsoft.Win32;

namespace ProfiTX.pages
{
    public partial class ExportFinished : UserControl
    {
        public ExportFinished()
        {
            InitializeComponent();
            this.Resources.MergedDictionaries.Add(ProfiTXInterface.dict);
        }

    }
}
