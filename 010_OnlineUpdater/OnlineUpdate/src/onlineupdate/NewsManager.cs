using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;

namespace OnlineUpdate.onlineupdate
{
    /// <summary>
    /// The news files app_dir\news_&lt;locale&gt;.txt: entries start with a line
    /// "_ENTRY_:YYYYMMDDhhmm&lt;separator&gt;Title", the stamp read as a number. The feed holds
    /// the same files; the stamp of the newest entry the user has read is kept per user.
    /// </summary>
    public class NewsManager
    {
        private const string MARKER = "_ENTRY_:";
        private readonly UpdateManager updates;

        public NewsManager(string appDir) : this(new UpdateManager(appDir))
        {
        }

        internal NewsManager(UpdateManager updates)
        {
            this.updates = updates;
        }

        /// <summary>The newest stamp of the installed news files, 0 without any.</summary>
        public long getLatestInstalled()
        {
            long latest = 0;
            foreach (string file in installedFiles()) latest = Math.Max(latest, newest(File.ReadAllText(file)));
            return latest;
        }

        public long getLastRead()
        {
            return Convert.ToInt64(KeyValueFile.read(UpdateManager.userStore).GetValueOrDefault("lastread", "0"));
        }

        public void setLastRead(long stamp)
        {
            KeyValueFile.write(UpdateManager.userStore, "lastread", stamp.ToString());
        }

        /// <summary>Whether the feed has newer news for an installed news file.</summary>
        public bool updateAvailable()
        {
            foreach (string file in installedFiles())
            {
                if (newest(feedText(file)) > newest(File.ReadAllText(file))) return true;
            }
            return false;
        }

        /// <summary>Replaces each installed news file for which the feed has newer news; returns how many.</summary>
        public int install()
        {
            int count = 0;
            foreach (string file in installedFiles())
            {
                string text = feedText(file);
                if (newest(text) > newest(File.ReadAllText(file)))
                {
                    File.WriteAllText(file, text);
                    count++;
                }
            }
            return count;
        }

        private string[] installedFiles()
        {
            return Directory.GetFiles(updates.appDir, "news_*.txt");
        }

        /// <summary>The feed's copy of a news file; "" when the feed has none (an unreachable feed throws).</summary>
        private string feedText(string file)
        {
            try
            {
                return updates.readFeedText(Path.GetFileName(file));
            }
            catch (HttpRequestException e) when (e.StatusCode == HttpStatusCode.NotFound)
            {
                return "";
            }
            catch (FileNotFoundException)
            {
                return "";
            }
        }

        internal static long newest(string text)
        {
            long latest = 0;
            foreach (string line in text.Split('\n'))
            {
                long stamp;
                if (line.StartsWith(MARKER) && line.Length >= MARKER.Length + 12
                    && long.TryParse(line.Substring(MARKER.Length, 12), out stamp)) latest = Math.Max(latest, stamp);
            }
            return latest;
        }
    }
}
