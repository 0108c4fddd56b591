/*
 * A page supplies its name and its easy view, expert view and sidebar controls.
 */
using System.Windows.Controls;

namespace CurrentSensor.pages {
  public interface PageInterface {
    string getName();
    UserControl getEasyPage();
    UserControl getExpertPage();
    UserControl getSidebar();
  }
}
