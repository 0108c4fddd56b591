/*
 * Mirrors a source folder into a target folder file by file, and optionally into every subfolder.
 * The public copy and getFileCount both start from the constructor's paths and recurse through
 * private overloads that walk the tree the same way and apply the same extension filter. As a
 * result, the count equals the number of FileCopied events that a copy raises. Callers fill
 * fileExtensionOK before either call, then use the count and the event to drive a progress
 * display.
 */
namespace ProfiTX.util
{
    using System;
    using System.Collections.Generic;
    using System.IO;

    /// <summary>
    /// Copies a folder tree, creating target folders and overwriting existing files. When
    /// fileExtensionOK holds extensions, only files with one of them are copied and counted.
    /// </summary>
    public class DirectoryCopy
    {
        public DirectoryCopy(string sourceDirName, string destDirName, bool copySubDirs)
        {
            this.sourceDirName = sourceDirName;
            this.destDirName = destDirName;
            this.copySubDirs = copySubDirs;
        }

        public void copy()
        {
            this.copy(this.sourceDirName, this.destDirName, this.copySubDirs);
        }

        private void copy(string sourceDirName, string destDirName, bool copySubDirs)
        {
            DirectoryInfo info = new DirectoryInfo(sourceDirName);
            // A missing source throws before any target folder is created.
            if (!info.Exists)
            {
                throw new DirectoryNotFoundException("Source directory does not exist or could not be found: " + sourceDirName);
            }
            DirectoryInfo[] infoArray = info.GetDirectories();
            if (!Directory.Exists(destDirName))
            {
                // The target folder is created at each level reached. With copySubDirs, every
                // subfolder therefore appears in the target even when it holds no matching file.
                Directory.CreateDirectory(destDirName);
            }
            FileInfo[] fileInfoArray = info.GetFiles();
            foreach (FileInfo info2 in fileInfoArray)
            {
                if (!isExtensionOK(info2)) continue;
                string destFileName = Path.Combine(destDirName, info2.Name);
                // Passing true overwrites a file of the same name. A target file that has no
                // counterpart in the source is left in place.
                info2.CopyTo(destFileName, true);
                if (FileCopied != null)
                {
                    // Raised once per copied file, after the copy. Filtered-out files raise
                    // nothing.
                    this.FileCopied(this, EventArgs.Empty);
                }
            }
            if (copySubDirs)
            {
                foreach (DirectoryInfo info3 in infoArray)
                {
                    string str2 = Path.Combine(destDirName, info3.Name);
                    // Recursion passes the source subfolder's full path with the matching target
                    // path, so source\A\B maps to dest\A\B.
                    this.copy(info3.FullName, str2, copySubDirs);
                }
            }
        }

        public int getFileCount()
        {
            return this.getFileCount(this.sourceDirName, this.copySubDirs);
        }

        private int getFileCount(string sourceDirName, bool copySubDirs)
        {
            int num = 0;
            DirectoryInfo info = new DirectoryInfo(sourceDirName);
            if (!info.Exists)
            {
                throw new DirectoryNotFoundException("Source directory does not exist or could not be found: " + sourceDirName);
            }
            foreach (FileInfo file in info.GetFiles())
            {
                if (isExtensionOK(file)) num++;
            }
            if (copySubDirs)
            {
                DirectoryInfo[] infoArray = info.GetDirectories();
                foreach (DirectoryInfo info2 in infoArray)
                {
                    num += this.getFileCount(info2.FullName, copySubDirs);
                }
            }
            return num;
        }


        private bool isExtensionOK(FileInfo file)
        {
            // An empty list accepts every file. FileInfo.Extension includes the dot, so "X.WAV"
            // gives ".WAV", which matches ".wav" here without regard to case. A file with no
            // extension has "" and passes only when the list is empty.
            return fileExtensionOK.Count == 0 || fileExtensionOK.Exists(e => string.Equals(e, file.Extension, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Extensions with their dot, e.g. ".wav"; compared without regard to case.
        /// </summary>
        public List<string> fileExtensionOK = new List<string>();
        private string sourceDirName;
        private string destDirName;
        private bool copySubDirs;
        public event EventHandler FileCopied;
    }
}
