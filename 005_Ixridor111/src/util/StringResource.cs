/*
 * Keeps a process-wide table of localized strings loaded from an XML language resource and looks
 * them up by key. load reads res/lang/<language>.xml through ResourceManager, and loadFromString
 * files each text node under the name attribute of its element. getString first rewrites numbered
 * mode and rcout keys to a shared generic form, so one entry serves every numbered instance.
 * Because adding an existing key throws, clear must empty the table before another language is
 * loaded.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows;

namespace Ixridor_1_1_1.util
{
    public class StringResource
    {
        private static Dictionary<string, string> strings = new Dictionary<string, string>(500);

        public static void load(string language)
        {
            loadFromString(ResourceManager.getStringResource("res/lang/" + language + ".xml"));
        }

        public static void loadFromString(string xml)
        {
            using (XmlReader reader = XmlReader.Create(new StringReader(xml)))
            {
                // Holds the name attribute of the most recent element, so each text node is stored
                // under the element that precedes it.
                string key = "";
                while (reader.Read())
                {
                    switch (reader.NodeType)
                    {
                        case XmlNodeType.Element:
                            key = reader.GetAttribute("name");
                            break;
                        case XmlNodeType.Text:
                            // The two characters backslash and n in the XML text become a real
                            // newline.
                            strings.Add(key, reader.Value.Replace("\\n", "\n"));
                            break;
                    }
                }
            }
        }


        /// <summary>
        /// Returns "" for any key missing from the table, because the lookup exception is swallowed
        /// below.
        /// </summary>
        public static String getString(string res)
        {
            String result = "";
            try
            {
                Regex r = new Regex("^mode\\d+.");
                if (r.IsMatch(res))
                {
                    // Removes the character right after "mode", so "mode1.aileron.trim" becomes
                    // "mode.aileron.trim" and then "mode.trim" in the branch below.
                    res = res.Remove(4, 1);
                    if (res.StartsWith("mode.aileron."))
                    {
                        res = "mode." + res.Substring("mode.aileron.".Length);
                    }
                    else if (res.StartsWith("mode.elevator."))
                    {
                        res = "mode." + res.Substring("mode.elevator.".Length);
                    }
                    else if (res.StartsWith("mode.rudder."))
                    {
                        res = "mode." + res.Substring("mode.rudder.".Length);
                    }
                }
                r = new Regex("^system.rcout.\\d+.");
                if (r.IsMatch(res))
                {
                    // "system.rcout." has 13 characters, so searching from index 14 skips the
                    // first index digit and finds the dot after the number: "system.rcout.3.min"
                    // becomes "system.rcout.min".
                    res = "system.rcout" + res.Substring(res.IndexOf('.', 14));
                }
                result = strings[res];
            }
            catch
            {

            }
            return result;
        }

        public static void clear()
        {
            strings.Clear();
        }

        public static string getResourceString(string res)
        {
            // Reads from IxridorInterface.dict and returns "" when the value is not a string.
            object result = IxridorInterface.dict[res];
            if (result is string)
            {
                return (string)result;
            }
            return "";
        }
    }
}
