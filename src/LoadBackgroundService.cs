using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using SCFBaseLib.Services;
using SmartClient.Config;

namespace SmartClient
{
    /// <summary>
    /// The background processes listed in ServiceConfig's BackgroundServiceList: started with the shell,
    /// asked to close and then killed when it exits.
    /// </summary>
    static class LoadBackgroundService
    {
        private static readonly List<Process> processes = new List<Process>();

        /// <summary>
        /// Starts each service's program (ServiceType, relative to the program's folder); one that fails to
        /// start is logged and skipped.
        /// </summary>
        public static void StartAll(BackgroundService[] services)
        {
            if (services == null)
                return;
            foreach (BackgroundService service in services)
            {
                try
                {
                    processes.Add(Process.Start(Path.Combine(Application.StartupPath, service.ServiceType)));
                    InternalLogService.Log.Debug(string.Format("后台服务“{0}”已启动！", service.ServiceName));
                }
                catch (System.Exception ex)
                {
                    InternalLogService.Log.Error(string.Format("后台服务“{0}”启动失败！", service.ServiceName), ex);
                }
            }
        }

        /// <summary>
        /// Asks every running background process to close.
        /// </summary>
        public static void StopAll()
        {
            foreach (Process process in processes)
            {
                if (!process.HasExited)
                    process.CloseMainWindow();
            }
        }

        /// <summary>
        /// Kills the background processes still running.
        /// </summary>
        public static void TerminateAll()
        {
            foreach (Process process in processes)
            {
                if (!process.HasExited)
                    process.Kill();
            }
            processes.Clear();
        }
    }
}
