/*
 * Services a launcher offers tools: the same main menu, page, data store, close control, main
 * window and menu selection members as the device launcher contract, plus tool menu entries added
 * and removed by key. It does not inherit from the device launcher contract, so a class serving
 * both must implement each one.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Launcher.Tool
{
    public interface LauncherToolInterface
    {
        void addToolMenuItem(string key, string text);
        
        void removeToolMenuItem(string key);

        void addMainMenuItem(string key, string text);

        void removeMainMenuItem(string key);

        void showPage(UserControl page, string title = "");

        Dictionary<string, string> getData();

        void setData(string key, string value);

        void preventClose(string hint);

        void queryClose(string question);

        void allowClose();

        Window getMainWindow();

        event System.EventHandler<MenuEventArgs> MainMenuSelection;
    }
}
