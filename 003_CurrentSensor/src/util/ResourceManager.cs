/*
 * Loads localized strings from an embedded XML file into a static table and looks them up by name.
 * ResourceManager forwards embedded image and text lookups to UITool. StringResource keeps one
 * table for the whole process, so clear must run before load is called for another language.
 */
using System;
using System.IO;
using System.Xml;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows;
using System.Collections.Generic;

namespace CurrentSensor.util {
    public class ResourceManager {
        public static ImageSource getImageResource(String psResourceName) {
            return UITool.getImageResource(psResourceName);
        }        
        
        public static String getStringResource(String psResourceName) {
            return UITool.getStringResource(psResourceName);
        }        
    }

    public class StringResource {
        private static Dictionary<String, String> strings = new Dictionary<String, String>(500);
        public static void load(String language) {
            // The file is res/lang/<language>.xml inside the assembly named by
            // UITool.ASSEMBLYNAME.
            using (XmlReader reader = XmlReader.Create(new StringReader(ResourceManager.getStringResource("res/lang/" + language + ".xml")))) {
                String key = "";
                while (reader.Read()) {
                    switch (reader.NodeType) {
                        case XmlNodeType.Element:
                            // Each element's name attribute becomes the key for the text that
                            // follows it. An element without that attribute yields a null key.
                            key = reader.GetAttribute("name");
                            break;
                        case XmlNodeType.Text:
                            // A literal backslash-n in the file becomes a line break. A name that
                            // appears twice, or one that is already loaded, makes Dictionary.Add
                            // throw.
                            strings.Add(key, reader.Value.Replace("\\n","\n"));
                            break;
                    }
                }
            }
        }

        public static String getString(String res) {
            String result = "";
            try {
                // A missing or null key is caught here, so the result stays "".
                result = strings[res];
            } catch {
            }
            return result;
        }

        public static void clear() {
            strings.Clear();
        }

        public static String getResourceString(String res) {
            // The ResourceDictionary indexer gives null for a missing key, and null or any
            // non-string value returns "".
            object rv = CurrentSensorInterface.dict[res];
            if (rv is String) {
                return (String)rv;
            } else {
                return "";
            }
        }
    }
}
