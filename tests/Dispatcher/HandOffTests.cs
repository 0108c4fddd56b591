/*
 * Checks, for each application firmware version, that a device reporting it resolves to the
 * plug-in DLL deployed in the app folder. The test starts a process in that mode and reads the
 * device mode and version through the device singleton. It then resolves the assembly file through
 * the firmware-type table and opens the file's metadata to find the expected entry type. The
 * Dispatcher collection defined here turns off parallel runs for the classes that join it, since
 * they share that singleton.
 */
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Reflection.Metadata;
using System.Reflection.PortableExecutable;
using Ixridor_Dispatcher.Communication;
using Ixridor_Dispatcher.Communication.messages;
using Ixridor_Dispatcher.util;
using Tests.Common;
using Tests.WelsaRio;
using Xunit;

namespace Tests.Dispatcher
{
    [CollectionDefinition("Dispatcher", DisableParallelization = true)]
    public class DispatcherCollection { }

    /// <summary>The hand-off of a device in application mode to the plug-in deployed in WelsaRio's app folder.</summary>
    [Collection("Dispatcher")]
    public class HandOffTests
    {
        [Theory]
        [InlineData("1.1.1", "Ixridor_1_1_1")]
        [InlineData("1.3.6", "Ixridor_1_3_6")]
        public void ApplicationFirmwareGoesToTheDeployedPluginOfItsVersion(string firmware, string pluginNamespace)
        {
            using var standIn = new StandIn("ixridor.py", firmware, "WS_7");
            using var port = new SerialPort(standIn.PortName, 115200);
            port.Open();
            IxridorDevice device = IxridorDevice.getInstance();
            try
            {
                device.open(port);
                device.sendMessage(BootloaderDeviceModeMessage.GETDEVICEMODE);
                // The mode must be non-zero, as it reads after START_APPLICATION in the updater
                // tests, before the version reply is used to pick a plug-in.
                Assert.NotEqual(0, new BootloaderDeviceModeMessage(device.readMessage().data).mode);
                device.sendMessage(BootloaderVersionMessage.GETVERSION);
                var version = new BootloaderVersionMessage(device.readMessage().data);

                IxridorFirmwareTypes.load(AppFolder.Path, "english");
                string file = VersionHelper.getAssemblyFile(AppFolder.Path, version, out string versionName);
                Assert.Equal(firmware, versionName);
                // The file sits in a folder named after the version string, so 1.1.1 and 1.3.6
                // resolve to different DLLs.
                Assert.Equal(AppFolder.File(@"ixridor\" + firmware + @"\ixridor.dll"), file);

                // The dispatcher looks for the type IxridorInterface in that file.
                using var pe = new PEReader(File.OpenRead(file));
                // Reads type names from the metadata without loading the assembly, so no plug-in
                // code is loaded into the test process.
                MetadataReader metadata = pe.GetMetadataReader();
                Assert.Contains(metadata.TypeDefinitions.Select(metadata.GetTypeDefinition),
                    t => metadata.GetString(t.Name) == "IxridorInterface" && metadata.GetString(t.Namespace) == pluginNamespace);
            }
            finally
            {
                // Runs even when an assertion fails, so the shared device does not carry over to
                // the next test in the collection.
                IxridorDevice.dispose(true);
            }
        }
    }
}
