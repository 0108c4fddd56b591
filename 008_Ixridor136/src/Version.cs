using System;
using Ixridor_1_3_6.communication;
using Ixridor_1_3_6.communication.messages;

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

        /// <summary>
        /// The gate of IxridorInterface.handleDevice, on the port IxridorDevice holds: true only for
        /// a unit in application mode that runs this plug-in's firmware version.
        /// </summary>
        public static bool acceptsDevice()
        {
            try{
                IxridorDevice.getInstance().sendMessage(BootloaderDeviceModeMessage.GETDEVICEMODE, null);
                Message modeAnswer = IxridorDevice.getInstance().readMessage(true);
                // A missing answer or one with another message ID is not treated as bootloader
                // mode; only an explicit mode of 0 rejects the unit.
                if(modeAnswer != null && modeAnswer.messageID == BootloaderDeviceModeMessage.GETDEVICEMODE){
                    BootloaderDeviceModeMessage m = new BootloaderDeviceModeMessage(modeAnswer.data);
                    if(m.mode == 0){
                        throw new Exception("ixridor is in bootloader mode");
                    }
                }
            }catch(Exception){
                return false;
            }

            try{
                Message mV = IxridorDevice.getInstance().sendMessageAndReceive(VersionMessage.GETVERSION, null);
                VersionMessage m = new VersionMessage(mV.data);
                // Only an exact major, minor and patch match with the plug-in's own version is
                // accepted; any other firmware, a failed exchange or an unparsable answer
                // makes the handler decline the device.
                if(m.major != Version.VERSION_INFO_SOFTWARE_MAJOR || m.minor != Version.VERSION_INFO_SOFTWARE_MINOR || m.patch != Version.VERSION_INFO_SOFTWARE_PATCH){
                    throw new Exception("invalid version - no match");
                }
            }catch(Exception){
                return false;
            }
            return true;
        }
    }
}
