/*
 * A tool is given the launcher through registerTool and returns a result for a menu key through
 * handle.
 */
using System.Windows;
using System.Windows.Controls;

namespace Launcher.Tool
{
    public interface ToolInterface
    {
        void registerTool(LauncherToolInterface launcher);

        ToolResultInterface handle(string menukey);
    }
}
