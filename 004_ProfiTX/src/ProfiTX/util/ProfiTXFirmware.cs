/*
 * Installs a firmware package onto the transmitter's drive and reports what it is doing through
 * two events. hfUpdateAction reads the package's update.ini to decide how the RF firmware option
 * is offered for a given RF version. The caller then sets the copy flags and the language, and
 * install copies the main image, optionally the RF firmware found by searchHFFirmware, and each
 * selected announcement language. setProgress and setAction update Progress and Action and raise
 * ProgressChanged and ActionChanged, so a page can follow along. Progress goes to 25 before the
 * image copy and 50 after the firmware, then rises through the audio share, and ends at 100.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;

namespace ProfiTX.util
{
    /// <summary>
    /// One firmware package (a folder under app_dir\profi_tx) and its installation on the
    /// transmitter drive, for the firmware page. Action is a resource key, ActionDetail the
    /// "(n/total)" that follows it.
    /// </summary>
    class ProfiTXFirmware
    {
        public event EventHandler ActionChanged;
        public event EventHandler ProgressChanged;

        /// <summary>
        /// diskPath is the update package folder and profiPath the device drive.
        /// </summary>
        public ProfiTXFirmware(string version, string diskPath, string profiPath)
        {
            this.version = version;
            this.diskPath = diskPath;
            this.profiPath = profiPath;
        }

        /// <summary>
        /// The action ("force-install", "select", "unselect") of the first update.ini [HF-UPDATE]
        /// rule that matches the transmitter's RF version, or "" when none does or the file
        /// cannot be read.
        /// </summary>
        public string hfUpdateAction(string hfVersion)
        {
            // Any parse or read error, such as a non-numeric version in a rule, ends the search
            // and yields "", the same result as no match.
            try
            {
                // Scaled by 100 to give an integer, so "1.05" becomes 105.
                int hfVersionCurrent = (int)(Convert.ToDouble(hfVersion, CultureInfo.InvariantCulture) * 100);

                String updateIni = Path.Combine(diskPath, "update.ini");
                if (File.Exists(updateIni))
                {
                    String[] updateIniLines = System.IO.File.ReadAllLines(updateIni, ProfiTXModelfile.ANSI);
                    bool section = true;
                    foreach (String line in updateIniLines)
                    {
                        String lineTrim = line.Trim();

                        if (lineTrim.StartsWith("["))
                        {
                            String part = lineTrim.Trim(new char[] { '[', ']' });
                            // section is false only inside [HF-UPDATE]. It starts true, so lines
                            // before any header are ignored, and every later header switches it on
                            // or off.
                            section = part.ToUpper() != "HF-UPDATE";
                        }
                        else if (lineTrim != "" && !section)
                        {
                            // A rule has either two fields, "condition action", or four, "from -
                            // to action"; any other field count never matches. For example, with
                            // hfVersion "1.5" (150), the rule "1.00 - 2.00 select" gives 100 ≤ 150
                            // ≤ 200 and returns "select".
                            String[] lineParts = lineTrim.Trim().Split();

                            bool match = false;
                            if (lineParts.Length == 2)
                            {
                                if (lineParts[0] == "*")
                                {
                                    match = true;
                                }
                                else if (lineParts[0].StartsWith(">"))
                                {
                                    int vers = (int)(Convert.ToDouble(lineParts[0].Substring(1), CultureInfo.InvariantCulture) * 100);
                                    if (hfVersionCurrent > vers)
                                    {
                                        match = true;
                                    }
                                }
                                else if (lineParts[0].StartsWith("<"))
                                {
                                    int vers = (int)(Convert.ToDouble(lineParts[0].Substring(1), CultureInfo.InvariantCulture) * 100);
                                    if (hfVersionCurrent < vers)
                                    {
                                        match = true;
                                    }
                                }
                                else
                                {
                                    // A bare version matches only when both values scale to the
                                    // same integer. Identical strings always do, since both sides
                                    // go through the same conversion.
                                    int vers = (int)(Convert.ToDouble(lineParts[0], CultureInfo.InvariantCulture) * 100);
                                    if (hfVersionCurrent == vers)
                                    {
                                        match = true;
                                    }
                                }
                            }
                            else if (lineParts.Length == 4 && lineParts[1] == "-")
                            {
                                int ver1 = (int)(Convert.ToDouble(lineParts[0], CultureInfo.InvariantCulture) * 100);
                                int ver2 = (int)(Convert.ToDouble(lineParts[2], CultureInfo.InvariantCulture) * 100);

                                if (hfVersionCurrent >= ver1 && hfVersionCurrent <= ver2)
                                {
                                    match = true;
                                }
                            }

                            if (match)
                            {
                                // The last field is the action, returned in lower case. The first
                                // matching rule wins, and later rules are not read.
                                return lineParts[lineParts.Length -1].ToLower();
                            }
                        }
                    }
                }
            }
            catch
            {
            }
            return "";
        }

        /// <summary>
        /// Copies the firmware image, the RF firmware and the chosen announcements to the drive,
        /// then deletes Device.ini. Throws on failure.
        /// </summary>
        public void install()
        {
            // copy new firmware
            setAction("FIRMWAREUPDATE_ACTION_COPY_FIRMWARE");

            string updateDir = Path.Combine(profiPath, "UPDATE");
            Directory.CreateDirectory(updateDir);

            // For example, version "1.23" with firmwareLanguage "E" gives "PTX123E.BIN". The file
            // is read from the package and written under the same name in UPDATE on the drive.
            string sourceFile = "PTX" + version.Replace(".", "") + firmwareLanguage + ".BIN";
            string origin = Path.Combine(diskPath, sourceFile);
            string target = Path.Combine(updateDir, sourceFile);

            setProgress(25);

            // This overwrites an image of the same name. A missing source file throws and stops
            // the install before any audio is touched.
            File.Copy(origin, target, true);

            // HF-Firmware Update
            if (copyHFFirmware)
            {
                if (searchHFFirmware() != "")
                {
                    // searchHFFirmware returns the name in upper case, so the copy in UPDATE gets
                    // an upper-case name.
                    String hfFirmware = searchHFFirmware();
                    origin = Path.Combine(diskPath, hfFirmware);
                    target = Path.Combine(updateDir, hfFirmware);

                    File.Copy(origin, target, true);
                }
            }

            // copy audio files
            setProgress(50);

            int copyTotal = ((copyAudioGerman) ? 1 : 0) + ((copyAudioEnglish) ? 1 : 0) + ((copyAudioFrench) ? 1 : 0);

            int progressAll = 50;

            if (copyTotal > 0)
            {
                // Integer division: one language gets 50, two get 25 each, and three get 16 each.
                // With three, progress reaches 98 before the final setProgress(100).
                progressAll = 50 / copyTotal;
            }

            // copy german audio
            if (copyAudioGerman == true)
                copyAudio("DE", "GERMAN", progressAll);

            // copy english audio
            if (copyAudioEnglish == true)
                copyAudio("EN", "ENGLISH", progressAll);

            // copy french audio
            if (copyAudioFrench == true)
                copyAudio("FR", "FRENCH", progressAll);

            // PROFI-TX to user screen
            if(File.Exists(Path.Combine(profiPath, "Device.ini")) == true)
            {
                // This runs after all copies, so Device.ini is removed only when every earlier
                // step succeeded.
                File.Delete(Path.Combine(profiPath, "Device.ini"));
            }

            setProgress(100);
            setAction("FIRMWAREUPDATE_SUCCESS");
        }

        /// <summary>
        /// Copies the package's announcements for language (its .wav and .ndx files) to
        /// its folder under AUDIO; name is the language in the action keys.
        /// </summary>
        private void copyAudio(string language, string name, int progressAll)
        {
            // The progress at entry is this language's base; the handler adds its share on top.
            int startProgress = getProgress();

            setAction("FIRMWAREUPDATE_ACTION_COPY_" + name);

            string origin = Path.Combine(diskPath, language);
            string target = Path.Combine(profiPath, "AUDIO", language);

            DirectoryCopy dc = new DirectoryCopy(origin, target, true);

            dc.fileExtensionOK.Add(".wav");
            dc.fileExtensionOK.Add(".ndx");

            // The count uses the same filter as the copy, so fileCountAll equals the number of
            // FileCopied events. With zero files the handler never runs, so the division below
            // never sees a zero count.
            int fileCountAll = dc.getFileCount();
            int fileCount = 0;

            dc.FileCopied += delegate(object obj, EventArgs args)
            {
                fileCount++;
                // For example, with base 50, share 25 and 40 files, progress after 10 files is 50
                // + (int)(0.25 × 25) = 56.
                setProgress(startProgress + (int)(((double)fileCount / (double)fileCountAll) * progressAll));
                setAction("FIRMWAREUPDATE_ACTION_COPY_" + name, " (" + fileCount + "/" + fileCountAll + ")");
            };

            dc.copy();

            // Sets the exact end of this language's share, since truncation in the handler can
            // fall short of it.
            setProgress(startProgress + progressAll);
        }

        public String searchHFFirmware()
        {
            String hf = "";

            String[] files = Directory.GetFiles(diskPath);
            foreach (String item in files)
            {
                String file = Path.GetFileName(item).ToUpper();

                // The name is compared in upper case, so case does not matter. With several
                // matches, the first one Directory.GetFiles returns is taken, and that order is
                // not fixed.
                if (file.StartsWith("PTX") && file.EndsWith("RF.HEX"))
                {
                    hf = file;
                    break;
                }
            }

            return hf;
        }

        public string firmwareLanguage { get; set; }
        public bool copyHFFirmware { get; set; }
        public bool copyAudioGerman { get; set; }
        public bool copyAudioEnglish { get; set; }
        public bool copyAudioFrench { get; set; }
        public int Progress { get; private set; }
        public string Action { get; private set; }
        public string ActionDetail { get; private set; }

        private string version;
        private string diskPath;
        private string profiPath;

        private void setProgress(int progress)
        {
            Progress = progress;
            if (ProgressChanged != null)
                ProgressChanged(this, EventArgs.Empty);
        }

        private int getProgress()
        {
            return Progress;
        }

        private void setAction(string key, string detail = "")
        {
            Action = key;
            ActionDetail = detail;
            if (ActionChanged != null)
                ActionChanged(this, EventArgs.Empty);
        }
    }
}
