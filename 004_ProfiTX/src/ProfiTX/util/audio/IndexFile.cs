/*
 * Reads a list of wave file names from the file Index226.ndx in a given folder, where each name
 * fills a fixed 16-byte ASCII record, and serves the names by position. The constructor only
 * stores the folder. load must run before any lookup, and each call appends to the same list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Windows;
using System.Windows.Controls;

namespace ProfiTX.util.audio
{

    public class IndexFile
    {
        private String rootPath;
        private List<String> wavefileList = new List<String>();

        public IndexFile(string path)
        {
            rootPath = path;
        }

        public void load()
        {
            String indFile = System.IO.Path.Combine(rootPath,"Index226.ndx");
            Byte [] indata = System.IO.File.ReadAllBytes(indFile);

            // Each full 16-byte record becomes one entry; a trailing partial record is ignored.
            for (int i = 0; i + 16 <= indata.Length; i += 16)
            {
                String name = Encoding.ASCII.GetString(indata, i, 16);
                name = name.Trim().Trim('\0');
                wavefileList.Add(name);
            }
        }

        public String getWaveFilename(int index)
        {
            String result = "";
            // Only indices from 1 to Count - 1 return an entry. Any other index, including 0,
            // yields an empty string.
            if ((index > 0) && (index < wavefileList.Count))
                result = wavefileList[index];
            return result;
        }

        public int getWaveFileCount()
        {
            return wavefileList.Count;
        }
    }
}
