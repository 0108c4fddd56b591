/*
 * A yes/no prompt that removes itself from its parent Grid when either button is pressed. It then
 * tells the main window that the setup assistant has ended and raises Closing. Choosing No sets
 * runAssistant to true before closing, so Closing handlers can read the choice.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Ixridor_1_3_6.communication;
using Ixridor_1_3_6.communication.messages;

namespace Ixridor_1_3_6.pages.setupassistant
{
    /// <summary>
    /// Interaction logic for restoreconfiguration.xaml
    /// </summary>
    public partial class RestoreConfiguration : UserControl
    {
        public bool runAssistant = false;

        public RestoreConfiguration()
        {
            InitializeComponent();
            Resources.MergedDictionaries.Add(IxridorInterface.dict);
        }

        private void btnYes_Click(object sender, RoutedEventArgs e)
        {
            close();
        }

        private void btnNo_Click(object sender, RoutedEventArgs e)
        {
            runAssistant = true;
            close();
        }

        public void close()
        {
            if (Parent != null)
                ((Grid)Parent).Children.Remove(this);
            IxridorInterface.window.setupAssistandEnded();
            if (Closing != null)
                Closing(this, EventArgs.Empty);
        }
        
        public event EventHandler Closing;
    }
}
