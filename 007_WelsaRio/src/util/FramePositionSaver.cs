using Microsoft.Win32;
using System;
using System.Linq;
using System.Windows;

namespace WelsaRio.util
{
    /// <summary>
    /// Storing and retrieving the window position
    /// </summary>
    class FramePositionSaver
    {
        /// <summary>
        /// The key is created in the constructor and stays open for the lifetime of this object.
        /// </summary>
        private RegistryKey newKey;
        private Window positionWindow;
        private string name;
        private bool storeSize;

        /**
         * Constructor
         * 
         * The constructor will analyze the corresponding window and store/retrieve
         * the window position from the registry
         * 
         * positionWindow: corresponding window
         * regpath: registry path to store the position
         * storeSize: flag if the size of the window should be stored
         * name: if more than one window is stored in the registry, the different windows can be identified
         *       by name
         */
        public FramePositionSaver(Window positionWindow, string regpath, bool storeSize, string name)
        {
            this.positionWindow = positionWindow;
            this.storeSize = storeSize;
            this.name = name;

            //create registry entry
            newKey = Registry.CurrentUser.CreateSubKey(regpath);

            //register for close event

            positionWindow.Closed += new EventHandler(onClosed);

            //position the parent window
            setFramePosition();
        }

        public RegistryKey getRegistry()
        {
            return newKey;
        }

        /**
         * Store the position of the corresponding window to the registry
         * 
         * If the current window state is minimized, no position is stored
         */
        public void storeFramePosition()
        {
            if (positionWindow.WindowState != WindowState.Minimized)
            {
                // Values are saved as whole numbers; fractions of WPF units are dropped.
                newKey.SetValue(getRegistryKeyName("X"), (int)positionWindow.Left);
                newKey.SetValue(getRegistryKeyName("Y"), (int)positionWindow.Top);

                if (storeSize)
                {
                    newKey.SetValue(getRegistryKeyName("W"), (int)positionWindow.Width);
                    newKey.SetValue(getRegistryKeyName("H"), (int)positionWindow.Height);
                }
            }
        }

        /**
         * Set position of the corresponding window, based on the registry values
         * 
         * If not supported values are detected in the registry or the registry is empty,
         * default values are used
         */
        private void setFramePosition()
        {
            //override SystemParameters if registry contains other values
            int x = Convert.ToInt32(newKey.GetValue(getRegistryKeyName("X"), "100").ToString());
            // Missing values default to 100; a value that is not a number makes Convert throw.
            int y = Convert.ToInt32(newKey.GetValue(getRegistryKeyName("Y"), "100").ToString());

            // Positions off the primary screen fall back to 100 so the window cannot come up out
            // of view; other monitors are not taken into account.
            if (x < 0 || x > (SystemParameters.PrimaryScreenWidth - 10))
            {
                x = 100;
            }
            if (y < 0 || y > (SystemParameters.PrimaryScreenHeight - 30))
            {
                y = 100;
            }
            positionWindow.Left = x;
            positionWindow.Top = y;

            //if it should also store the size of the window, get the size values
            if (storeSize)
            {
                int w = Convert.ToInt32(newKey.GetValue(getRegistryKeyName("W"), "1000").ToString());
                int h = Convert.ToInt32(newKey.GetValue(getRegistryKeyName("H"), "820").ToString());

                // An oversized saved size falls back to 400x300, not to the 1000x820 default used
                // when nothing is saved.
                if (w < 0 || w > SystemParameters.PrimaryScreenWidth)
                {
                    w = 400;
                }
                if (h < 0 || h > SystemParameters.PrimaryScreenHeight)
                {
                    h = 300;
                }

                positionWindow.Width = w;
                positionWindow.Height = h;
            }
        }
        /*receive window closed event*/
        private void onClosed(object sender, EventArgs e)
        {
            storeFramePosition();
        }

        /// <summary>
        /// With a name, keys get a prefix, e.g. name "dlg" gives "dlg_X"; an empty name uses the
        /// bare key.
        /// </summary>
        private string getRegistryKeyName(string name)
        {
            string key = name;
            if (this.name.Length > 0)
            {
                key = this.name + "_"+ name;
            }
            return key;
        }
    }
}
