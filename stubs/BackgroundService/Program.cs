// Stand-in for the suite's background service programs (message and other services started with the
// shell). The real ones serve the client while it runs; this one writes its process id to
// BackgroundService.pid beside itself and waits until it is closed or killed.
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;

namespace SuiteBackgroundService
{
    static class Program
    {
        static void Main()
        {
            string dir = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
            File.WriteAllText(Path.Combine(dir, "BackgroundService.pid"), Process.GetCurrentProcess().Id.ToString());
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
