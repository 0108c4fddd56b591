/*
 * Main window variant that hosts the shared content control, initialised with this window and
 * true, and fills the screen maximized without a border.
 */
using System.Windows;
using Microsoft.Win32;

namespace WelsaRio
{
    /// <summary>
    /// Interaction logic FullscreenWindow
    /// </summary>
    public partial class FullscreenWindow : Window
    {
        private RegistryKey regkey = Registry.CurrentUser.CreateSubKey(@"SOFTWARE\Pribevo\Launcher");

        public FullscreenWindow()
        {
            InitializeComponent();
            content.init(this, true);

            WindowState = WindowState.Maximized;
            WindowStyle = WindowStyle.None;
        }
    }
}
