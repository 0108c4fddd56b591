/*
 * Reads a UTF-8 text file of "key: value" lines into a dictionary and returns values by key. A
 * missing key gives an empty string or a given default, and a missing file gives an empty set.
 */
using System;
using System.IO;
using System.Collections.Generic;

namespace Ixridor_Dispatcher.util
{
    public class FirmwareInfoFile
    {
        private Dictionary<String, String> data = new Dictionary<string, string>();

        public FirmwareInfoFile(String file)
        {
            if(File.Exists(file) == true)
            {
                foreach(String line in File.ReadAllLines(file, System.Text.Encoding.UTF8)) {
                    
                    int pos = line.IndexOf(':');
                    // Lines without a colon, or starting with one, are skipped. A repeated key
                    // throws from Dictionary.Add.
                    if (pos > 0)
                    {
                        String key = line.Substring(0, pos);
                        // Skips the colon and one following character. For "name: x" the value is
                        // "x"; for "name:" Math.Min gives an empty value.
                        String value = line.Substring(Math.Min(pos + 2, line.Length));
                        this.data.Add(key, value);
                    }
                }
            }

        }

        public String get(String key)
        {

            return this.get(key, "");
        }

        public String get(String key, String defaultValue)
        {
            if (this.data.ContainsKey(key) == false)
            {
                return defaultValue;
            }
            return this.data[key];
        }


    }

}
