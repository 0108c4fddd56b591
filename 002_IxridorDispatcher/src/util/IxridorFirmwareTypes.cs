/*
 * Keeps one static list of firmware types. load rebuilds it from a built-in IXRIDOR entry plus
 * entries read from the *.wsinfo files in a folder, for one language.
 * VersionHelper.getAssemblyFile searches the list by id to pick a plug-in directory.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Ixridor_Dispatcher.util
{
    class IxridorFirmwareTypes
    {
        /// <summary>
        /// getList returns this same object, so a caller holding it sees the list cleared and
        /// refilled by the next load.
        /// </summary>
        private static List<Item> list = new List<Item>();

        public class Item
        {
            public int id;
            public string text;
            public string path;

            public override string ToString()
            {
                return text;
            }
        }

        /// <summary>
        /// Entry 0 is always the built-in IXRIDOR item, so the list is never empty after load.
        /// Each *.wsinfo file has [LANG] sections, and only lines under the section matching lang,
        /// ignoring case, are read.
        /// </summary>
        public static void load(string path, string lang) {
            list.Clear();
            Item master = new Item();
            master.id = 0;
            master.path = "ixridor";
            master.text = "IXRIDOR";
            list.Add(master);
            foreach(string filename in Directory.GetFiles(path, "*.wsinfo")) {
                if(File.Exists(filename)) {
                    string[] lines = File.ReadAllLines(filename, Encoding.Default);
                    // skip starts true, so lines before the first section header are ignored.
                    bool skip = true;
                    foreach (string sline in lines)
                    {
                        string line = sline.Trim();
                        if (line.StartsWith("[")) {
                            // With lang "en", a header "[EN]" turns reading on, and any other
                            // header turns it off until a matching one appears.
                            skip = line.Trim(new char[] { '[', ']' }).ToUpper() != lang.ToUpper();
                            continue;
                        }
                        if(line == "" || skip) continue;
                        string[] parts = line.Split(';');
                        // Data lines have the form id;path;text, and a line with any other field
                        // count is dropped. Convert.ToInt16 throws on a non-numeric id.
                        if(parts.Length == 3) {
                            Item item = new Item();
                            item.id = Convert.ToInt16(parts[0]);
                            item.path = parts[1].Trim();
                            item.text = parts[2].Trim();
                            list.Add(item);
                        }
                    }
                }
            }
        }

        public static List<Item> getList() {
            return list;
        }

        public static bool isEmpty()
        {
            return list.Count == 0;
        }
    }
}
