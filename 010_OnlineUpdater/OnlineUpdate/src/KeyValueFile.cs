using System;
using System.Collections.Generic;
using System.IO;

namespace OnlineUpdate
{
    /// <summary>
    /// The updater's plain text files (update.ini, the version lists, the per-user store): one
    /// "key=value" a line; lines starting with ';' or '#' and lines without '=' are comments.
    /// </summary>
    internal static class KeyValueFile
    {
        /// <summary>The pairs in file order.</summary>
        public static List<KeyValuePair<string, string>> parse(string text)
        {
            List<KeyValuePair<string, string>> pairs = new List<KeyValuePair<string, string>>();
            foreach (string raw in text.Split('\n'))
            {
                string line = raw.Trim();
                int eq = line.IndexOf('=');
                if (line.StartsWith(";") || line.StartsWith("#") || eq <= 0) continue;
                pairs.Add(new KeyValuePair<string, string>(line.Substring(0, eq).Trim(), line.Substring(eq + 1).Trim()));
            }
            return pairs;
        }

        /// <summary>A missing file reads as empty.</summary>
        public static Dictionary<string, string> read(string path)
        {
            Dictionary<string, string> values = new Dictionary<string, string>();
            if (File.Exists(path))
            {
                foreach (KeyValuePair<string, string> pair in parse(File.ReadAllText(path))) values[pair.Key] = pair.Value;
            }
            return values;
        }

        /// <summary>Replaces the key's line, or appends one; the other lines stay as they are.</summary>
        public static void write(string path, string key, string value)
        {
            List<string> lines = File.Exists(path) ? new List<string>(File.ReadAllLines(path)) : new List<string>();
            int index = lines.FindIndex(l => !l.TrimStart().StartsWith(";") && !l.TrimStart().StartsWith("#")
                                             && l.IndexOf('=') > 0 && l.Substring(0, l.IndexOf('=')).Trim() == key);
            if (index >= 0) lines[index] = key + "=" + value;
            else lines.Add(key + "=" + value);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllLines(path, lines);
        }
    }
}
