/*
 * Finds the directory holding the server script, launches it, and turns the first line it prints
 * into a SQL Server connection string; Dispose kills the process and waits for it to exit.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace GearsSales.Tests
{
    // Runs stubs/sqlserver.py on a free port for the tests' lifetime.
    public class StandInServer : IDisposable
    {
        private readonly Process process;
        public readonly string Connection;

        public StandInServer()
        {
            string root = AppContext.BaseDirectory;
            // Climbs parent directories from the build output until one holds the script.
            while (!File.Exists(Path.Combine(root, "stubs", "sqlserver.py")))
                root = Path.GetDirectoryName(root.TrimEnd(Path.DirectorySeparatorChar));
            process = Process.Start(new ProcessStartInfo("python3", "stubs/sqlserver.py 0")
            {
                WorkingDirectory = root,
                UseShellExecute = false,
                RedirectStandardOutput = true,
            });
            // ReadLine blocks until that first line arrives; Trim drops whitespace around the
            // port.
            Connection = "Data Source=127.0.0.1," + process.StandardOutput.ReadLine().Trim() + ";User ID=sa;Password=x";
        }

        public void Dispose()
        {
            process.Kill();
            process.WaitForExit();
        }
    }
}
