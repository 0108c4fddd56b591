/*
 * Builds default configurations and moves a configuration between a SetupMessage and a zip
 * archive. saveToFile writes three entries: the raw message buffer, a name=value text listing
 * taken from the message by reflection, and a short device info text. loadFromFile reads only the
 * text listing back. It sets each pair on a new SetupMessage, fills in keys it lacks from the
 * defaults, and leaves the outcome in this instance's public fields. Those fields therefore only
 * mean something after a load call on the same object.
 */
using CurrentSensor.communication;
using ICSharpCode.SharpZipLib.Zip;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;

namespace CurrentSensor.util
{
    public class ConfigHelper
    {
        // Used for loading a configuration from valueset
        public Dictionary<string, long> loadedValues;       // Holds loaded key-value pairs on CONFIGURATION_LOAD
        /// <summary>
        /// Only the value 2 is set in this class, by loadFromFile when a text listing was found;
        /// otherwise the field keeps whatever it held before.
        /// </summary>
        public int loadresult;                              // Returns the loading result state -1:Error 0:None 1:Loaded 2:LoadedWithUnknownKeys
        /// <summary>
        /// Never reset here, so on one instance it adds up over successive loads.
        /// </summary>
        public int errorcount;                              // Store the errorcount while loading configuration
        public List<string> missingKeys;                    // List of missing keys after reading file
        public List<string> unknownKeys;                    // List of unknown keys after reading file
        public List<string> errorKeysSetValue;              // Couldn't set value on setupmessage given read from file "value" 
        public List<string> errorKeysSetMissingDefault;     // Couldn't set value fof given missing key from defaultconfig

        /**
         * Returns a SetupMessage filled with default values
         * Should be always place 0!!!
         */
        public static SetupMessage getDefaultConfig()
        {
            SetupMessage tmpDefaultConfig = new SetupMessage();
            Dictionary<string, long>.KeyCollection k = ConfigurationDefaultValues.getDefaults().Keys;
            foreach (string s in k)
            {
                // Any default that cannot be set aborts with an exception, unlike the cell-only
                // variant below.
                if (!ReflectionHelper.setAttribute(s, ConfigurationDefaultValues.getDefaults()[s], tmpDefaultConfig))
                {
                    throw new Exception("Error setting defaultvalue");
                }
            }
            return tmpDefaultConfig;
        }

        /**
         * Returns a SetupMessageCellOnly filled with default values
         * Should be always place 0!!!
         */
        public static SetupMessageCellOnly getDefaultConfigCellOnly()
        {
            SetupMessageCellOnly tmpDefaultConfig = new SetupMessageCellOnly();
            Dictionary<string, long>.KeyCollection k = ConfigurationDefaultValues.getDefaults().Keys;
            foreach (string s in k)
            {
                // The result of setAttribute is ignored, so defaults that the cell-only message
                // cannot take are skipped silently.
                ReflectionHelper.setAttribute(s, ConfigurationDefaultValues.getDefaults()[s], tmpDefaultConfig);
            }
            return tmpDefaultConfig;
        }


        /**
         * Writes the current configuration into a file
         * ArcimedesKeys in Assembler format and ReadableKeys in sorted order
         */
        public static void saveToFile(String filename, SetupMessage config, string version, string device)
        {


            // Create a structures of used set ArcimedesKeys
            Dictionary<string, long> valueSet = ReflectionHelper.analyse("", config);   // Extract name|value-pairs from SetupMessage object
            // The version pair is left out of the text listing, and loadFromFile also skips
            // version keys, so they never pass through the text form.
            valueSet.Remove("version");                                                 // Remove the version information from the file

            using (ZipOutputStream configstream = new ZipOutputStream(File.Create(filename)))
            {
                // With Zip64 turned off, the stream writes no Zip64 extensions for these entries.
                configstream.UseZip64 = UseZip64.Off;

                // Add Configuration as binary to archive
                ZipEntry confbin = new ZipEntry("Configuration.bin");
                confbin.DateTime = DateTime.Now;
                configstream.PutNextEntry(confbin);
                // Exactly SetupMessage.getSize() bytes of the buffer are written as the binary
                // image.
                configstream.Write(config.getBuffer(), 0, SetupMessage.getSize());


                // Add Configuration as clear text to archive
                ZipEntry conftxt = new ZipEntry("Configuration.txt");
                conftxt.DateTime = DateTime.Now;
                configstream.PutNextEntry(conftxt);
                ASCIIEncoding asciiEncoding = new ASCIIEncoding();
                // Each pair becomes one ASCII line, for example key a with value 12 gives a=12
                // followed by CR LF.
                byte[] conftxt_bytestream = asciiEncoding.GetBytes(generateTextConfig(valueSet));
                configstream.Write(conftxt_bytestream, 0, conftxt_bytestream.Length);

                // Add DeviceInfo as clear text to archive
                ZipEntry devicetxt = new ZipEntry("DeviceInfo.txt");
                string deviceInfoText = "MSB Expert Device Information" + "\r\n";
                deviceInfoText += "Device: " + device + "\r\n";
                deviceInfoText += "Version: " + version + "\r\n";
                devicetxt.DateTime = DateTime.Now;
                configstream.PutNextEntry(devicetxt);
                byte[] devicetxt_bytestream = asciiEncoding.GetBytes(deviceInfoText);
                configstream.Write(devicetxt_bytestream, 0, devicetxt_bytestream.Length);

                configstream.Flush();
                configstream.Close();
            }
        }

        /**
         * Reads a configuration file and fills the loadedValues struct
         */
        public SetupMessage loadFromFile(String filename)
        {
            SetupMessage tmpSetupMessage = null;



            using (ZipInputStream configstream = new ZipInputStream(File.OpenRead(filename)))
            {

                ZipEntry theEntry;
                string texttspdConfig = null;
                byte[] binTspdConfig = null;

                while ((theEntry = configstream.GetNextEntry()) != null)
                {
                    if (theEntry.IsFile)
                    {
                        // Every file entry is copied fully into memory before its name is checked,
                        // so entries with other names are read and then discarded.
                        MemoryStream entryStream = new MemoryStream();
                        configstream.CopyTo(entryStream);
                        entryStream.Flush();
                        if (theEntry.Name == "Configuration.txt")
                        {
                            ASCIIEncoding asciiEncoding = new ASCIIEncoding();
                            // GetBuffer can return an array longer than the data written, so only
                            // Length bytes are decoded.
                            texttspdConfig = asciiEncoding.GetString(entryStream.GetBuffer(), 0, (int)entryStream.Length);
                        }
                        if (theEntry.Name == "Configuration.bin")
                        {
                            binTspdConfig = (entryStream.GetBuffer().Take((int)entryStream.Length)).ToArray();
                        }
                        entryStream.Close();
                    }
                }

                configstream.Close();
                // Without a Configuration.txt entry the method returns null and leaves
                // loadedValues, loadresult and the key lists as they were.
                if (tmpSetupMessage == null && texttspdConfig != null)
                {
                    tmpSetupMessage = new SetupMessage();
                    loadedValues = new Dictionary<string, long>(500);
                    errorKeysSetValue = new List<string>();
                    // Split with no arguments breaks on any whitespace, so the CR LF ending of
                    // each line yields empty strings. Those have no '=' and are dropped by the
                    // length check below, as is any token holding more than one '='.
                    string[] lines = texttspdConfig.Split();
                    foreach (string l in lines)
                    {
                        string[] line = l.Split('=');
                        if (line != null && line.Length == 2)
                        {
                            string name = line[0];
                            // A value that is not a valid 64-bit integer makes Convert.ToInt64
                            // throw, which ends the load.
                            long value = Convert.ToInt64(line[1]);
                            if (name != "version" && name != "VERSION" && name != "system.version")
                            {
                                if (!ReflectionHelper.setAttribute(name, value, tmpSetupMessage))
                                {
                                    this.errorKeysSetValue.Add(name);
                                    this.errorcount++;
                                }
                                else
                                {
                                    // A key appearing twice in the file makes Add throw on its
                                    // second occurrence, after setAttribute has already applied
                                    // the second value.
                                    loadedValues.Add(name, value);
                                }
                            }
                        }
                    }

                    Dictionary<string, long> reference = ReflectionHelper.analyse("", new SetupMessage());
                    // Keys are compared with a fresh SetupMessage analysed the same way saveToFile
                    // does; for example, if the reference has keys a, b and c and the file set a
                    // and b, missingKeys is c.
                    this.missingKeys = reference.Keys.Except(this.loadedValues.Keys).ToList();
                    // Only keys that setAttribute accepted are in loadedValues, so this lists
                    // accepted keys that analysis of a plain SetupMessage does not report.
                    this.unknownKeys = this.loadedValues.Keys.Except(reference.Keys).ToList();
                    this.errorKeysSetMissingDefault = new List<string>();

                    if (missingKeys.Count > 0)
                    {
                        // Load default config for missing values
                        foreach (string key in missingKeys)
                        {
                            try
                            {
                                // A missing key without a default makes the indexer throw
                                // KeyNotFoundException, which the catch below records the same way
                                // as a failed set.
                                long value = ConfigurationDefaultValues.getDefaults()[key];
                                if (!ReflectionHelper.setAttribute(key, value, tmpSetupMessage))
                                {
                                    this.errorKeysSetMissingDefault.Add(key);
                                    this.errorcount++;
                                }
                            }
                            catch
                            {
                                this.errorKeysSetMissingDefault.Add(key);
                                this.errorcount++;
                            }

                        }
                    }

                    // The result is 2 whether or not errors or unknown keys were found, so callers
                    // must check errorcount and the lists for detail.
                    this.loadresult = 2;
                }
            }
            return tmpSetupMessage;
        }

        /**
         * Helper for generating a Configurationtext
         */
        private static string generateTextConfig(Dictionary<String, long> values)
        {
            // Pairs come out in the dictionary's enumeration order, one per line ending in CR LF.
            String conf = "";
            foreach (KeyValuePair<string, long> kvp in values)
            {
                conf += kvp.Key + "=" + kvp.Value + "\r\n";
            }
            return conf;
        }
    }
}
