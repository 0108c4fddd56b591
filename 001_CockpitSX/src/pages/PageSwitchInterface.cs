/*
 * Lets pages navigate: switch the main page by index, control or PageInterface, show a sidebar or
 * expert toggle, and observe page changes.
 */
using CockpitSX.component;
using System;
using System.Windows.Controls;

namespace CockpitSX.pages
{
    public interface PageSwitchInterface
    {
        void switchTo(int page);
        void switchTo(UserControl page);
        void switchTo(PageInterface page);
        void showSidebar(UserControl sidebar);
        void showExpertSwitch(bool? state);
        event EventHandler<PageSwitchEventArgs> PageChanged;
    }
}
