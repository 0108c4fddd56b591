/*
 * Builds a shared static list of firmware type entries. load clears the list and first adds a
 * fixed default entry with id 0. It then scans each .wsinfo file in the folder and appends the
 * lines found under the section whose header matches the requested language. getList returns that
 * same list object, so callers see later reloads and need load to have run first.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows;
using System.IO;

namespace Ixridor_1_3_6.util
{
    class IxridorFirmwareTypes
    {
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

        public static void load(string path, string lang)
        {
            list.Clear();
            Item empty = new Item();
            empty.id = 0;
            empty.path = "ixridor";
            empty.text = "IXRIDOR";
            list.Add(empty);

            string[] files = Directory.GetFiles(path, "*.wsinfo");
            foreach (string file in files)
            {
                if (File.Exists(file))
                {
                    string[] fileLines = File.ReadAllLines(file, Encoding.Default);
                    bool section = true;
                    foreach (string l in fileLines)
                    {
                        string line = l.Trim();
                        if (line.StartsWith("["))
                        {
                            // A bracketed header turns reading on only when its name equals lang,
                            // ignoring case. For example, "[de]" with lang "DE" enables the lines
                            // that follow, and any other header disables them until the next
                            // matching header.
                            section = line.Trim(new[] { '[', ']' }).ToUpper() != lang.ToUpper();
                            continue;
                        }
                        if ((line != "") && (!section))
                        {
                            String[] tmp = line.Split(';');
                            // Only lines with exactly three semicolon-separated fields, in the
                            // order id, path, text, become entries; all other lines are skipped
                            // without error.
                            if (tmp.Length == 3)
                            {
                                Item item = new Item();
                                item.id = Convert.ToInt16(tmp[0]);
                                item.path = tmp[1].Trim();
                                item.text = tmp[2].Trim();
                                list.Add(item);
                            }
                        }
                    }
                }
            }
        }

        public static List<Item> getList()
        {
            return list;
        }

        public static bool isEmpty()
        {
            return list.Count == 0;
        }
    }
}
