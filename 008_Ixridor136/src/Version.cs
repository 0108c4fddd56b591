using System;

namespace Ixridor_1_3_6
{
    public class Version
    {
        public static string CHANGELOG_DEUTSCH = "Beschleunigter Systemstart";
        public static string CHANGELOG_ENGLISH = "Accelerated system start";
        public static string CHANGELOG_FRENCH = "Démarrage du système accéléré";
        /// <summary>
        /// The manual folder name is built from these three numbers, so they must match the
        /// installed directory.
        /// </summary>
        public static int VERSION_INFO_SOFTWARE_MAJOR = 1;
        public static int VERSION_INFO_SOFTWARE_MINOR = 3;
        public static int VERSION_INFO_SOFTWARE_PATCH = 6;
        /// <summary>
        /// Build timestamp parts; months and days start at 1.
        /// </summary>
        public static int VERSION_INFO_TIMESTAMP_DAY = 25;
        public static int VERSION_INFO_TIMESTAMP_HOUR = 17;
        public static int VERSION_INFO_TIMESTAMP_MINUTE = 42;
        public static int VERSION_INFO_TIMESTAMP_MONTH = 7;
        public static int VERSION_INFO_TIMESTAMP_YEAR = 2017;
    }
}
