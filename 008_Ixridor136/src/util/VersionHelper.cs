/*
 * Turns the fields of a device VersionMessage into display strings, firmware file names and device
 * properties. Four parallel tables indexed by the device code give the base id, the full id, the
 * display name and the servo count. Index 0 is a blank entry, and codes past the end of the tables
 * fall back to "" or 0. The class also compares dotted version strings and sorts directory paths
 * in descending order of their dotted file names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ixridor_1_3_6.communication.messages;

namespace Ixridor_1_3_6.util
{
    public class VersionHelper
    {
        /// <summary>
        /// All four tables must keep the same length and order, because one device code indexes
        /// each of them. Odd codes are plain variants, and each following even code is the mlink
        /// variant of the same base.
        /// </summary>
        private static string[] deviceBaseID = { "", "ws_7", "ws_7", "ws_9", "ws_9", "ws_12", "ws_12", "ws_16", "ws_16" };
        private static string[] deviceID = { "", "ws_7", "ws_7_mlink", "ws_9", "ws_9_mlink", "ws_12", "ws_12_mlink", "ws_16", "ws_16_mlink" };
        private static string[] deviceNames = { "", "IXRIDOR 7", "IXRIDOR RX-7-DR", "IXRIDOR 9", "IXRIDOR RX-9-DR", "IXRIDOR 12", "IXRIDOR RX-12-DR", "IXRIDOR 16", "IXRIDOR RX-16-DR" };
        private static int[] deviceServoCount = { 0, 7, 7, 9, 9, 12, 12, 16, 16 };

        public static int getDeviceServoCount(VersionMessage version)
        {
            // The bounds check uses deviceNames, so it relies on deviceServoCount having the same
            // length.
            if (version.device < deviceNames.Length)
            {
                return deviceServoCount[version.device];
            }
            return 0;
        }

        public static bool isMLINK(VersionMessage version)
        {
            // Derived from the full id string, so an unknown device code (which gives "") never
            // counts as MLINK.
            return getDeviceIDString(version).Contains("mlink");
        }

        public static string getDeviceSerialString(VersionMessage version)
        {
            // Formats the serial number as eight uppercase hex digits with leading zeros; for
            // example, 0x1A2B becomes "00001A2B".
            return version.serialnumber.ToString("X08");
        }

        public static string getDeviceFirmwareFileString(VersionMessage version)
        {
            // For example, device 4 (ws_9 with mlink) on hardware 2.1 gives
            // "firmware_ws_9_2_1_mlink.upd". On hardware 1.0 the version part is left out, which
            // gives "firmware_ws_9_mlink.upd".
            string result = "firmware_" + getDeviceBaseIDString(version);
            if (version.hardware_major != 1 || version.hardware_minor != 0)
            {
                result += "_" + version.hardware_major + "_" + version.hardware_minor;
            }
            if (isMLINK(version))
            {
                result += "_mlink";
            }
            result += ".upd";
            return result;
        }

        public static int getDeviceFirmwarePageSize(VersionMessage version)
        {
            // Hardware major 0 or 1 gets a page size of 256, and any higher major gets 1024.
            if (version.hardware_major <= 1)
            {
                return 256;
            }
            else
            {
                return 1024;
            }
        }

        public static String getDeviceBaseIDString(VersionMessage version)
        {
            if (version.device < deviceBaseID.Length)
            {
                return deviceBaseID[version.device];
            }
            return "";
        }

        public static String getDeviceIDString(VersionMessage version)
        {
            if (version.device < deviceID.Length)
            {
                return deviceID[version.device];
            }
            return "";
        }

        public static String getDeviceNameString(VersionMessage version)
        {
            if (version.device < deviceNames.Length)
            {
                return deviceNames[version.device];
            }
            return "";
        }

        public static String getHardwareVersionString(VersionMessage version)
        {
            return version.hardware_major + "." + version.hardware_minor;
        }

        public static string getBootloaderVersionString(VersionMessage version)
        {
            return version.bootloader_major + "." + version.bootloader_minor;
        }

        public static String getSoftwareVersionString(VersionMessage version)
        {
            String result = "";
            // 0xFFFF in all three parts gives "empty". 0xFFFF in patch alone marks a testing
            // build; for example, 1.3 with patch 0xFFFF gives "Testing 1.3".
            if ((version.major == 0xFFFF) && (version.minor == 0xFFFF) && (version.patch == 0xFFFF))
            {
                result = "empty";
            }
            else if (version.patch == 0xFFFF)
            {
                result = "Testing " + version.major + "." + version.minor;
            }
            else
            {
                result = version.major + "." + version.minor + "." + version.patch;
            }
            return result;
        }

        public static String getSoftwareDateString(VersionMessage version)
        {
            // If year, month, minute, hour and day all hold their all-ones values, the result is
            // "-". Otherwise the result is day.month.year, hour:minute with zero-padded parts.
            if ((version.timestamp_year == 0xFFFF) && (version.timestamp_month == 0xFF) && (version.timestamp_minute == 0xFF) && (version.timestamp_hour == 0xFF) && (version.timestamp_day == 0xFF))
            {
                return "-";
            }
            else
            {
                return version.timestamp_day.ToString("D2") + "." + version.timestamp_month.ToString("D2") + "." + version.timestamp_year.ToString("D4") + ", " + version.timestamp_hour.ToString("D2") + ":" + version.timestamp_minute.ToString("D2");
            }
        }

        public static string getSoftwareTimestampString(VersionMessage version)
        {
            // Joins zero-padded year, month, day, hour and minute with no separators, so for
            // four-digit years the text order matches the time order.
            return version.timestamp_year.ToString("D4") + version.timestamp_month.ToString("D2") + version.timestamp_day.ToString("D2") + version.timestamp_hour.ToString("D2") + version.timestamp_minute.ToString("D2");
        }

        /// <summary>
        /// Compares the strings part by part as integers and returns 1, -1 or 0; for example,
        /// "1.10" against "1.9" gives 1 because 10 &gt; 9. The loop follows v1's part count, so v2
        /// needs at least as many parts, and any extra parts in v2 are not compared.
        /// </summary>
        public static int compareVersion(String v1, String v2)
        {
            if (v1 == v2)
            {
                return 0;
            }
            String[] vers1 = v1.Split('.');
            String[] vers2 = v2.Split('.');
            for (int i=0;i<vers1.Length;i++)
            {
                int vers1Int = Convert.ToInt32(vers1[i]);
                int vers2Int = Convert.ToInt32(vers2[i]);
                if (vers1Int > vers2Int)
                {
                    return 1;
                }
                else if (vers1Int < vers2Int)
                {
                    return -1;
                }
            }
            return 0;
        }

        /// <summary>
        /// Sorts full paths in descending order by the name after the last backslash. Names with
        /// more dot-separated parts come first, and then the parts are compared one by one.
        /// </summary>
        public class DirectorySort : IComparer<string>
        {
            public int Compare(string x, string y)
            {
                x = x.Substring(x.LastIndexOf("\\") + 1);
                y = y.Substring(y.LastIndexOf("\\") + 1);
                string[] partsX = x.Split('.');
                string[] partsY = y.Split('.');
                if (partsX.Count() != partsY.Count())
                {
                    return (partsY.Count()).CompareTo(partsX.Count());
                }
                if (partsX.Count() == 0)
                {
                    return (y.CompareTo(x));
                }
                for (int i = 0; i < partsX.Count(); i++)
                {
                    // Numeric parts compare as numbers and rank before non-numeric parts, which
                    // compare as ordinal text.
                    int xn, yn;
                    bool xNum = int.TryParse(partsX[i], out xn);
                    bool yNum = int.TryParse(partsY[i], out yn);
                    int intResult;
                    // For example, "1.10" and "1.9" tie on 1, and then 10 against 9 puts "1.10"
                    // first.
                    if (xNum && yNum) intResult = yn.CompareTo(xn);
                    else if (xNum != yNum) intResult = xNum ? -1 : 1;
                    else intResult = string.CompareOrdinal(partsY[i], partsX[i]);
                    if (intResult != 0)
                    {
                        return intResult;
                    }
                }
                return 0;
            }
        }
    }
}
