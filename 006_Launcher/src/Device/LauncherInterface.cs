/*
 * Services a launcher offers device handlers: main menu entries added and removed by string key,
 * showing a page with an optional title, a string key/value data store, access to the main window,
 * control over closing, and an event raised when a main menu item is selected.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Launcher;

namespace Launcher.Device
{
    public interface LauncherInterface
    {
        void addMainMenuItem(string key, string text);

        void removeMainMenuItem(string key);

        void showPage(UserControl page, string title = "");

        
        Dictionary<string, string> getData();

        void setData(string key, string value);

        Window getMainWindow();

        void preventClose(string hint);

        void queryClose(string question);

        void allowClose();
        event System.EventHandler<MenuEventArgs> MainMenuSelection;
    }
}
