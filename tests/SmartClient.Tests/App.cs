// Test helper: the program as the tests start it, either its start classes in this process or
// SmartClient.exe as a child process (through BoxCloser) in a fresh copy of the build output.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SmartClient.Tests
{
    public static class App
    {
        public static string Bin { get { return AppDomain.CurrentDomain.BaseDirectory; } }

        /// <summary>A copy of the build output (program, stand-ins and their data) in a new folder.</summary>
        public static string FreshCopy()
        {
            string dir = Path.Combine(Path.GetTempPath(), "smartclient-" + Guid.NewGuid().ToString("N"), "bin");
            foreach (string file in Directory.GetFiles(Bin, "*", SearchOption.AllDirectories))
            {
                string relative = file.Substring(Bin.Length).TrimStart('/');
                if (relative.StartsWith("Logs/") || relative.StartsWith("Custom/"))
                    continue; // what the tests in this process left
                string target = Path.Combine(dir, relative);
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target);
            }
            return dir;
        }

        public class Run
        {
            public int ExitCode;
            public List<string> Boxes = new List<string>();
            public string Output;
        }

        /// <summary>Runs SmartClient.exe in dir with the arguments; its message boxes get the answers.</summary>
        public static Run Start(string dir, string answers, params string[] args)
        {
            return StartFrom("BoxCloser.exe", dir, answers, args);
        }

        /// <summary>As Start, with BoxCloser started from the file closer in dir (Mono names a process
        /// after the file that its main assembly was started from).</summary>
        public static Run StartFrom(string closer, string dir, string answers, params string[] args)
        {
            var psi = new ProcessStartInfo("mono", closer + " SmartClient.exe " + string.Join(" ", args))
            {
                WorkingDirectory = dir,
                UseShellExecute = false,
                RedirectStandardOutput = true
            };
            psi.EnvironmentVariables["BOX_ANSWERS"] = answers;
            var output = new System.Text.StringBuilder();
            using (Process p = new Process { StartInfo = psi })
            {
                // Lines are read as they come: a copy that the program restarts keeps the pipe open.
                p.OutputDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
                p.Start();
                p.BeginOutputReadLine();
                if (!p.WaitForExit(90000))
                {
                    p.Kill();
                    throw new TimeoutException("SmartClient did not end: " + output);
                }
                Thread.Sleep(200);
                lock (output)
                    return new Run
                    {
                        ExitCode = p.ExitCode,
                        Output = output.ToString(),
                        Boxes = output.ToString().Split('\n').Where(l => l.StartsWith("BOX: ")).Select(l => l.Substring(5).Trim()).ToList()
                    };
            }
        }

        public static string Base64(string json)
        {
            return Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(json));
        }

    }
}
