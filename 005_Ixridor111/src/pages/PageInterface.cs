/*
 * Contract for a navigable page: its display name and the controls for its easy view, expert view
 * and sidebar.
 */
using System.Windows;
using System.Windows.Controls;

namespace Ixridor_1_1_1.pages
{
    public interface PageInterface
    {
        string getName();
        UserControl getEasyPage();
        UserControl getExpertPage();
        UserControl getSidebar();
    }
}
