using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Net.Http;
using System.Security.Cryptography;
using OnlineUpdate.onlineupdate;

namespace OnlineUpdate
{
    /// <summary>
    /// Compares the installed version list (app_dir\versions.txt) with the one on the update feed
    /// and installs the components that differ. Where the feed lives is read from app_dir\update.ini.
    /// A feed holds versions.txt, one &lt;component&gt;.zip a component (its files, relative to the
    /// app folder) and the news files news_&lt;locale&gt;.txt; it is a URL or a local package (zip).
    /// </summary>
    public class UpdateManager
    {
        /// <summary>A component of the feed's version list.</summary>
        public class Component
        {
            public string name;
            /// <summary>The version on the feed.</summary>
            public string version;
            /// <summary>The installed version, "" when not installed.</summary>
            public string installedVersion;
            /// <summary>Whether the installed version is the feed's.</summary>
            public bool isCurrent;
        }

        internal const string SETTINGS = "update.ini";
        internal const string VERSIONS = "versions.txt";
        /// <summary>Keys of a version list that are no component.</summary>
        private const string INSTALLER = "installer", DESCRIPTION = "description";

        /// <summary>Per-user values (last check, last read news).</summary>
        internal static string userStore = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "WelsaRio", "onlineupdate.ini");

        private static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        internal readonly string appDir;
        /// <summary>URL (ending in '/') or local package of the feed in use.</summary>
        private string feedLocation;
        private List<KeyValuePair<string, string>> feedVersions;

        public UpdateManager(string appDir)
        {
            this.appDir = appDir;
            Dictionary<string, string> settings = KeyValueFile.read(Path.Combine(appDir, SETTINGS));
            feedLocation = feedUrl(settings.GetValueOrDefault("url", ""), settings.GetValueOrDefault("feed", ""));
        }

        private static string feedUrl(string url, string feed)
        {
            return url.TrimEnd('/') + "/" + (feed == "" ? "" : Uri.EscapeDataString(feed) + "/");
        }

        public string getFeedName()
        {
            return KeyValueFile.read(Path.Combine(appDir, SETTINGS)).GetValueOrDefault("feed", "");
        }

        public string getFeedDescription()
        {
            return KeyValueFile.read(Path.Combine(appDir, SETTINGS)).GetValueOrDefault(DESCRIPTION, "");
        }

        /// <summary>
        /// Switches to another feed ("" is the normal one); its description is taken from that
        /// feed's version list, or is the name when the feed gives none or cannot be reached.
        /// </summary>
        public void setFeedName(string name)
        {
            string settings = Path.Combine(appDir, SETTINGS);
            string description = "";
            if (name != "")
            {
                try
                {
                    feedLocation = feedUrl(KeyValueFile.read(settings).GetValueOrDefault("url", ""), name);
                    feedVersions = null;
                    description = readFeedVersions().Find(p => p.Key == DESCRIPTION).Value ?? name;
                }
                catch (Exception)
                {
                    description = name;
                }
            }
            KeyValueFile.write(settings, "feed", name);
            KeyValueFile.write(settings, DESCRIPTION, description);
        }

        public static DateTime getLastUpdated()
        {
            string value = KeyValueFile.read(userStore).GetValueOrDefault("lastupdated", "");
            return value == "" ? DateTime.MinValue : DateTime.Parse(value, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
        }

        public static void setLastUpdated()
        {
            KeyValueFile.write(userStore, "lastupdated", DateTime.Now.ToString("o", CultureInfo.InvariantCulture));
        }

        /// <summary>Whether the feed's base installer is newer than the installed one.</summary>
        public bool newInstallerNeeded()
        {
            long feed = Convert.ToInt64(readFeedVersions().Find(p => p.Key == INSTALLER).Value ?? "0");
            return feed > Convert.ToInt64(installedVersions().GetValueOrDefault(INSTALLER, "0"));
        }

        /// <summary>The feed's components, each compared with the installed version.</summary>
        public List<Component> getComponentList()
        {
            Dictionary<string, string> installed = installedVersions();
            List<Component> list = new List<Component>();
            foreach (KeyValuePair<string, string> pair in readFeedVersions())
            {
                if (pair.Key == INSTALLER || pair.Key == DESCRIPTION) continue;
                Component comp = new Component { name = pair.Key, version = pair.Value, installedVersion = installed.GetValueOrDefault(pair.Key, "") };
                comp.isCurrent = comp.installedVersion == comp.version;
                list.Add(comp);
            }
            return list;
        }

        /// <summary>
        /// Downloads the component's package, unpacks it over the app folder and enters its
        /// version in the installed version list. progress gets (size, position) in bytes.
        /// </summary>
        public void install(Component comp, Action<long, long> progress)
        {
            string package = Path.GetTempFileName();
            try
            {
                download(comp.name + ".zip", package, progress);
                ZipFile.ExtractToDirectory(package, appDir, true);
                KeyValueFile.write(Path.Combine(appDir, VERSIONS), comp.name, comp.version);
                comp.installedVersion = comp.version;
                comp.isCurrent = true;
            }
            finally
            {
                File.Delete(package);
            }
        }

        /// <summary>Makes a local package (a zip holding the files of a feed) the feed of this manager.</summary>
        public void useLocalPackage(string zipFile)
        {
            feedLocation = zipFile;
            feedVersions = null;
        }

        /// <summary>The news of the feed in use.</summary>
        public NewsManager getNewsManager()
        {
            return new NewsManager(this);
        }

        /// <summary>Checksum (MD5, hex) of the installed version list.</summary>
        public string getVersionListChecksum()
        {
            return Convert.ToHexString(MD5.HashData(File.ReadAllBytes(Path.Combine(appDir, VERSIONS)))).ToLowerInvariant();
        }

        /// <summary>Whether writing to the app folder needs other rights than the current ones.</summary>
        public bool needAdmin()
        {
            try
            {
                string probe = Path.Combine(appDir, Path.GetRandomFileName());
                File.WriteAllText(probe, "");
                File.Delete(probe);
                return false;
            }
            catch (Exception)
            {
                return true;
            }
        }

        /// <summary>Starts app_dir\OnlineUpdater.exe with the arguments and returns.</summary>
        public void startUpdater(string args)
        {
            Process p = new Process();
            p.StartInfo.UseShellExecute = true;
            p.StartInfo.FileName = Path.Combine(appDir, "OnlineUpdater.exe");
            p.StartInfo.Arguments = args;
            p.StartInfo.WorkingDirectory = appDir;
            p.Start();
        }

        private Dictionary<string, string> installedVersions()
        {
            return KeyValueFile.read(Path.Combine(appDir, VERSIONS));
        }

        private List<KeyValuePair<string, string>> readFeedVersions()
        {
            if (feedVersions == null) feedVersions = KeyValueFile.parse(readFeedText(VERSIONS));
            return feedVersions;
        }

        internal string readFeedText(string name)
        {
            using (MemoryStream buffer = new MemoryStream())
            {
                copyFeedFile(name, buffer, null);
                return new StreamReader(new MemoryStream(buffer.ToArray())).ReadToEnd();
            }
        }

        internal void download(string name, string target, Action<long, long> progress)
        {
            using (FileStream file = File.Create(target))
            {
                copyFeedFile(name, file, progress);
            }
        }

        /// <summary>Copies a feed file; a missing file or an unreachable feed throws.</summary>
        private void copyFeedFile(string name, Stream target, Action<long, long> progress)
        {
            IDisposable owner = null;
            Stream source = null;
            try
            {
                long size;
                if (feedLocation.StartsWith("http://") || feedLocation.StartsWith("https://"))
                {
                    HttpResponseMessage response = http.Send(new HttpRequestMessage(HttpMethod.Get, feedLocation + name), HttpCompletionOption.ResponseHeadersRead);
                    owner = response;
                    response.EnsureSuccessStatusCode();
                    source = response.Content.ReadAsStream();
                    size = response.Content.Headers.ContentLength ?? -1;
                }
                else
                {
                    ZipArchive package = ZipFile.OpenRead(feedLocation);
                    owner = package;
                    ZipArchiveEntry entry = package.GetEntry(name);
                    if (entry == null) throw new FileNotFoundException(name + " is not in " + feedLocation);
                    source = entry.Open();
                    size = entry.Length;
                }
                byte[] block = new byte[16384];
                long position = 0;
                int read;
                while ((read = source.Read(block, 0, block.Length)) > 0)
                {
                    target.Write(block, 0, read);
                    position += read;
                    if (progress != null) progress(size, position);
                }
            }
            finally
            {
                if (source != null) source.Dispose();
                if (owner != null) owner.Dispose();
            }
        }
    }
}
