/*
 * Result of a tool: the control to display, a name, and a Finished event.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Launcher.Tool
{
    public interface ToolResultInterface
    {
        UserControl getWindow();

        string getName();

        event System.EventHandler Finished;
    }
}
