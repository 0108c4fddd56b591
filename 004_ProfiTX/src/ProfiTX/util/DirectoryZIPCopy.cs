/*
 * Writes a folder tree into an open ZIP stream that the caller supplies, naming each entry by a
 * target path built from destDirName and the file's name. copy walks the tree recursively, as
 * DirectoryCopy does, but without an extension filter, and raises FileCopied once per file.
 * getFileCount counts every file along the same walk, so it gives the total for progress. The
 * stream is neither finished nor closed here; the caller owns it.
 */
namespace ProfiTX.util
{
    using ICSharpCode.SharpZipLib.Zip;
    using System;
    using System.IO;

    public class DirectoryZIPCopy
    {
        public DirectoryZIPCopy(string sourceDirName, string destDirName, ZipOutputStream zip, bool copySubDirs)
        {
            this.sourceDirName = sourceDirName;
            this.destDirName = destDirName;
            this.copySubDirs = copySubDirs;
            this.zip = zip;
        }

        public void copy()
        {
            this.copy(this.sourceDirName, this.destDirName, this.copySubDirs);
        }

        private void copy(string sourceDirName, string destDirName, bool copySubDirs)
        {
            DirectoryInfo info = new DirectoryInfo(sourceDirName);
            if (!info.Exists)
            {
                throw new DirectoryNotFoundException("Source directory does not exist or could not be found: " + sourceDirName);
            }
            DirectoryInfo[] infoArray = info.GetDirectories();

            FileInfo[] fileInfoArray = info.GetFiles();
            foreach (FileInfo info2 in fileInfoArray)
            {
                // Entry names come from Path.Combine. With destDirName "AUDIO\DE" and file
                // "A.WAV", the entry is "AUDIO\DE\A.WAV", using the platform's separator.
                string fileToZip = Path.Combine(destDirName, info2.Name);
                ZipEntry fileEntry = new ZipEntry(fileToZip);
                // The entry time is the moment of writing, not the source file's own time.
                fileEntry.DateTime = DateTime.Now;
                zip.PutNextEntry(fileEntry);
                // The whole file is read into memory before it is written to the entry.
                byte[] fileData = File.ReadAllBytes(Path.Combine(sourceDirName, info2.Name));
                zip.Write(fileData, 0, fileData.Length);
                if (FileCopied != null)
                {
                    this.FileCopied(this, EventArgs.Empty);
                }
            }
            if (copySubDirs)
            {
                foreach (DirectoryInfo info3 in infoArray)
                {
                    string str2 = Path.Combine(destDirName, info3.Name);
                    // The archive path grows alongside the source path, so the folder structure is
                    // preserved inside the ZIP.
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
            foreach (FileInfo _ in info.GetFiles())
            {
                num++;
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


        private string sourceDirName;
        private string destDirName;
        private bool copySubDirs;
        private ZipOutputStream zip;
        public event EventHandler FileCopied;
    }
}
