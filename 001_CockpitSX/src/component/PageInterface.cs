/*
 * Contract for a toolbar page: a name plus an easy view, an optional expert view and a sidebar.
 */
using System.Windows;
using System.Windows.Controls;

namespace CockpitSX.component
{
    public interface PageInterface
    {
        string getName();
        UserControl getEasyPage();
        UserControl getExpertPage();
        UserControl getSidebar();
    }
}
