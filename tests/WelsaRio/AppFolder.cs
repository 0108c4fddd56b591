using System;
using System.IO;
using Tests.Common;

namespace Tests.WelsaRio
{
    /// <summary>WelsaRio's built output folder: the app folder (app_dir) with the plug-ins and data files.</summary>
    public static class AppFolder
    {
        public static string Path
        {
            get
            {
                // The tests are built in the same configuration as WelsaRio: tests/bin/<config>/<tfm>/.
                DirectoryInfo tfm = new DirectoryInfo(AppContext.BaseDirectory.TrimEnd(System.IO.Path.DirectorySeparatorChar));
                return System.IO.Path.Combine(StandIn.RepoRoot, "007_WelsaRio", "bin", tfm.Parent.Name, tfm.Name);
            }
        }

        /// <summary>A path the code writes with backslashes (relative to the app folder), on this machine.</summary>
        public static string File(string relative)
        {
            return System.IO.Path.Combine(Path, relative.Replace('\\', System.IO.Path.DirectorySeparatorChar));
        }
    }
}
