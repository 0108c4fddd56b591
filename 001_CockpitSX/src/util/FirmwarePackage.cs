namespace CockpitSX.util
{
    using ICSharpCode.SharpZipLib.Zip;
    using System;
    using System.IO;
    using System.Linq;
    using System.Text;

    /// <summary>
    /// The drive-side work of a firmware install: a package zip of app_dir\cockpit_sx\&lt;version&gt;
    /// is extracted to the drive root, its info.ini gives the notes for a locale, and Device.ini at
    /// the drive root names the radio and its version.
    /// </summary>
    public class FirmwarePackage
    {
        /// <summary>
        /// Makes two passes over the archive. The first counts file entries so the second can
        /// report progress as a percentage.
        /// </summary>
        public static void extract(String filename, String targetpath, Action<int> setProgress)
        {
            int count = 0;
            using (ZipInputStream zis = new ZipInputStream(new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
            {
                ZipEntry item;
                while ((item = zis.GetNextEntry()) != null)
                {
                    if (item.IsFile)
                        count++;
                }
            }

            using (ZipInputStream zis = new ZipInputStream(new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
            {
                ZipEntry item;
                int current = 0;
                while ((item = zis.GetNextEntry()) != null)
                {
                    if (item.IsFile)
                    {
                        // Taken before copying, so it reflects the entry's size and can cut off the
                        // unused tail of the buffer.
                        int size = (int)zis.Length;

                        String targetfile = resolveEntryPath(targetpath, item.Name);
                        MemoryStream memstream = new MemoryStream();
                        zis.CopyTo(memstream);
                        memstream.Flush();

                        Directory.CreateDirectory(Path.GetDirectoryName(targetfile));

                        // GetBuffer can return an array larger than the data written, so it is trimmed
                        // to the entry size.
                        byte[] buf = memstream.GetBuffer();
                        if (buf.Length > size)
                            buf = buf.Take(size).ToArray();

                        File.WriteAllBytes(targetfile, buf);

                        memstream.Close();

                        current++;
                        if (count > 0)
                            setProgress((int)(100d / count * current));
                    }
                }
            }
        }

        /// <summary>
        /// Resolves an entry name under targetpath and rejects any name that would land outside it,
        /// such as one containing "..".
        /// </summary>
        private static String resolveEntryPath(String targetpath, String entryName)
        {
            String basePath = Path.GetFullPath(String.IsNullOrEmpty(targetpath) ? "." : targetpath);
            // The trailing separator stops a sibling folder like "X:\dir2" from passing a prefix
            // check against "X:\dir".
            if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
                basePath += Path.DirectorySeparatorChar;

            String fullPath = Path.GetFullPath(Path.Combine(basePath, entryName));
            if (!fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
                throw new IOException("Archive entry outside target folder: " + entryName);

            return fullPath;
        }

        /// <summary>
        /// info.ini is read as sections headed by [lang]. Only lines under the section that
        /// matches the locale, ignoring case, are returned; "" when there are none or no file.
        /// The file is ANSI (code page 1252).
        /// </summary>
        public static String readInfo(String firmwarePath, String language)
        {
            String info_file = Path.Combine(firmwarePath, "info.ini");
            String text = "\n";
            if (System.IO.File.Exists(info_file))
            {
                String[] lines = File.ReadAllLines(info_file, Encoding.GetEncoding(1252));
                // Lines that come before any [section] header count as visible.
                bool show = true;

                foreach (String line in lines)
                {
                    String val = line.Trim();

                    if (val.StartsWith("["))
                    {
                        String lang = val.Trim(new char[] { '[', ']' });
                        show = (lang.ToUpper() != language.ToUpper()) ? false : true;
                    }
                    else if (val != "" && (show == true))
                    {
                        text = text + val + "\n";
                    }
                }
            }
            // The leading newline and any trailing one are trimmed, so a section with no lines
            // leaves the text empty.
            return text.Trim();
        }

        /// <summary>
        /// Device.ini is overwritten with two CRLF-separated lines: the device name, then the
        /// version.
        /// </summary>
        public static void writeDeviceIni(String rootDrive, String device, String version)
        {
            System.IO.File.WriteAllText(Path.Combine(rootDrive, "Device.ini"), device + "\r\n" + version);
        }

        /// <summary>
        /// Only a file of exactly two lines is accepted: line one is the device name, line two the
        /// software version. Null for a missing, unreadable or malformed file.
        /// </summary>
        public static String[] readDeviceIni(String rootDrive)
        {
            if(Directory.Exists(rootDrive) && File.Exists(Path.Combine(rootDrive, "Device.ini")))
            {
                try
                {
                    String[] formatVersions = File.ReadAllLines(Path.Combine(rootDrive, "Device.ini"));
                    if (formatVersions.Count() == 2)
                    {
                        return new String[] { formatVersions[0].Trim(), formatVersions[1].Trim() };
                    }
                }
                catch
                {
                }
            }
            return null;
        }
    }
}
