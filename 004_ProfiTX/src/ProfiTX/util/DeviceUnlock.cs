/*
 * Recursively clears read-only flags under a directory, handling subdirectories before the
 * directory's own files, and deletes every desktop.ini file it finds. Errors from listing or
 * changing attributes propagate; only failed deletions are ignored.
 */
using System.IO;

namespace ProfiTX.util
{
    public class DeviceUnlock
    {

        public static void unlockDir(string dir)
        {
            //remove readonly attribute from directory
            DirectoryInfo diSource = new DirectoryInfo(dir);
            if ((diSource.Attributes & FileAttributes.ReadOnly) != 0)
            {
                diSource.Attributes &= ~FileAttributes.ReadOnly;
            }

            string[] dirs = Directory.GetDirectories(dir);
            foreach (string d in dirs)
                unlockDir(d);


            string[] files = Directory.GetFiles(dir);
            foreach (string f in files)
            {
                //remove readonly attribute from file
                if ((File.GetAttributes(f) & FileAttributes.ReadOnly) != 0)
                {
                    // Normal replaces all attributes, so hidden and system flags are removed too.
                    File.SetAttributes(f, FileAttributes.Normal);
                }

                // The match is on the whole lowercased path, so a file inside a folder whose name
                // contains desktop.ini also matches.
                if (f.ToLower().Contains("desktop.ini"))
                {
                    try
                    {
                        // Reset again here for desktop.ini files that were hidden or system but
                        // not read-only, since the earlier reset skipped those.
                        File.SetAttributes(f, FileAttributes.Normal);
                        File.Delete(f);
                    }
                    catch (System.Exception) { }
                }
            }
        }
    }
}
