/*
 * Switches the shown page or control, shows a sidebar, sets the expert switch state and announces
 * page changes through PageChanged.
 */
using System;
using System.Windows.Controls;

namespace CurrentSensor.pages {
  public interface PageSwitchInterface {
    void switchTo(UserControl page);

    void switchTo(PageInterface page);

    void showSidebar(UserControl sidebar);

    void showExpertSwitch(bool? state);

    event EventHandler<PageSwitchEventArgs> PageChanged;
  }
}
