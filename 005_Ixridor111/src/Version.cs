using System;

namespace Ixridor_1_1_1
{
    /// <summary>
    /// Must equal the firmware version reported by the device, or handleDevice turns the device
    /// down.
    /// </summary>
    public class Version
    {
        public Version() { }

        public static String CHANGELOG_DEUTSCH = "Systemstart beschleunigt";
        public static String CHANGELOG_ENGLISH = "System startup acceleration";
        public static String CHANGELOG_FRENCH = "System startup acceleration";
        /// <summary>
        /// Also used to build the manual folder name and the device name shown.
        /// </summary>
        public static int VERSION_INFO_SOFTWARE_MAJOR = 1;
        public static int VERSION_INFO_SOFTWARE_MINOR = 1;
        public static int VERSION_INFO_SOFTWARE_PATCH = 1;
        public static int VERSION_INFO_TIMESTAMP_DAY = 6;
        public static int VERSION_INFO_TIMESTAMP_HOUR = 17;
        public static int VERSION_INFO_TIMESTAMP_MINUTE = 33;
        public static int VERSION_INFO_TIMESTAMP_MONTH = 4;
        public static int VERSION_INFO_TIMESTAMP_YEAR = 2017;
    }
}
