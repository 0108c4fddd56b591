/*
 * Carries the control a page switch moved to; listeners compare it by reference with themselves.
 */
using System;
using System.Windows.Controls;

namespace Ixridor_1_1_1.pages
{
    public class PageSwitchEventArgs : EventArgs
    {
        public UserControl page;
    }
}
