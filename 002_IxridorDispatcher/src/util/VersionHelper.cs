/*
 * Turns the fields of a bootloader version reply into display strings, file names and sizes. The
 * device byte indexes four parallel tables of nine entries. Index 0 is empty, odd indexes hold a
 * base model and the next even index holds its mlink variant, with the same base id and servo
 * count. A device byte past the end yields "" or 0. compareVersion orders dotted version strings
 * field by field.
 */
using System;
using System.IO;
using Ixridor_Dispatcher.Communication.messages;

namespace Ixridor_Dispatcher.util
{
    public class VersionHelper
    {
        static string[] deviceBaseID = { "", "ws_7", "ws_7", "ws_9", "ws_9", "ws_12", "ws_12", "ws_16", "ws_16" };
        static string[] deviceID = { "", "ws_7", "ws_7_mlink", "ws_9", "ws_9_mlink", "ws_12", "ws_12_mlink", "ws_16", "ws_16_mlink" };
        static string[] deviceNames = { "", "IXRIDOR 7", "IXRIDOR RX-7-DR", "IXRIDOR 9", "IXRIDOR RX-9-DR", "IXRIDOR 12", "IXRIDOR RX-12-DR", "IXRIDOR 16", "IXRIDOR RX-16-DR" };
        static int[] deviceServoCount = { 0, 7, 7, 9, 9, 12, 12, 16, 16 };

        public static int getDeviceServoCount(BootloaderVersionMessage version)
        {
            // The bound is taken from deviceNames, which has the same length as deviceServoCount.
            if (version.device < deviceNames.Length) return deviceServoCount[version.device];
            return 0;
        }

        public static bool isMLINK(BootloaderVersionMessage version)
        {
            // This is true for device ids 2, 4, 6 and 8, whose table ids end in _mlink.
            return getDeviceIDString(version).Contains("mlink");
        }

        public static string getDeviceSerialString(BootloaderVersionMessage version)
        {
            // The serial becomes eight uppercase hex digits with zero padding, so 0x1A2B gives
            // 00001A2B.
            return version.serialnumber.ToString("X08");
        }

        public static string getDeviceFirmwareFileString(BootloaderVersionMessage version)
        {
            string s = "firmware_" + getDeviceBaseIDString(version);
            // Hardware 1.0 adds no suffix. Device 3 on 1.0 gives firmware_ws_9.upd, and device 4
            // on 2.1 gives firmware_ws_9_2_1_mlink.upd.
            if (version.hardware_major != 1 || version.hardware_minor != 0)
            {
                s += "_" + version.hardware_major + "_" + version.hardware_minor;
            }
            if (isMLINK(version))
            {
                s += "_mlink";
            }
            s += ".upd";
            return s;
        }

        public static int getDeviceFirmwarePageSize(BootloaderVersionMessage version)
        {
            if (version.hardware_major <= 1) return 256;
            return 1024;
        }

        public static string getDeviceBaseIDString(BootloaderVersionMessage version)
        {
            if (version.device < deviceBaseID.Length) return deviceBaseID[version.device];
            return "";
        }

        public static string getDeviceIDString(BootloaderVersionMessage version)
        {
            if (version.device < deviceID.Length) return deviceID[version.device];
            return "";
        }

        public static string getDeviceNameString(BootloaderVersionMessage version)
        {
            if (version.device < deviceNames.Length) return deviceNames[version.device];
            return "";
        }

        public static string getHardwareVersionString(BootloaderVersionMessage version)
        {
            return version.hardware_major + "." + version.hardware_minor;
        }

        public static string getBootloaderVersionString(BootloaderVersionMessage version)
        {
            return version.bootloader_major + "." + version.bootloader_minor;
        }

        public static string getSoftwareVersionString(BootloaderVersionMessage version)
        {
            string version_str = "";
            // If all three fields are 0xFFFF the result is "empty". If only patch is 0xFFFF the
            // result is, for example, "Testing 1.2", and otherwise "1.2.3".
            if (version.major == 0xFFFF && version.minor == 0xFFFF && version.patch == 0xFFFF)
            {
                version_str = "empty";
            }
            else if (version.patch == 0xFFFF)
            {
                version_str = "Testing " + version.major + "." + version.minor;
            }
            else
            {
                version_str = version.major + "." + version.minor + "." + version.patch;
            }
            return version_str;
        }

        public static string getSoftwareDateString(BootloaderVersionMessage version)
        {
            // If every timestamp field holds this all-ones value the result is "-". Otherwise it
            // is zero-padded as dd.MM.yyyy, HH:mm.
            if (version.timestamp_year == 0xFFFF && version.timestamp_month == 0xFF && version.timestamp_minute == 0xFF && version.timestamp_hour == 0xFF && version.timestamp_day == 0xFF)
            {
                return "-";
            }
            return version.timestamp_day.ToString("D2") + "." + version.timestamp_month.ToString("D2") + "." + version.timestamp_year.ToString("D4") + ", " + version.timestamp_hour.ToString("D2") + ":" + version.timestamp_minute.ToString("D2");
        }

        public static string getSoftwareTimestampString(BootloaderVersionMessage version)
        {
            // The result is fixed-width yyyyMMddHHmm digits, so comparing two results as strings
            // orders them the same way as comparing them numerically.
            return version.timestamp_year.ToString("D4") + version.timestamp_month.ToString("D2") + version.timestamp_day.ToString("D2") + version.timestamp_hour.ToString("D2") + version.timestamp_minute.ToString("D2");
        }

        /// <summary>
        /// Fields are compared as integers from left to right and the result is 1, -1 or 0, so
        /// "1.10" ranks above "1.9". Only as many fields as v1 has are compared, so "1.2" against
        /// "1.2.5" gives 0.
        /// </summary>
        public static int compareVersion(string v1, string v2)
        {
            if (v1 == v2) return 0;
            string[] e1 = v1.Split('.');
            string[] e2 = v2.Split('.');
            for (int i = 0; i < e1.Length; ++i)
            {
                int ev1 = System.Convert.ToInt32(e1[i]);
                int ev2 = System.Convert.ToInt32(e2[i]);
                if (ev1 > ev2) return 1;
                if (ev1 < ev2) return -1;
            }
            return 0;
        }

        /// <summary>
        /// The plug-in for the version reply: app_dir/type/major.minor.patch/type.dll.
        /// </summary>
        internal static String getAssemblyFile(String appDir, BootloaderVersionMessage versionMessage, out String versionName)
        {
            String firmwareType = "ixridor";

            // Option byte 7 selects the firmware type directory. An unknown id
            // falls back to "ixridor".
            foreach (IxridorFirmwareTypes.Item item in IxridorFirmwareTypes.getList())
            {
                // The first matching id wins, so for a duplicate id the earlier list entry is
                // used, with the built-in entry 0 ahead of file entries.
                if (versionMessage.options[7] == item.id)
                {
                    firmwareType = item.path;
                    break;
                }
            }

            // The handler assembly is looked up at
            // app_dir/type/major.minor.patch/type.dll, for example
            // app_dir/ixridor/1.2.0/ixridor.dll.
            versionName = versionMessage.major + "." + versionMessage.minor + "." + versionMessage.patch;

            String assemblyFile = Path.Combine(Path.Combine(Path.Combine(appDir, firmwareType), versionName), firmwareType + ".dll");
            return assemblyFile;
        }
    }
}
