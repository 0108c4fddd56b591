/*
 * Empty placeholder control that a tool hands to the host as its window; Close takes it off its
 * parent Grid when the tool's external program ends.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Launcher.Tool;

namespace Legacy
{
    /// <summary>
    /// Interaction logic for DummyFrame.xaml
    /// </summary>
    public partial class DummyFrame : UserControl
    {
        public DummyFrame()
        {
            InitializeComponent();
        }

        public void Close()
        {
            // Removal is queued on the control's dispatcher because Close is reached from the
            // background thread that waits for the external program.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (this.Parent is Grid)
                {
                    (this.Parent as Grid).Children.Remove(this);
                }
            }), null);
        }
    }
}
