/*
 * Saves a SetupMessage as a zip holding its raw buffer, a key=value text dump and device
 * information, and rebuilds one from such a zip. Loading reads only the text entry and applies
 * each pair through ReflectionHelper.setAttribute, using dotted field paths as keys. It then
 * compares the applied keys with the paths of a fresh SetupMessage and fills gaps from
 * ConfigurationDefaultValues. The outcome of a load is reported through the public fields, which
 * callers read after loadFromFile returns.
 */
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System.Linq;
using MSBExpert.communication;
using ICSharpCode.SharpZipLib.Zip;

namespace MSBExpert.util {
    public class ConfigHelper {
        /// <summary>
        /// Keys from the file that were applied successfully; replaced on each load that finds a
        /// text entry.
        /// </summary>
        public Dictionary<String, Int64> loadedValues;
        public int loadresult;
        /// <summary>
        /// Incremented for every rejected key and every missing key without a usable default; it is
        /// not reset between loads, so it accumulates on one instance.
        /// </summary>
        public int errorcount = 0;
        /// <summary>
        /// missingKeys are expected paths absent from the file, unknownKeys are applied keys not
        /// among the expected paths, errorKeysSetValue are file keys setAttribute rejected,
        /// errorKeysSetMissingDefault are missing keys that could not be defaulted.
        /// </summary>
        public List<String> missingKeys, unknownKeys, errorKeysSetValue, errorKeysSetMissingDefault;

        /// <summary>
        /// Throws if any default cannot be applied, so the returned message always has every
        /// default key set.
        /// </summary>
        public static SetupMessage getDefaultConfig() {
            SetupMessage config = new SetupMessage();
            Dictionary<String, Int64> defaults = ConfigurationDefaultValues.getDefaults();
            foreach (String attribute in defaults.Keys) {
                if (!ReflectionHelper.setAttribute(attribute, defaults[attribute], config)) {
                    throw new Exception("Error setting defaultvalue");
                }
            }
            return config;
        }

        public static void saveToFile(String filename, SetupMessage config, String version, String device) {
            Dictionary<String, Int64> analyze = ReflectionHelper.analyse("", config);
            // The text dump omits version, matching loadFromFile, which skips all version keys.
            analyze.Remove("version");
            ZipOutputStream zOut = new ZipOutputStream(File.Create(filename));
            // Keeps plain zip headers without Zip64 extensions, so readers that lack Zip64 support
            // can open the file.
            zOut.UseZip64 = UseZip64.Off;

            ZipEntry binfile = new ZipEntry("Configuration.bin");
            binfile.DateTime = System.DateTime.Now;
            zOut.PutNextEntry(binfile);
            // Writes exactly SetupMessage.getSize() bytes of the message buffer.
            zOut.Write(config.getBuffer(), 0, SetupMessage.getSize());

            ZipEntry textfile = new ZipEntry("Configuration.txt");
            textfile.DateTime = System.DateTime.Now;
            zOut.PutNextEntry(textfile);

            ASCIIEncoding encoding = new ASCIIEncoding();
            byte[] data = encoding.GetBytes(generateTextConfig(analyze));
            zOut.Write(data, 0, data.Length);

            ZipEntry deviceinfofile = new ZipEntry("DeviceInfo.txt");
            string deviceinfo = "MSB Expert Device Information\r\n";
            deviceinfo += "Device: " + device + "\r\n";
            deviceinfo += "Version: " + version + "\r\n";
            deviceinfofile.DateTime = System.DateTime.Now;
            zOut.PutNextEntry(deviceinfofile);

            byte[] data2 = encoding.GetBytes(deviceinfo);
            zOut.Write(data2, 0, data2.Length);

            zOut.Flush();
            zOut.Close();
        }

        public SetupMessage loadFromFile(String filename) {

            SetupMessage config = null;
            ZipInputStream zInput = new ZipInputStream(File.OpenRead(filename));
            ZipEntry entry;
            string textinfo = null;
            // Every entry is read to its end, but only Configuration.txt is kept; the binary and
            // device info entries are discarded.
            while ((entry = zInput.GetNextEntry()) != null) {
                if (entry.IsFile) {
                    MemoryStream outstream = new MemoryStream();
                    zInput.CopyTo(outstream);
                    outstream.Flush();

                    if (entry.Name == "Configuration.txt") {
                        ASCIIEncoding encoding = new ASCIIEncoding();
                        // GetBuffer can be longer than the written data, so Length bounds the
                        // decoded text.
                        textinfo = encoding.GetString(outstream.GetBuffer(), 0, (int)outstream.Length);
                    }
                    outstream.Close();
                }
            }
            zInput.Close();
            // An archive without Configuration.txt returns null and leaves the report fields
            // untouched.
            if (config == null && textinfo != null) {
                config = new SetupMessage();
                loadedValues = new Dictionary<string, long>(500);
                errorKeysSetValue = new List<string>();
                // Split() with no arguments splits on whitespace, so "a=5\r\nb=7\r\n" yields
                // "a=5", "", "b=7" and so on; empty tokens fail the two-part check below and are
                // skipped.
                foreach (String pair in textinfo.Split()) {
                    String[] pairstring = pair.Split('=');
                    if (pairstring != null && pairstring.Length == 2) {
                        String attribute = pairstring[0];
                        // A value that is not a whole number throws out of this method, and a key
                        // repeated in the file throws on loadedValues.Add.
                        Int64 value = Convert.ToInt64(pairstring[1]);
                        if (attribute != "version" && attribute != "VERSION" && attribute != "system.version") {
                            if (!ReflectionHelper.setAttribute(attribute, value, config)) {
                                errorKeysSetValue.Add(attribute);
                                errorcount++;
                            } else {
                                loadedValues.Add(attribute, value);
                            }
                        }
                    }
                }
                // The paths of a freshly built SetupMessage define the expected key set.
                Dictionary<String, Int64> defaults = ReflectionHelper.analyse("", new SetupMessage());
                missingKeys = defaults.Keys.Except(loadedValues.Keys).ToList();
                unknownKeys = loadedValues.Keys.Except(defaults.Keys).ToList();

                errorKeysSetMissingDefault = new List<string>();
                if (missingKeys.Count > 0) {
                    foreach (String missing in missingKeys) {
                        try {
                            // A key with no default throws KeyNotFoundException, which the catch
                            // records as an error.
                            Int64 defaultvalue = ConfigurationDefaultValues.getDefaults()[missing];
                            if (!ReflectionHelper.setAttribute(missing, defaultvalue, config)) {
                                errorKeysSetMissingDefault.Add(missing);
                                errorcount++;
                            }
                        } catch {
                            errorKeysSetMissingDefault.Add(missing);
                            errorcount++;
                        }
                    }
                }

                loadresult = 2;
            }

            return config;
        }

        /// <summary>
        /// Emits one "key=value\r\n" line per entry in dictionary order, e.g. {"a.b": 5} gives
        /// "a.b=5\r\n".
        /// </summary>
        private static String generateTextConfig(Dictionary<String, Int64> values) {
            String text = "";
            foreach (KeyValuePair<String, Int64> pair in values) {
                text += pair.Key + "=" + pair.Value + "\r\n";
            }
            return text;
        }
    }
}
