using System;
using System.Diagnostics;
using System.IO;

namespace Tests.Common
{
    /// <summary>Starts a stand-in from stubs/ and reads the pseudo-terminal path it prints.</summary>
    public sealed class StandIn : IDisposable
    {
        private readonly Process process;

        /// <summary>The pseudo-terminal path, opened by the code under test as its serial port.</summary>
        public string PortName { get; }

        public StandIn(string script, params string[] args)
        {
            var info = new ProcessStartInfo("python3") { RedirectStandardOutput = true, UseShellExecute = false };
            info.ArgumentList.Add("-u");
            info.ArgumentList.Add(Path.Combine(RepoRoot, "stubs", "devices", script));
            foreach (string arg in args)
                info.ArgumentList.Add(arg);
            process = Process.Start(info);
            PortName = process.StandardOutput.ReadLine();
        }

        /// <summary>The checkout's root folder (the one that holds WelsaRio.slnx).</summary>
        public static string RepoRoot
        {
            get
            {
                var dir = new DirectoryInfo(AppContext.BaseDirectory);
                while (!File.Exists(Path.Combine(dir.FullName, "WelsaRio.slnx")))
                    dir = dir.Parent;
                return dir.FullName;
            }
        }

        public void Dispose()
        {
            try { process.Kill(); } catch (InvalidOperationException) { }
            process.Dispose();
        }
    }
}
