using System;
using System.Runtime.InteropServices;

namespace SmartClient
{
    /// <summary>
    /// Gives the process a console for the /DEBUG argument.
    /// </summary>
    public static class ConsoleManager
    {
        [DllImport("kernel32.dll")]
        private static extern bool AllocConsole();

        /// <summary>
        /// A Windows GUI process has no console and gets a new one; elsewhere the process already writes
        /// to the terminal it was started from.
        /// </summary>
        public static void Show()
        {
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                AllocConsole();
            Console.WriteLine("SmartClient 调试输出");
        }
    }
}
