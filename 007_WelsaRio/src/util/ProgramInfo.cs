/*
 * Holds one external program's path, the device ID prefixes it serves and its per-locale window
 * title and device titles.
 */
using System;
using System.Collections.Generic;

namespace WelsaRio.util
{
    public class ProgramInfo
    {
        public string programPath;

        public List<string> deviceIDList = new List<string>();

        public Dictionary<string, Locale> localeList = new Dictionary<string, Locale>();

        public class Locale
        { 
            public string name;
            public string windowName;

            public Dictionary<string, string> titleList = new Dictionary<string, string>();
        }

        public string getTitleForDevice(string locale, string device)
        {
            string title = "";

            // Throws KeyNotFoundException for an unknown locale; otherwise returns the value of
            // the first title whose key is a prefix of device, or an empty string.
            foreach (KeyValuePair<string, string> entry in this.localeList[locale].titleList)
            {
                if (device.StartsWith(entry.Key))
                {
                    title = entry.Value;
                    break;
                }
            }

            return title;
        }
    }
}
