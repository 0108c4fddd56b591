namespace CockpitSX.pages
{

    using System;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Event arguments for page-changes.
    /// </summary>
    public class PageSwitchEventArgs : EventArgs
    {
        /// <summary>
        /// The page to switch to, set by the code that raises the event.
        /// </summary>
        public UserControl page;
    }
}
