using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using OnlineUpdate.onlineupdate;
using WelsaRio.util;
using Xunit;

namespace Tests.WelsaRio
{
    public class AppFolderTests
    {
        [Fact]
        public void PluginManagersSearchEveryAssemblyOfTheAppFolder()
        {
            // The device and tool plug-ins that WelsaRio hosts lie in the app folder the managers search.
            foreach (string plugin in new[] { "Ixridor Dispatcher", "CurrentSensor", "Speedsensor", "MSBExpert", "CockpitSX", "ProfiTX", "Legacy" })
                Assert.True(File.Exists(Path.Combine(AppFolder.Path, plugin + ".dll")), plugin);
        }

        [Fact]
        public void EveryAssemblyOfTheAppFolderIsListedForLoadingByName()
        {
            // The managers load each DLL of the app folder by its name, which .NET resolves only
            // from WelsaRio.deps.json (there through a project reference of WelsaRio.csproj).
            string deps = File.ReadAllText(Path.Combine(AppFolder.Path, "WelsaRio.deps.json"));
            foreach (string dll in Directory.GetFiles(AppFolder.Path, "*.dll"))
                Assert.Matches("[\"/]" + Regex.Escape(Path.GetFileName(dll)) + "\"", deps);
        }

        [Fact]
        public void ManualManagerReadsTheLocaleSectionOfTheAnsiManualList()
        {
            ManualManager.load(AppFolder.File(@"manual\manual.ini"), "deutsch");
            ManualManager.Item[] items = ManualManager.getList().ToArray();
            Assert.Equal(2, items.Length);
            Assert.IsType<ManualManager.SeparatorItem>(items[0]);
            ManualManager.ManualItem manual = Assert.IsType<ManualManager.ManualItem>(items[1]);
            Assert.Equal("Bedienungsanleitung für WelsaRio", manual.text);
            Assert.True(File.Exists(AppFolder.File(manual.manualFile)), manual.manualFile);
        }

        [Fact]
        public void ShippedNewsAreFoundAsInstalledNews()
        {
            Assert.Equal(202612010800L, new NewsManager(AppFolder.Path).getLatestInstalled());
        }
    }
}
