/*
 * Reads a text file of key: value lines into a dictionary and looks values up by key, with a
 * fallback default.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Ixridor_1_3_6.util
{
    public class FirmwareInfoFile
    {
        private Dictionary<string, string> data = new Dictionary<string, string>();


        public FirmwareInfoFile(string file)
        {
            // A missing file is not an error; the object then holds no keys, and every get returns
            // its default.
            if (File.Exists(file))
            {
                string[] lines = File.ReadAllLines(file, Encoding.UTF8);
                foreach (string line in lines)
                {
                    // Only the first colon separates key from value, so Version: 1.2:3 gives key
                    // Version and value 1.2:3. Lines with no colon, or starting with one, are
                    // skipped.
                    int pos = line.IndexOf(':');
                    if (pos > 0)
                    {
                        string key = line.Substring(0, pos);
                        // Two characters after the colon are skipped, assuming a single space;
                        // "key:" at the end of a line yields an empty value.
                        string value = line.Length >= pos + 2 ? line.Substring(pos + 2) : "";
                        // Add throws if a key appears twice in the file.
                        this.data.Add(key, value);
                    }
                }
            }
        }


        public string get(string key)
        {
            return get(key, "");
        }


        public string get(string key, string defaultValue)
        {
            if (!data.ContainsKey(key))
            {
                return defaultValue;
            }

            return data[key];
        }



    }
}
