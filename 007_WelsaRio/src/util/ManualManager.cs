/*
 * Parses an INI-style manual list into a shared static list of entries for one language. load
 * keeps only lines inside the section whose name matches the language, turning "//" lines into
 * separators and "text;file" lines into manual entries; getList and isEmpty read the result.
 */
using System;
using System.IO;

using System.Collections.Generic;

namespace WelsaRio.util
{
    public class ManualManager
    {
        public class Item { public string text; }
        public class SeparatorItem : Item {}
        public class ManualItem : Item {
            public string manualFile;
        }

        /// <summary>
        /// Shared by all callers; load replaces its contents only when the file exists, otherwise
        /// earlier entries remain.
        /// </summary>
        static List<Item> list = new List<Item>();
        public static void load(string file, string lang) {
            if (File.Exists(file)) {
                // manual.ini is ANSI (Windows-1252) text.
                System.Text.Encoding.RegisterProvider(System.Text.CodePagesEncodingProvider.Instance);
                string[] lines = File.ReadAllLines(file, System.Text.Encoding.GetEncoding(1252));
                bool ignore = true;
                list.Clear();
                foreach(string l in lines) {
                    string line = l.Trim();
                    // Lines before the first section are ignored because ignore starts true.
                    // Matching is case-insensitive: "[de]" selects lang "DE".
                    if (line.StartsWith("[")) {
                        ignore = line.Trim(new char[]{'[',']'}).ToUpper() != lang.ToUpper();
                    }
                    else if (line.StartsWith("//") && !ignore) {
                        SeparatorItem it = new SeparatorItem();
                        it.text = line.Substring(2);
                        list.Add(it);
                    }
                    else if (line != "" && !ignore) {
                        // Splits at the first ';', so "Guide;a;b" gives file "a;b"; lines without
                        // ';' are dropped.
                        int i = line.IndexOf(';');
                        if (i != -1) {
                            string t = line.Substring(0, i);
                            string f = line.Substring(i+1);
                            ManualItem it = new ManualItem();
                            it.text = t;
                            it.manualFile = f;
                            list.Add(it);
                        }
                    }
                }
            }
        }

        public static List<Item> getList() {
            return list;
        }

        public static bool isEmpty() {
            return list.Count == 0;
        }
    }
}
