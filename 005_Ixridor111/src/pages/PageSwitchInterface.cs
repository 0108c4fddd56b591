/*
 * Contract for the navigation host. It switches to a control or a page, returns the current
 * content, shows a sidebar and the expert switch, adds elements to its root grid, and raises
 * PageChanged.
 */
using System;
using System.Windows.Controls;

namespace Ixridor_1_1_1.pages
{
    public interface PageSwitchInterface
    {
        void switchTo(UserControl page);
        void switchTo(PageInterface page);
        UserControl getContent();
        void showSidebar(UserControl sidebar);
        void showExpertSwitch(bool? state);
        event EventHandler<PageSwitchEventArgs> PageChanged;
        void addToRootGrid(System.Windows.UIElement element);
    }
}
