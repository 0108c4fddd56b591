/*
 * Keeps one process-wide table that maps names to display strings, filled from an XML language
 * file. loadFromResource reads the text of res/lang/<language>.xml through ResourceManager and
 * passes it to loadFromString, which replaces the table. getString then looks names up and returns
 * "" for unknown ones. getResourceString reads the WPF dictionary in CockpitSXInterface.dict
 * instead, so it does not use this table.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Xml;

namespace CockpitSX.util
{
    public class StringResource
    {
        /// <summary>
        /// 500 is only the initial capacity; the table grows past it as needed.
        /// </summary>
        private static Dictionary<string, string> strings = new Dictionary<string, string>(500);

        public static void loadFromResource(string language)
        {
            loadFromString(util.ResourceManager.getStringResource("res/lang/" + language + ".xml"));
        }

        public static void loadFromString(string xml)
        {
            // The table is cleared first, so a reload replaces the old language and does not merge
            // with it.
            strings.Clear();
            using (var reader = XmlReader.Create(new StringReader(xml)))
            {
                string name = "";
                while (reader.Read())
                {
                    switch (reader.NodeType)
                    {
                        case XmlNodeType.Element: // The node is an element.
                            // Each element start sets the current name, and the text node that
                            // follows is stored under it. An element without a name attribute
                            // gives null here, and the next Add then throws ArgumentNullException.
                            name = reader.GetAttribute("name");
                            break;
                        case XmlNodeType.Text:
                            // The two characters backslash and n in the XML text become a real
                            // newline. A name that appears twice makes Add throw, which leaves the
                            // table filled only up to that point.
                            strings.Add(name, reader.Value.Replace("\\n", "\n"));
                            break;
                        case XmlNodeType.Attribute:
                            break;
                        case XmlNodeType.ProcessingInstruction:
                            break;
                        case XmlNodeType.Comment:
                            break;
                        case XmlNodeType.EndElement:
                            break;
                        case XmlNodeType.EndEntity:
                            break;
                        case XmlNodeType.XmlDeclaration:
                            break;
                    }
                }
            }
        }

        public static string getString(string res)
        {
            // An unknown name, or any lookup before a load or after clear, returns "".
            if (strings.ContainsKey(res))
                return strings[res];
            else
                return "";
        }

        public static void clear()
        {
            strings.Clear();
        }



        /// <summary>
        /// Any entry in CockpitSXInterface.dict that is not a string gives "".
        /// </summary>
        public static string getResourceString(string res)
        {
            ResourceDictionary dict = CockpitSXInterface.dict;
            object obj = dict[res];
            if (obj is string)
                return (string)obj;
            return "";
        }
    }
}
