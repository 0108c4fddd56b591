/*
 * Each test gets a new temp app folder holding copies of the shipped update.ini and versions.txt,
 * with the url line pointed at a free local port. The folder also gets an old English news file
 * and its own user store. A python3 http.server on that port serves stubs/update-feed.
 * UpdateManager and NewsManager are then built on the folder to check components, installer need,
 * news, feed switching, a local package and an unreachable feed. Dispose kills the server and
 * deletes the folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using global::OnlineUpdate;
using global::OnlineUpdate.onlineupdate;
using Tests.Common;
using Xunit;

namespace Tests.OnlineUpdate
{
    /// <summary>
    /// A fresh app folder (the shipped update.ini and versions.txt, pointed at a port) against the
    /// feed stand-in stubs/update-feed served by python3 -m http.server on 127.0.0.1.
    /// </summary>
    public sealed class UpdateFeedTests : IDisposable
    {
        /// <summary>
        /// CreateTempSubdirectory gives each test instance its own folder.
        /// </summary>
        private readonly string appDir = Directory.CreateTempSubdirectory("app").FullName;
        private readonly Process server;
        /// <summary>
        /// Field initializers run before the constructor body, so the port is chosen before
        /// update.ini is pointed at it.
        /// </summary>
        private readonly int port = freePort();

        public UpdateFeedTests()
        {
            foreach (string file in new[] { "update.ini", "versions.txt" })
                File.Copy(Path.Combine(AppContext.BaseDirectory, file), Path.Combine(appDir, file));
            pointAt(port);
            // The single news entry is stamped 202611010800, which the news test reads back as the
            // latest installed.
            File.WriteAllText(Path.Combine(appDir, "news_english.txt"), "_ENTRY_:202611010800 Installed\nOld news.\n");
            // userStore is static, so each test points it at its own folder again.
            UpdateManager.userStore = Path.Combine(appDir, "user", "onlineupdate.ini");

            var info = new ProcessStartInfo("python3") { UseShellExecute = false, RedirectStandardError = true };
            foreach (string arg in new[] { "-m", "http.server", "--bind", "127.0.0.1", port.ToString(), "--directory", Path.Combine(StandIn.RepoRoot, "stubs", "update-feed") })
                info.ArgumentList.Add(arg);
            server = Process.Start(info);
            // Reading stderr asynchronously into an empty handler keeps the redirected pipe
            // drained, so the server cannot block on it.
            server.ErrorDataReceived += (s, e) => { };
            server.BeginErrorReadLine();
            // Waits up to about 10 seconds, 100 tries 100 ms apart, for the server to accept a
            // connection. If it never does, the constructor still returns and the tests fail on
            // their own requests.
            for (int i = 0; i < 100; i++)
            {
                try { using (new TcpClient("127.0.0.1", port)) return; }
                catch (SocketException) { Thread.Sleep(100); }
            }
        }

        private void pointAt(int feedPort)
        {
            string ini = Path.Combine(appDir, "update.ini");
            File.WriteAllLines(ini, File.ReadAllLines(ini).Select(l => l.StartsWith("url=") ? "url=http://127.0.0.1:" + feedPort + "/" : l));
        }

        private static int freePort()
        {
            // Port 0 lets the OS choose a free port. The listener is stopped at once, so the port
            // is free for the server, or left unused to make the feed unreachable.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int free = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return free;
        }

        [Fact]
        public void InstallingTheNewerComponentMakesItCurrent()
        {
            var updater = new UpdateManager(appDir);
            Assert.False(updater.newInstallerNeeded());
            var list = updater.getComponentList();
            Assert.True(list.Single(c => c.name == "WelsaRio").isCurrent);
            var manual = list.Single(c => c.name == "manual");
            Assert.False(manual.isCurrent);
            // Kept to show that the checksum differs once the install has run.
            string checksum = updater.getVersionListChecksum();

            long size = 0, position = 0;
            // The callback receives the total size and the current position. After the install,
            // the last call must have reported a position equal to the size.
            updater.install(manual, (s, p) => { size = s; position = p; });

            Assert.True(size > 0 && position == size);
            Assert.True(File.Exists(Path.Combine(appDir, "manual", "whatsnew.txt")));
            var after = new UpdateManager(appDir);
            Assert.All(after.getComponentList(), c => Assert.True(c.isCurrent));
            Assert.NotEqual(checksum, after.getVersionListChecksum());
        }

        [Fact]
        public void OlderBaseInstallerNeedsTheNewInstaller()
        {
            string versions = Path.Combine(appDir, "versions.txt");
            // Turning installer=1 into installer=0 in the local versions.txt makes the installer
            // on the feed newer than the installed one.
            File.WriteAllText(versions, File.ReadAllText(versions).Replace("installer=1", "installer=0"));
            Assert.True(new UpdateManager(appDir).newInstallerNeeded());
        }

        [Fact]
        public void NewerNewsAreReportedUntilInstalledAndRead()
        {
            var news = new NewsManager(appDir);
            Assert.Equal(202611010800, news.getLatestInstalled());
            Assert.True(news.updateAvailable());

            // The test expects install to report one news entry. After that the feed has nothing
            // newer, but the new entry stays unread until setLastRead.
            Assert.Equal(1, new UpdateManager(appDir).getNewsManager().install());
            Assert.False(news.updateAvailable());
            Assert.True(news.getLatestInstalled() > news.getLastRead());

            news.setLastRead(news.getLatestInstalled());
            // New managers read the last-read mark back, showing that setLastRead stored it.
            Assert.False(new NewsManager(appDir).getLatestInstalled() > new NewsManager(appDir).getLastRead());
        }

        [Fact]
        public void UnreachableFeedThrowsForTheCallersToReport()
        {
            // Pointing at a port that was freed and left unused makes every request fail. The
            // managers are expected to let HttpRequestException reach the caller.
            pointAt(freePort());
            Assert.ThrowsAny<HttpRequestException>(() => new UpdateManager(appDir).newInstallerNeeded());
            Assert.ThrowsAny<HttpRequestException>(() => new UpdateManager(appDir).getComponentList());
            Assert.ThrowsAny<HttpRequestException>(() => new NewsManager(appDir).updateAvailable());
        }

        [Fact]
        public void TesterFeedReplacesTheNormalOneUntilReset()
        {
            // Each change is made through one UpdateManager and checked through a new one, so the
            // feed name must be stored, not only kept in memory.
            new UpdateManager(appDir).setFeedName("beta");
            var beta = new UpdateManager(appDir);
            Assert.Equal("beta", beta.getFeedName());
            Assert.Equal("Beta test feed", beta.getFeedDescription());
            Assert.All(beta.getComponentList(), c => Assert.True(c.isCurrent));
            Assert.False(beta.getNewsManager().updateAvailable());

            // An empty name switches back to the normal feed, whose description is empty and where
            // manual is again not current.
            new UpdateManager(appDir).setFeedName("");
            var normal = new UpdateManager(appDir);
            Assert.Equal("", normal.getFeedDescription());
            Assert.False(normal.getComponentList().Single(c => c.name == "manual").isCurrent);
        }

        [Fact]
        public void LocalPackageInstallsWithoutTheServer()
        {
            // The url is pointed at an unused port first, so anything installed below has to come
            // from the zip.
            pointAt(freePort());
            string package = Path.Combine(appDir, "package.zip");
            // The package is the whole feed folder zipped, so it holds the same components and
            // news that the server serves.
            ZipFile.CreateFromDirectory(Path.Combine(StandIn.RepoRoot, "stubs", "update-feed"), package);
            var updater = new UpdateManager(appDir);
            updater.useLocalPackage(package);

            var manual = updater.getComponentList().Single(c => !c.isCurrent);
            updater.install(manual, (s, p) => { });
            Assert.Equal(1, updater.getNewsManager().install());

            Assert.All(updater.getComponentList(), c => Assert.True(c.isCurrent));
            // The test expects the latest installed stamp to be that of the news entry in the
            // packaged feed.
            Assert.Equal(202612140800, new NewsManager(appDir).getLatestInstalled());
        }

        public void Dispose()
        {
            // Kill throws InvalidOperationException when the process has already exited. That
            // exception is ignored so the folder is still deleted.
            try { server.Kill(); } catch (InvalidOperationException) { }
            server.Dispose();
            Directory.Delete(appDir, true);
        }
    }
}
