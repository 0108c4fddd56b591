/*
 * A start screen with two buttons. Searching for updates raises Clicked and installing manually
 * raises ClickedManual. Both are plain delegate fields, called only if a handler has been
 * assigned.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace OnlineUpdater
{
    public partial class WelcomeDialog : UserControl
    {
        public EventHandler Clicked;
        public EventHandler ClickedManual;

        public WelcomeDialog()
        {
            this.InitializeComponent();
        }

        private void SearchUpdate_Click(object sender, RoutedEventArgs e)
        {
            if (Clicked != null) Clicked(sender, e);
        }

        private void InstallManual_Click(object sender, RoutedEventArgs e)
        {
            if(ClickedManual != null) ClickedManual(sender, e);
        }
    }
}
