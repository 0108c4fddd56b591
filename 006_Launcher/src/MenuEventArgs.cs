/*
 * Event data holding the key of the selected menu item; marked serializable.
 */
using System;

namespace Launcher
{
    [Serializable()]
    public class MenuEventArgs : EventArgs
    {
        public string selectedKey { get; set; }
    } 
}
