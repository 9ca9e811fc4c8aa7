// Stand-in for the updater programs: the real ones download and install a new version. This one
// appends its own name and the arguments it was given to UpdaterCalls.txt beside itself, then exits.
using System;
using System.IO;
using System.Reflection;

namespace AppUpdater
{
    static class Program
    {
        static int Main(string[] args)
        {
            string self = Assembly.GetEntryAssembly().Location;
            File.AppendAllText(Path.Combine(Path.GetDirectoryName(self), "UpdaterCalls.txt"),
                Path.GetFileNameWithoutExtension(self) + " " + string.Join(" ", args) + Environment.NewLine);
            return 0;
        }
    }
}
