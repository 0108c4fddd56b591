using System.Collections.Generic;
using System.IO;
using Tests.WelsaRio;
using WelsaRio.util;
using LegacyProgramStarter = Legacy.LegacyProgramStarter;
using Xunit;

namespace Tests.Legacy
{
    public class LegacyProgramTests
    {
        /// <summary>The caption the legacy stand-in shows for a language file of its folder.</summary>
        private static string Caption(string programPath, string languageFile)
        {
            return File.ReadAllLines(Path.Combine(Path.GetDirectoryName(AppFolder.File(@"legacy\" + programPath)), languageFile))[0];
        }

        // The names DeviceFinder reports for devices that no plug-in takes.
        [Theory]
        [InlineData("ROYALpro", @"royalpro\PRODM2.exe", "ROYALpro")]
        [InlineData("ROYALsx", @"datamanager\DATAMAN.exe", "ROYAL SX")]
        public void DeviceMappingStartsTheLegacyProgramOfEachDevice(string device, string program, string title)
        {
            LegacyProgramHelper helper = new LegacyProgramHelper();
            helper.load(AppFolder.File(@"legacy\DeviceMapping.xml"));
            ProgramInfo info = helper.getProgramInfo(device);

            Assert.Equal(program, info.programPath);
            Assert.Equal(title, info.getTitleForDevice("english", device));
            Assert.True(File.Exists(AppFolder.File(@"legacy\" + program)), program);
            // The started program shows the caption that WelsaRio waits for, in both locales.
            foreach (string locale in new[] { "deutsch", "english" })
                Assert.Equal(info.localeList[locale].windowName, Caption(program, locale + ".ln"));
        }

        [Fact]
        public void DeviceMappingHasNoProgramForOtherDevices()
        {
            LegacyProgramHelper helper = new LegacyProgramHelper();
            helper.load(AppFolder.File(@"legacy\DeviceMapping.xml"));
            Assert.Null(helper.getProgramInfo("WS_7"));
            Assert.Null(helper.getProgramInfo("ROYAL"));
        }

        // 011's handle starts app_dir\legacy\royalpro\PRODM2.exe with the port and language file from
        // the host's data (the plug-in class itself implements interfaces with WPF types: it does not load here).
        [Theory]
        [InlineData("COM3 ", "french", 3, "english.ln")]
        [InlineData(null, "deutsch", 1, "deutsch.ln")]
        public void ToolPluginPassesPortAndLanguageToTheRoyalproManager(string comPort, string locale, int number, string languageFile)
        {
            Dictionary<string, string> data = new Dictionary<string, string> { { "locale", locale } };
            if (comPort != null)
                data["com_port"] = comPort;

            Assert.Equal(number, LegacyProgramStarter.getComPortNumber(data));
            Assert.Equal(languageFile, LegacyProgramStarter.getLanguageFile(locale));
            Assert.Equal("ROYALpro DataManager", Caption(@"royalpro\PRODM2.exe", languageFile));
        }
    }
}
