/*
 * Saves and loads device configurations through reflection. ReflectionHelper.analyse flattens a
 * configuration object into dotted key to long-value pairs, and ReflectionHelper.setAttribute
 * writes one such pair back. A full configuration is saved as a zip holding the raw binary buffer,
 * a key=value text, device info and servo names. Loading reads back only the text and servo-name
 * entries, builds a fresh Configuration from the text, fills keys absent from the file with
 * defaults and records the outcome in the instance fields. Mode configurations use a plain
 * key=value text file with the same check-and-fill step, and loadAdditionalInfo separately reads a
 * picture, a localized name and description and an assistant text from a zip.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Ixridor_1_3_6.communication.messages;
using ICSharpCode.SharpZipLib.Zip;
using System.IO;
using System.Windows.Media.Imaging;
using System.Windows.Media;

namespace Ixridor_1_3_6.util
{
    class ConfigHelper
    {

        /// <summary>
        /// Results of the last loadFromFile or loadModeFromFile call on this instance, read by
        /// callers after the load returns. errorcount is only incremented or decremented here and
        /// never reset, so it keeps counting across loads on the same instance.
        /// </summary>
        public ServoNamesMessage servoNames;
        public Dictionary<string, long> loadedValues;
        public int loadresult;
        public int errorcount;
        /// <summary>
        /// Keys that a fresh object exposes but the file did not set successfully; each one is then
        /// filled from the defaults.
        /// </summary>
        public List<string> missingKeys;
        /// <summary>
        /// Keys that were set from the file but do not appear in the analysed structure of a
        /// freshly constructed object.
        /// </summary>
        public List<string> unknownKeys;
        /// <summary>
        /// Keys from the file that setAttribute rejected; each one also adds one to errorcount.
        /// </summary>
        public List<string> errorKeysSetValue;
        /// <summary>
        /// Missing keys for which no default could be set, each also counted in errorcount.
        /// </summary>
        public List<string> errorKeysSetMissingDefault;


        /// <summary>
        /// Any key that setAttribute rejects aborts with an exception, so callers never get a
        /// partly filled object.
        /// </summary>
        public static Configuration getDefaultConfig()
        {
            Configuration config = new Configuration();

            Dictionary<string, long> list = ConfigurationDefaultValues.getDefaults();

            foreach (string key in list.Keys)
            {
                bool ok = ReflectionHelper.setAttribute(key, list[key], config);
                if (!ok)
                {
                    throw new Exception("Error setting defaultvalue");
                }
            }

            return config;
        }


        /// <summary>
        /// Writes four zip entries in this order: Configuration.bin, Configuration.txt,
        /// DeviceInfo.txt and ServoNames.txt. The text entry comes from analysing config, so its
        /// keys carry the same dotted names that loadFromFile expects.
        /// </summary>
        public static void saveToFile(string filename, Configuration config, ServoNamesMessage servonames, VersionMessage deviceVersion)
        {
            Dictionary<string, long> analysed = ReflectionHelper.analyse("", config);
            // The version key is left out of the text, so a later load cannot overwrite the
            // version of the object it builds; loadFromFile also skips any version key it reads.
            analysed.Remove("version");

            ZipOutputStream zip = new ZipOutputStream(File.Create(filename));
            // Zip64 extensions are switched off, so the archive uses the classic zip format.
            zip.UseZip64 = UseZip64.Off;

            var entry1 = new ZipEntry("Configuration.bin");
            entry1.DateTime = DateTime.Now;
            zip.PutNextEntry(entry1);

            // Writes exactly Configuration.getSize() bytes of the object's binary buffer.
            zip.Write(config.getBuffer(), 0, Configuration.getSize());


            var entry2 = new ZipEntry("Configuration.txt");
            entry2.DateTime = DateTime.Now;
            zip.PutNextEntry(entry2);

            ASCIIEncoding asciiEncoding = new ASCIIEncoding();
            byte[] configAsText = asciiEncoding.GetBytes(generateTextConfig(analysed));
            zip.Write(configAsText, 0, configAsText.Length);


            var entry3 = new ZipEntry("DeviceInfo.txt");
            entry3.DateTime = DateTime.Now;
            zip.PutNextEntry(entry3);
            string deviceInfo =
                "Ixridor Device Information\r\n" +
                "Device: " + VersionHelper.getDeviceNameString(deviceVersion) + ", " + VersionHelper.getHardwareVersionString(deviceVersion) + "\r\n" +
                "Serial: " + VersionHelper.getDeviceSerialString(deviceVersion) + "\r\n" +
                "Software: " + VersionHelper.getSoftwareVersionString(deviceVersion) + "\r\n";
            
            byte[] deviceInfoText = asciiEncoding.GetBytes(deviceInfo);
            zip.Write(deviceInfoText, 0, deviceInfoText.Length);
            
            var entry4 = new ZipEntry("ServoNames.txt");
            entry4.DateTime = DateTime.Now;
            zip.PutNextEntry(entry4);
            string servoNamesData = "";
            try
            {
                // Reads servoname1 through servoname16 by reflection and writes each one on its
                // own line ending in a line feed, which is the separator loadFromFile splits on.
                // Any exception ends the loop silently, and the entry then holds only the names
                // read so far.
                for (int i = 0; i < 16; i++)
                {
                    ReflectionHelper.ReflectionField rf = ReflectionHelper.getField("servoname" + (i+1), servonames);
                    string val = rf.field.GetValue(rf.instance).ToString();
                    servoNamesData = servoNamesData + val + "\n";

                }

            }
            catch
            {
            }

            // The names are encoded with code page 1252, the same encoding that loadFromFile
            // decodes them with.
            byte[] servoNamesBytes = System.Text.Encoding.GetEncoding(1252).GetBytes(servoNamesData);
            zip.Write(servoNamesBytes, 0, servoNamesBytes.Length);

            zip.Flush();
            zip.Close();
        }


        /// <summary>
        /// Writes a mode configuration as plain key=value lines with no zip container. The object
        /// is analysed with an empty prefix, and loadModeFromFile adds a mode prefix only when it
        /// looks up defaults.
        /// </summary>
        public static void saveToFile(string filename, ModeConfiguration config)
        {
            System.IO.StreamWriter file = new System.IO.StreamWriter(filename);

            Dictionary<string, long> analysed = ReflectionHelper.analyse("", config);
            file.Write(generateTextConfig(analysed));

            file.Flush();
            file.Close();
        }


        /// <summary>
        /// Reads every file entry into memory and keeps the servo-name and text configuration
        /// entries, then builds the result from them. Returns null when the archive has no
        /// Configuration.txt, although servoNames is still filled.
        /// </summary>
        public Configuration loadFromFile(string filename)
        {
            Configuration config = null;

            ZipInputStream zip = new ZipInputStream(File.OpenRead(filename));
            ZipEntry entry;
            string configAsText = null;
            string servoNamesAsText = null;

            while ((entry = zip.GetNextEntry()) != null)
            {
                if (entry.IsFile)
                {
                    MemoryStream streamWriter = new MemoryStream();

                    // GetBuffer may be longer than the copied data, so every decode below is
                    // limited to Length bytes.
                    zip.CopyTo(streamWriter);
                    streamWriter.Flush();

                    if (entry.Name == "ServoNames.txt") servoNamesAsText = System.Text.Encoding.GetEncoding(1252).GetString(streamWriter.GetBuffer(), 0, (int)streamWriter.Length);
                    if (entry.Name == "Configuration.txt") configAsText = new ASCIIEncoding().GetString(streamWriter.GetBuffer(), 0, (int)streamWriter.Length);
                    if (entry.Name == "Configuration.bin") streamWriter.GetBuffer().Take<byte>((int)streamWriter.Length).ToArray<byte>();

                    streamWriter.Close();
                }
            }

            zip.Close();

            //load Servonames
            this.servoNames = new ServoNamesMessage();
            // The servo-name message is stamped with the current version, whatever the file held.
            this.servoNames.version = ServoNamesMessage.VERSION;
            if (servoNamesAsText != null)
            {
                // One name per line, as saveToFile writes them; a name may hold spaces. Fewer than
                // 16 lines throws here.
                string[] names = servoNamesAsText.Split('\n');
                for (int i = 0; i < 16; i++)
                {
                    ReflectionHelper.ReflectionField rf = ReflectionHelper.getField("servoname" + (i + 1), this.servoNames);
                    rf.field.SetValue(rf.instance, names[i]);
                }
            }

            //load config
            if (config == null && configAsText != null)
            {
                config = new Configuration();

                this.loadedValues = new Dictionary<string, long>(500);
                this.errorKeysSetValue = new List<string>();

                // Split() with no arguments splits on any whitespace, so the CR and LF of each
                // line yield empty rows that the Length == 2 check skips. A row with more than one
                // '=' splits into three or more parts and is skipped as well.
                foreach (string row in configAsText.Split())
                {
                    string[] keyvalue = row.Split(new Char[] { '=' });
                    if (keyvalue != null && keyvalue.Length == 2)
                    {
                        string key = keyvalue[0];
                        // A value that is not a valid integer makes Convert.ToInt64 throw, which
                        // ends the whole load.
                        long value = Convert.ToInt64(keyvalue[1]);

                        if (key != "version" && key != "VERSION" && key != "system.version") //never overwrite the version tag of the configuration object. We need to keep the object in sync with the version = overwritten in the write function. 
                        {
                            // Keys without a mode1. to mode4. or system. prefix are treated as
                            // system keys; for example, the row foo=3 is set as system.foo.
                            if (!key.StartsWith("mode1.") && !key.StartsWith("mode2.") && !key.StartsWith("mode3.") && !key.StartsWith("mode4.") && !key.StartsWith("system.")) key = "system." + key;

                            bool ok = ReflectionHelper.setAttribute(key, value, config);

                            if (!ok)
                            {
                                this.errorKeysSetValue.Add(key);
                                this.errorcount++;
                            }
                            else
                            {
                                // Dictionary.Add throws if the same key appears twice after
                                // prefixing; for example, foo=1 and system.foo=2 both map to
                                // system.foo.
                                this.loadedValues.Add(key, value);
                            }
                        }
                    }
                }

                //analyse config structure and check file if all key-values are loaded
                Dictionary<string, long> getStructure = ReflectionHelper.analyse("", new Configuration());
                // The key set of a fresh Configuration is the reference a complete file must
                // match. Its version key is dropped for the same reason as on save, and the result
                // gets Configuration.VERSION instead of a value from the file.
                getStructure.Remove("version");
                config.version = Configuration.VERSION;

                // These are set differences in both directions: a reference set {a, b} with loaded
                // keys {b, c} gives missingKeys [a] and unknownKeys [c].
                this.missingKeys = getStructure.Keys.Except(this.loadedValues.Keys).ToList();
                this.unknownKeys = this.loadedValues.Keys.Except(getStructure.Keys).ToList();

                this.errorKeysSetMissingDefault = new List<string>();
                if (this.missingKeys.Count > 0)
                {
                    //load default values for missing key
                    foreach (string key in this.missingKeys)
                    {
                        try
                        {
                            // A missing key with no entry in the defaults makes the indexer throw.
                            // The catch records it the same way as a rejected set, so the load
                            // continues.
                            long v = ConfigurationDefaultValues.getDefaults()[key];
                            bool k = ReflectionHelper.setAttribute(key, v, config);
                            if (!k)
                            {
                                this.errorKeysSetMissingDefault.Add(key);
                                errorcount++;
                            }
                        }
                        catch
                        {
                            this.errorKeysSetMissingDefault.Add(key);
                            errorcount++;
                        }
                    }
                }
                // system.version, which the parse loop never sets, is taken out of missingKeys,
                // and one is subtracted from errorcount.
                if (this.missingKeys.Contains("system.version"))
                {
                    this.missingKeys.Remove("system.version");
                    this.errorcount--;
                }

                // loadresult is set only on this path; when no text entry was found, it keeps its
                // previous value.
                loadresult = 2;

            }

            return config;
        }

        /// <summary>
        /// Loads a file written by the ModeConfiguration overload of saveToFile, setting keys
        /// exactly as written. modePrefix is used only to find defaults: with modePrefix mode1., a
        /// missing key x takes the default stored under mode1.x.
        /// </summary>
        public ModeConfiguration loadModeFromFile(string filename, string modePrefix)
        {
            ModeConfiguration config = new ModeConfiguration();

            this.loadedValues = new Dictionary<string, long>();
            this.errorKeysSetValue = new List<string>();

            // ReadAllLines strips the line endings, so each row is one candidate key=value pair;
            // rows that do not split into exactly two parts are skipped.
            foreach (string row in System.IO.File.ReadAllLines(filename))
            {
                string[] keyvalue = row.Split(new Char[] { '=' });
                if (keyvalue != null && keyvalue.Length == 2)
                {
                    string key = keyvalue[0];
                    long value = Convert.ToInt64(keyvalue[1]);

                    bool ok = ReflectionHelper.setAttribute(key, value, config);

                    if (!ok)
                    {
                        this.errorKeysSetValue.Add(key);
                        this.errorcount++;
                    }
                    else
                    {
                        this.loadedValues.Add(key, value);
                    }
                }
            }

            //analyse config structure and check file if all key-values are loaded
            Dictionary<string, long> getStructure = ReflectionHelper.analyse("", new ModeConfiguration());
            this.missingKeys = getStructure.Keys.Except(this.loadedValues.Keys).ToList();
            this.unknownKeys = this.loadedValues.Keys.Except(getStructure.Keys).ToList();

            this.errorKeysSetMissingDefault = new List<string>();
            if (this.missingKeys.Count > 0)
            {
                //load default values for missing key
                foreach (string key in this.missingKeys)
                {
                    // There is no try here, so a missing key without a default under modePrefix +
                    // key throws KeyNotFoundException out of the method.
                    bool k = ReflectionHelper.setAttribute(key, ConfigurationDefaultValues.getDefaults()[modePrefix + key], config);
                    if (!k)
                    {
                        this.errorKeysSetMissingDefault.Add(key);
                        errorcount++;
                    }
                }
            }

            loadresult = 2;

            return config;
        }



        /// <summary>
        /// Extra content read by loadAdditionalInfo. The strings start empty, so an absent entry
        /// leaves empty text rather than null, while picture stays null.
        /// </summary>
        public class AdditionalInfo
        {
            public ImageSource picture;
            public string name = "";
            public string description = "";
            public string assistantInfo = "";
        }


        /// <summary>
        /// Joins the pairs as key=value lines ending in CR LF, in the dictionary's enumeration
        /// order; for example, {system.a: 3} becomes system.a=3 followed by CR LF. An empty
        /// dictionary gives an empty string.
        /// </summary>
        private static string generateTextConfig(Dictionary<string, long> values)
        {
            string data = "";
            foreach (KeyValuePair<string, long> kv in values)
            {
                data = data + kv.Key + "=" + kv.Value + "\r\n";
            }

            return data;
        }



        /// <summary>
        /// Scans every zip entry and matches names case-insensitively by upper-casing both sides:
        /// for language de the entry sought is DE.TXT, so de.txt matches too. Text entries are
        /// decoded with Encoding.Default rather than a fixed code page.
        /// </summary>
        public static AdditionalInfo loadAdditionalInfo(string filename, string language)
        {
            AdditionalInfo info = new AdditionalInfo();

            ZipInputStream zip = new ZipInputStream(File.OpenRead(filename));
            ZipEntry entry;
            byte[] picture = null;
            string description = null;
            string assistant = null;

            while ((entry = zip.GetNextEntry()) != null)
            {
                if (entry.IsFile)
                {
                    MemoryStream streamWriter = new MemoryStream();

                    zip.CopyTo(streamWriter);
                    streamWriter.Flush();

                    if (entry.Name.ToUpper() == (language + ".txt").ToUpper())
                    {
                        description = Encoding.Default.GetString(streamWriter.GetBuffer(), 0, (int)streamWriter.Length);
                    }
                    if (entry.Name.ToUpper() == "assistant.ini".ToUpper())
                    {
                        assistant = Encoding.Default.GetString(streamWriter.GetBuffer(), 0, (int)streamWriter.Length);
                    }
                    // PICTURE.JPG and PICTURE.PNG fill the same variable, so if both exist, the
                    // one later in the archive wins.
                    if (entry.Name.ToUpper() == "PICTURE.JPG")
                    {
                        picture = streamWriter.GetBuffer().Take<byte>((int)streamWriter.Length).ToArray<byte>();
                    }
                    if (entry.Name.ToUpper() == "PICTURE.PNG")
                    {
                        picture = streamWriter.GetBuffer().Take<byte>((int)streamWriter.Length).ToArray<byte>();
                    }

                    streamWriter.Close();
                }
            }

            zip.Close();

            //load picture
            if (picture != null)
            {
                // The image is decoded from an in-memory copy of the bytes, because the zip stream
                // is already closed by this point.
                BitmapImage bitmap = new BitmapImage();
                MemoryStream stream = new MemoryStream(picture);
                bitmap.BeginInit();
                bitmap.StreamSource = stream;
                bitmap.EndInit();
                info.picture = bitmap;
            }

            //laod description
            if (description != null)
            {

                using (var reader = new StringReader(description))
                {
                    string line;
                    bool first = false;
                    // The first line, trimmed, becomes the name, and every later line is appended
                    // to description with a line feed. A one-line file leaves description empty,
                    // and the trailing line feed is trimmed off before returning.
                    while ((line = reader.ReadLine()) != null)
                    {
                        if (!first)
                        {
                            info.name = line.Trim();
                            first = true;
                        }
                        else
                        {
                            info.description = info.description + line + "\n";
                        }
                    }
                }


            }

            //laod assistant
            if (assistant != null)
            {
                // assistant.ini is stored as unparsed text.
                info.assistantInfo = assistant;
            }

            //at end -> cleanup
            info.description = info.description.Trim();

            return info;
        }




    }
}
