/*
 * Starts a Python script from the solution's stubs folder as a child process and stops it on
 * Dispose.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace Security.Tests
{
    /// <summary>Runs the card stand-in (stubs/card.py) in vpcd's reader 0 while it is not disposed.</summary>
    sealed class Card : IDisposable
    {
        public const string Reader = "Virtual PCD 00 00";
        private readonly Process process;

        public Card()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            // Walks up from the test binaries to the folder holding Security.sln; the script path
            // is built from there.
            while (!File.Exists(Path.Combine(dir, "Security.sln")))
                dir = Path.GetDirectoryName(dir);
            process = Process.Start(new ProcessStartInfo("python3", Path.Combine(dir, "stubs", "card.py"))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            });
            // Blocks until the script writes its first line, so the constructor returns only once
            // the script is ready.
            process.StandardOutput.ReadLine(); // "card inserted"
        }

        public void Dispose()
        {
            if (!process.HasExited)
                process.Kill();
            process.WaitForExit();
        }
    }
}
