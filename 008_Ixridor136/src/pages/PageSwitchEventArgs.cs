/*
 * Event data carrying the user control a page switch should show.
 */
using System;
using System.Windows.Controls;

namespace Ixridor_1_3_6.pages
{
    public class PageSwitchEventArgs : EventArgs
    {
        public UserControl page;
    }
}
