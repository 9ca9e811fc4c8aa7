/*
 * Starts the desktop client and runs it to completion. It requires a launch argument and logs it.
 * For a single "smartclient:" link carrying a token, it stops early if another copy is already
 * running. It then installs the process-wide exception handlers and, when no debugger is attached
 * and the user is not an administrator, relaunches itself through "runas" and lets this copy end.
 * On the running path it decodes the argument into shared variables, sets culture, skins and the
 * splash form, moves old cache folders, and reads configuration. It loads plugins on a background
 * delegate while the Ice properties are prepared, and finally hands everything to
 * SmartClientApplication_V2. Both exception handlers share one policy: a lost connection restarts
 * the process, socket errors offer or force an exit, and other errors ask the user whether to
 * quit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using DevExpress.UserSkins;
using Microsoft.Practices.CompositeUI;
using SmartClient.Backdoor;

namespace SmartClient
{
    /// <summary>
    /// Static class with no instance state; the state it reads and writes lives in
    /// InternalAppContext, SharedVariable, ShellCommands and the local config service, besides its
    /// two relative config path fields.
    /// </summary>
    static class Program_V2
    {
        #region 公共方法

        /// <summary>
        /// 检查是否以管理员权限运行
        /// </summary>
        /// <returns></returns>
        private static bool CheckAdminRole()
        {
            // A major version above 5 means UAC can run the process without administrator rights,
            // so only there is the role checked; on older systems true is returned and Main never
            // relaunches itself elevated.
            if (Environment.OSVersion.Version.Major > 5)
            {
                System.Security.Principal.WindowsIdentity wi = System.Security.Principal.WindowsIdentity.GetCurrent();
                System.Security.Principal.WindowsPrincipal wp = new System.Security.Principal.WindowsPrincipal(wi);
                return wp.IsInRole(System.Security.Principal.WindowsBuiltInRole.Administrator);
            }
            return true;
        }



        /// <summary>
        /// 应用程序的主入口点。
        /// </summary>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        [STAThread]
        static void Main(params string[] args)
        {
            // With no arguments the process exits with -1 before any handler is installed, so
            // every later use of args[0] has an element to read.
            if (args.Length == 0)
            {
                MessageBox.Show("Eva不支持无参调用!");
                Environment.Exit(-1);
            }
            #region
            if (args != null || args.Length != 0)
            {
                // Arguments are written at Error level so they reach the log whatever level is
                // configured; the catch keeps a logging failure from stopping startup.
                SCFBaseLib.Services.InternalLogService.Log.Error("输入参数长度:" + args.Length);
                try
                {
                    SCFBaseLib.Services.InternalLogService.Log.Error("输入参数1:" + args[0]);
                    if (args.Length > 1)
                        SCFBaseLib.Services.InternalLogService.Log.Error("输入参数2:" + args[1]);
                }
                catch (Exception ex)
                {
                    SCFBaseLib.Services.InternalLogService.Log.Error("解析agrs异常", ex);
                }
            }

            // Only a single argument containing "smartclient:" whose parsed model has a non-empty
            // Token goes through the single-instance check; a false result returns from Main
            // before any handler, splash or plugin is set up.
            if (args != null && args.Length == 1 && args[0].Contains("smartclient:") )
            {
                var argModel = ArgsHelper.GetArgsModel(args);

                if (argModel != null&&!string.IsNullOrEmpty(argModel.Token))
                {
                    if (!CheckState())
                        return;
                }
            }
            #endregion


            // Handlers are attached before any form exists; CatchException routes UI-thread
            // exceptions to Application_ThreadException instead of ending the process, and this
            // mode must be set before the first control is created.
            System.AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);
            Application.ThreadException += new ThreadExceptionEventHandler(Application_ThreadException);
            Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);

            SCFBaseLib.Services.InternalLogService.Log.DebugTracker("框架", "mian start", "");
            
            string execFile = System.Reflection.Assembly.GetExecutingAssembly().Location;
            // The working directory is forced to the executable's folder because InitConfig opens
            // Config\ServiceConfig.xml, Config\MenuConfig.xml and ShellExtendConfig.xml by
            // relative path.
            if (Environment.CurrentDirectory != System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location))
                Environment.CurrentDirectory = System.IO.Path.GetDirectoryName(execFile);
            
            // A non-administrator run outside the debugger only launches an elevated copy with the
            // same arguments and then falls off the end of Main, so this process shows no UI; if
            // the UAC prompt is refused the exception is swallowed and nothing starts.
            if (!System.Diagnostics.Debugger.IsAttached && !CheckAdminRole())//非调试而且非管理员状态
            {
                System.Diagnostics.ProcessStartInfo startInfo = new System.Diagnostics.ProcessStartInfo();
                startInfo.FileName = Application.ExecutablePath;
                // Each argument is quoted, so one that itself contains a space reaches the
                // elevated copy whole.
                startInfo.Arguments=string.Join(" ", args.Select(a => "\"" + a + "\""));
                // The "runas" verb asks the shell to start the executable with elevation; this
                // needs UseShellExecute, which is the default for ProcessStartInfo on .NET
                // Framework.
                startInfo.Verb = "runas";
                try
                {
                    System.Diagnostics.Process.Start(startInfo);
                }
                catch (System.ComponentModel.Win32Exception)
                {
                    //Do nothing. Probably the user canceled the UAC window
                }
                catch (UnauthorizedAccessException)
                {
                    //Do Nothing, because the user has not the rights to start the application.
                }


            }
            else
            {
                // The comparison upper-cases each argument, so "/debug" in any case opens the
                // console window.
                if (args.Any(p => p.ToUpper() == "/DEBUG"))
                    ConsoleManager.Show();
                // Only the first argument is decoded; if SharedVariable rejects it the process
                // exits here, before the splash is shown.
                parseArgs(args[0]);
                //修正CurrentCulture，避免DevExpress和.NET Framework某些控件本地化方面出现BUG。
                System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("zh-CN");
                System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo("zh-CN");

                DevExpress.UserSkins.BonusSkins.Register();
                DevExpress.Skins.SkinManager.EnableFormSkins();
                DevExpress.LookAndFeel.UserLookAndFeel.Default.SetSkinStyle("Blue");

                SCFBaseLib.Services.InternalLogService.Log.DebugTracker("框架", "SplashScreenManager.ShowForm", "");
                // The splash must exist before MoveLoaclTempFolder and InitConfig, both of which
                // send status text through SplashScreenManager.Default.
                DevExpress.XtraSplashScreen.SplashScreenManager.ShowForm(typeof(Forms.ShellSplashScreen), true, false);

                #region Preload interface
                // The interface assemblies are loaded from the Common subfolder ahead of the
                // plugins; a missing file throws here, and the exception is not caught in Main.
                System.Reflection.Assembly.LoadFrom(System.IO.Path.Combine(Application.StartupPath, "Common", "RenleRix.OrgManage.Interface.dll"));
                System.Reflection.Assembly.LoadFrom(System.IO.Path.Combine(Application.StartupPath, "Common", "RenleRix.ConfigurationManage.Interface.dll"));
                System.Reflection.Assembly.LoadFrom(System.IO.Path.Combine(Application.StartupPath, "Common", "RenleRix.Logging.Interface.dll"));
                #endregion

                // Runs before InitConfig, so cached folders are already in their new place when
                // configuration is read.
                MoveLoaclTempFolder();

                SCFBaseLib.Services.InternalLogService.Log.DebugTracker("框架", "LoginService.ShowLoginForm() begin ", "");

                SCFBaseLib.Services.InternalLogService.Log.DebugTracker("框架", "LoginService.ShowLoginForm() end ", "");

                InitConfig();


                // Plugin discovery scans the startup folder on a thread-pool thread through the
                // delegate's BeginInvoke, overlapping with the Ice setup below.
                Func<List<RenleRix.SppConfig.Plugin>> fcFunc = () => 
                    RenleRix.SppConfig.PluginLoader.LoadPlugin(new string[]{Application.StartupPath});

                IAsyncResult handle1 = fcFunc.BeginInvoke(null, null);

                #region InitIce
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                Northwoods.Go.GoView.LicenseKey = "YOUR_GOVIEW_LICENSE_KEY";

                // 从...\config目录，加载配置文件
                string iceFile = System.Configuration.ConfigurationManager.AppSettings["IceCfgFile"];

                // The setting is lower-cased, and anything not ending in ".client" or ".router"
                // falls back to "config.client"; for example "Main.Router" becomes "main.router"
                // and selects Router mode, while "app.xml" becomes "config.client".
                if (string.IsNullOrWhiteSpace(iceFile))
                    iceFile = "config.client";
                else
                    iceFile = iceFile.ToLower();
                if (!iceFile.EndsWith(".client") && !iceFile.EndsWith(".router"))
                    iceFile = "config.client";

                SCFBaseLib.Services.InternalLogService.Log.DebugTracker("框架", "开始 IceContextMode", "");

                // The mode is chosen from the file extension alone.
                RenleRix.IceClientCore.IceContextMode iceContextMode = iceFile.EndsWith(".router") ? RenleRix.IceClientCore.IceContextMode.Router : RenleRix.IceClientCore.IceContextMode.Client;

                Ice.InitializationData iceInitData = new Ice.InitializationData();
                iceInitData.properties = Ice.Util.createProperties();
                // EndInvoke blocks until the plugin scan finishes and rethrows any exception the
                // loader raised on its worker thread.
                List<RenleRix.SppConfig.Plugin> plugins = fcFunc.EndInvoke(handle1);
                SCFBaseLib.Services.InternalLogService.Log.DebugTracker("框架", "结束 List<Plugin> plugins", "");
                
                #region 使用路由时，代理需要指向路由
                foreach (var plugin in plugins)
                {
                    SCFBaseLib.Services.InternalLogService.Log.DebugTracker("框架", "开始 foreach (var iceCfg in plugin.IceProxies) ", "");
                    foreach (var iceCfg in plugin.IceProxies)
                    {
                        // When DebugFlag is missing or parses as true, a Runtime value containing
                        // ':' is cut at its first colon, so "Proxy1:tcp -p 10000" is stored as
                        // "Proxy1"; otherwise the full Runtime text is stored. A DebugFlag that is
                        // not a boolean throws FormatException.
                        if ((string.IsNullOrEmpty(System.Configuration.ConfigurationManager.AppSettings["DebugFlag"]) || System.Convert.ToBoolean(System.Configuration.ConfigurationManager.AppSettings["DebugFlag"])))
                            if (iceCfg.Runtime.Contains(":"))
                            {
                                SCFBaseLib.Services.InternalLogService.Log.DebugTracker("框架", "开始 foreach (var iceCfg in plugin.IceProxies) 11", "");
                                // continue skips the full-value setProperty below, so each proxy
                                // name is written once per plugin; a later plugin with the same
                                // name overwrites the earlier value.
                                iceInitData.properties.setProperty(iceCfg.Name, iceCfg.Runtime.Substring(0, iceCfg.Runtime.IndexOf(':')));
                                continue;
                            }
                        SCFBaseLib.Services.InternalLogService.Log.DebugTracker("框架", "开始 foreach (var iceCfg in plugin.IceProxies) 22", "");
                        iceInitData.properties.setProperty(iceCfg.Name, iceCfg.Runtime);
                    }
                    SCFBaseLib.Services.InternalLogService.Log.DebugTracker("框架", "结束 foreach (var iceCfg in plugin.IceProxies) ", "");

                }
                #endregion
                #endregion
                // The file name becomes a full path under the startup folder's config directory
                // only after the mode has been picked from its extension.
                iceFile = System.IO.Path.Combine(Application.StartupPath, "config", iceFile);
                #region Refresh IceConfigModel

                if (System.IO.File.Exists(iceFile))
                {
                    SCFBaseLib.Services.InternalLogService.Log.DebugTracker("框架", "开始 List<Plugin> plugins", "");
                    // The application object receives the config path, the mode, the prepared
                    // properties and the plugin list; the end log line is written only once Run
                    // returns.
                    new SmartClientApplication_V2(iceFile, iceContextMode, iceInitData, plugins).Run();
                    SCFBaseLib.Services.InternalLogService.Log.DebugTracker("框架", "结束 List<Plugin> plugins", "");
                }
                else
                {
                    // Without the config file an error is shown and Main returns, ending the
                    // process.
                    SCFBaseLib.ModuleBaseUserControl.ShowError("未找到启动配置文件！系统退出");
                }
                #endregion
            }
        }

        /// <summary>
        /// 解析启动时传入的参数。
        /// </summary>
        /// <param name="argsBase64"></param>
        private static void parseArgs(string argsBase64)
        {
            // The argument must be Base64 of UTF-8 text, or a "smartclient:" link, which carries
            // no launch values ("{}"); another non-Base64 value throws FormatException here,
            // before the splash or plugins load. If SharedVariable.Initialization rejects the
            // decoded text the process exits with code 0.
            byte[] buffer = argsBase64.Contains("smartclient:") ? System.Text.Encoding.UTF8.GetBytes("{}") : Convert.FromBase64String(argsBase64);
            // The decoded bytes are read as UTF-8; a "smartclient:" link therefore always passes
            // "{}" to SharedVariable.Initialization.
            string str = System.Text.Encoding.UTF8.GetString(buffer);
            if (!SharedVariable.Initialization(str)) Environment.Exit(0);
        }

        /// <summary>
        /// 检查运行状态
        /// </summary>
        private static bool CheckState()
        {
            // The process list includes this process, so a count above one means another
            // "SmartClient" process is running; names are matched without the ".exe" extension.
            var clientTemp = System.Diagnostics.Process.GetProcessesByName("SmartClient");
            if (clientTemp.Length > 1)
            {
                SCFBaseLib.ModuleBaseUserControl.ShowWarning("统一软件正在运行中！必须退出登录后，才能再次打开。");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Both paths are relative and resolve against the working directory that Main sets to the
        /// executable's folder.
        /// </summary>
        private static string defaulServiceConfig = System.IO.Path.Combine("Config", "ServiceConfig.xml");
        private static string defaultMenuConfig = System.IO.Path.Combine("Config", "MenuConfig.xml");
        /// <summary>
        /// 初始化配置
        /// </summary>
        private static void InitConfig()
        {
            SCFBaseLib.Services.InternalLogService.Log.Debug("开始初始化配置！");

            DevExpress.XtraSplashScreen.SplashScreenManager.Default.SendCommand(
                SmartClient.Forms.ShellSplashScreen.SplashScreenCommand.ShowInfo,
                "正在初始化配置信息...");

            try
            {
                // A missing SupportCustomization setting means true; a value that is not a boolean
                // throws FormatException, which the catch below turns into a fatal exit.
                InternalAppContext.isSupportCustomization =
                    string.IsNullOrEmpty(System.Configuration.ConfigurationManager.AppSettings["SupportCustomization"]) ||
                    System.Convert.ToBoolean(System.Configuration.ConfigurationManager.AppSettings["SupportCustomization"]);

                // A missing file leaves the existing InternalAppContext value untouched.
                if (System.IO.File.Exists(defaulServiceConfig))
                    InternalAppContext.serviceConfig = ShellUtility.ShellUtility.Deserialize<SmartClient.Config.ServiceConfig>(defaulServiceConfig);

                if (System.IO.File.Exists(defaultMenuConfig))
                    InternalAppContext.extendMenuList = ShellUtility.ShellUtility.Deserialize<List<OpenShellInterfaces.ExpandMenu>>(defaultMenuConfig);

                // The dictionary field is passed by ref so the helper can replace it, not only
                // fill it.
                ShellUtility.ShellUtility.GetExpandConfig("ShellExtendConfig.xml", ref InternalAppContext.ExtendConfigDict); 
            }
            catch (Exception ex)
            {
                // Any configuration failure is logged as fatal, shown in a message box and ends
                // the process with exit code 0.
                string msg = string.Format("初始化配置失败，应用程序即将退出！\r\n\r\n{0}", ex.Message);
                SCFBaseLib.Services.InternalLogService.Log.Fatal(msg, ex);

                DevExpress.XtraEditors.XtraMessageBox.Show(msg, "错误",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error);

                Environment.Exit(0);
            }

            SCFBaseLib.Services.InternalLogService.Log.Debug("初始化配置完成！");
        }


        /// <summary>
        /// 处理UI线程上未经处理的异常。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void Application_ThreadException(object sender, System.Threading.ThreadExceptionEventArgs e)
        {
            // The default prompt is built first; the EventTopicException branch below replaces it
            // with one that lists every inner exception.
            string msg = string.Format("应用程序出现无法处理的线程异常，是否退出？\r\n\r\n{0}", e.Exception.Message);
            SCFBaseLib.Services.InternalLogService.Log.Fatal(msg, e.Exception);

            // A NullReferenceException raised inside that wait-form method is only logged and then
            // ignored, with no prompt.
            if (e.Exception is NullReferenceException && e.Exception.StackTrace.Contains("DevExpress.XtraWaitForm.WaitFormShowModeSupportStrategyBase.SetAboveAll(Boolean topMost)"))
                return;


            if (e.Exception is Microsoft.Practices.CompositeUI.EventBroker.EventTopicException)
            {
                Microsoft.Practices.CompositeUI.EventBroker.EventTopicException eventTopicException = e.Exception as Microsoft.Practices.CompositeUI.EventBroker.EventTopicException;
                string exceptionStr = "";
                // Each inner exception of the event broker failure is logged on its own and
                // appended to the message text, one per line.
                foreach (var ex in eventTopicException.Exceptions)
                {
                    exceptionStr += string.Format("{0}{1}", ex, Environment.NewLine);
                    SCFBaseLib.Services.InternalLogService.Log.Fatal(msg, ex);
                }

                msg = string.Format("应用程序出现无法处理的线程异常，是否退出？\r\n\r\n{0}\r\n{1}", e.Exception.Message, exceptionStr);

            }

            // A lost connection restarts the client: the working directory is restored, a new
            // process is started with the original arguments, and this one is killed at once.
            if (e.Exception is RenleRix.IceClientCore.LostConnectionException)
            {
                SCFBaseLib.Services.InternalLogService.Log.Fatal(msg, e.Exception);

                SCFBaseLib.ModuleBaseUserControl.ShowError("与服务器链接断开，重新启动系统...");

                string execFile = System.Reflection.Assembly.GetExecutingAssembly().Location;
                if (Environment.CurrentDirectory != System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location))
                    Environment.CurrentDirectory = System.IO.Path.GetDirectoryName(execFile);

                // The restart passes on the original arguments, each quoted, without argument zero
                // (the executable path).
                var args = Environment.GetCommandLineArgs();
                // Argument zero is the executable path, so only the rest are passed, each wrapped
                // in quotes.
                if (args.Length > 1)
                    System.Diagnostics.Process.Start(execFile, string.Join(" ", args.Skip(1).Select(a => "\"" + a + "\"")));
                else
                    System.Diagnostics.Process.Start(execFile);
                // Each exit path calls RestoreSleep before Kill, because Kill ends the process
                // without running finally blocks or other cleanup.
                RestoreSleep();
                System.Diagnostics.Process.GetCurrentProcess().Kill();
                return;
            }

            // A SocketException is recognised either directly or as the immediate inner exception;
            // deeper nesting goes to the generic prompt.
            if (e.Exception is System.Net.Sockets.SocketException
                || (e.Exception.InnerException != null && e.Exception.InnerException is System.Net.Sockets.SocketException))
            {
                // Once startup has completed the user may choose to keep running, in which case
                // the handler returns and the UI carries on; before that the error is shown and
                // the process is killed.
                if (SmartClient.Commands.ShellCommands.isInitCompletely)
                {
                    DialogResult result = SCFBaseLib.ModuleBaseUserControl.ShowQuestion("当前无法连接到服务器，是否退出？",
                        "错误",
                        MessageBoxButtons.YesNo,
                        MessageBoxDefaultButton.Button1);
                    if (result != DialogResult.Yes)
                    {
                        return;
                    }
                    RestoreSleep();
                    System.Diagnostics.Process.GetCurrentProcess().Kill();
                    return;
                }
                else
                {
                    SCFBaseLib.ModuleBaseUserControl.ShowError("无法连接到服务器，系统退出！");
                    RestoreSleep();
                    System.Diagnostics.Process.GetCurrentProcess().Kill();
                }
            }
            else
            {
                DialogResult result = SCFBaseLib.ModuleBaseUserControl.ShowQuestion(msg,
                    "错误",
                    MessageBoxButtons.YesNo,
                    MessageBoxDefaultButton.Button1);

                // Answering No returns from the handler, and under CatchException mode the message
                // loop keeps running.
                if (result == DialogResult.Yes)
                {
                    SmartClient.Commands.ShellCommands.isInitCompletely = true; // 避免进入服务器ICE异常。
                    RestoreSleep();
                    System.Diagnostics.Process.GetCurrentProcess().Kill();
                }
            }
        }

        /// <summary>
        /// Only writes a tracker entry; the catch keeps a logging failure from preventing the Kill
        /// that follows each call.
        /// </summary>
        private static void RestoreSleep()
        {
            try
            {
                SCFBaseLib.Services.InternalLogService.Log.DebugTracker("框架", "结束解除阻止操作系统休眠", "");
            }
            catch (Exception ex)
            {
                SCFBaseLib.Services.InternalLogService.Log.Error("结束解除阻止操作系统休眠异常", ex);
            }
        }

        /// <summary>
        /// 处理应用程序域中未经处理的异常。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // ExceptionObject need not be an Exception; such objects are only logged, using their
            // ToString text.
            Exception ext = e.ExceptionObject as Exception;

            if (null == ext)
            {
                SCFBaseLib.Services.InternalLogService.Log.Fatal("系统异常：  " + (e.ExceptionObject == null ? "" : e.ExceptionObject.ToString()));
                return;
            }

            string msg = string.Format("应用程序出现无法处理的线程异常，是否退出？\r\n\r\n{0}", ext.Message);



            // Mirrors the UI-thread handler, but first fires the shell Ice exception topic on the
            // root work item so subscribers can react; a failing subscriber is logged and the
            // restart still happens.
            if (e.ExceptionObject is RenleRix.IceClientCore.LostConnectionException)
            {
                SCFBaseLib.Services.InternalLogService.Log.Fatal(msg, ext);

                SCFBaseLib.ModuleBaseUserControl.ShowError("与服务器链接会话断开，重新启动系统...");

                if (InternalAppContext.RootWorkItem != null)
                {
                    try
                    {
                        InternalAppContext.RootWorkItem.EventTopics["event://Shell/IceExceptionEvent"].Fire(sender, e, InternalAppContext.RootWorkItem, Microsoft.Practices.CompositeUI.EventBroker.PublicationScope.Global);
                    }
                    catch (Exception ex)
                    {
                        SCFBaseLib.Services.InternalLogService.Log.Error("系统ICE连接异常时处理时发生异常", ex);
                    }

                }


                string execFile = System.Reflection.Assembly.GetExecutingAssembly().Location;
                if (Environment.CurrentDirectory != System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location))
                    Environment.CurrentDirectory = System.IO.Path.GetDirectoryName(execFile);

                // Same restart as the UI-thread handler: original arguments after the executable
                // path, each quoted.
                var args = Environment.GetCommandLineArgs();
                if (args.Length > 1)
                    System.Diagnostics.Process.Start(execFile, string.Join(" ", args.Skip(1).Select(a => "\"" + a + "\"")));
                else
                    System.Diagnostics.Process.Start(execFile);
                RestoreSleep();
                System.Diagnostics.Process.GetCurrentProcess().Kill();
                return;
            }

            // From here the socket and generic branches match Application_ThreadException case for
            // case.
            if (ext is System.Net.Sockets.SocketException
                || (ext.InnerException != null && ext.InnerException is System.Net.Sockets.SocketException))
            {
                if (SmartClient.Commands.ShellCommands.isInitCompletely)
                {
                    DialogResult result = SCFBaseLib.ModuleBaseUserControl.ShowQuestion("当前无法连接到服务器，是否退出？",
                        "错误",
                        MessageBoxButtons.YesNo,
                        MessageBoxDefaultButton.Button1);
                    if (result != DialogResult.Yes)
                    {
                        return;
                    }
                    RestoreSleep();
                    System.Diagnostics.Process.GetCurrentProcess().Kill();
                    return;
                }
                else
                {
                    SCFBaseLib.ModuleBaseUserControl.ShowError("无法连接到服务器，系统退出！");
                    RestoreSleep();
                    System.Diagnostics.Process.GetCurrentProcess().Kill();
                }
            }
            else
            {
                // The prompt shows the exception message; only Yes kills the process.
                DialogResult result = SCFBaseLib.ModuleBaseUserControl.ShowQuestion(msg,
                    "错误",
                    MessageBoxButtons.YesNo,
                    MessageBoxDefaultButton.Button1);

                if (result == DialogResult.Yes)
                {
                    SmartClient.Commands.ShellCommands.isInitCompletely = true; // 避免进入服务器ICE异常。

                    RestoreSleep();

                    System.Diagnostics.Process.GetCurrentProcess().Kill();
                }
            }
        }

        /// <summary>
        /// 移动处理系统历史缓存
        /// </summary>
        private static void MoveLoaclTempFolder()
        {
            try
            {
                //窗体显示问题
                if (DevExpress.XtraSplashScreen.SplashScreenManager.Default == null
                    || !DevExpress.XtraSplashScreen.SplashScreenManager.Default.IsSplashFormVisible)
                    DevExpress.XtraSplashScreen.SplashScreenManager.ShowForm(typeof(Forms.ShellSplashScreen), false, true);

                DevExpress.XtraSplashScreen.SplashScreenManager.Default.SendCommand(
                    SmartClient.Forms.ShellSplashScreen.SplashScreenCommand.ShowInfo,
                    "正在处理系统历史缓存信息...");
                // The legacy cache folder is TEMP under the startup folder, and the target sits
                // next to the startup folder; for a startup folder C:\App\Client, the source is
                // C:\App\Client\TEMP and the target folder is created under C:\App.
                string oldPath = System.IO.Path.Combine(Application.StartupPath, "TEMP");
                string strMessage = string.Empty;
                string localConfigPath = SCFBaseLib.Services.LocalConfigService.LocalConfig.GetTempMovePath();
                //移动系统历史缓存路径
                string newpath = System.IO.Path.Combine(System.IO.Directory.GetParent(oldPath).Parent.FullName, "统一业务文书备份");

                // A previously recorded cache location is emptied into the target when it exists
                // and differs from the target after trimming.
                if (!string.IsNullOrEmpty(localConfigPath) 
                    && newpath.Trim() != localConfigPath.Trim()
                    && System.IO.Directory.Exists(localConfigPath))
                {
                    strMessage = MoveFolder(localConfigPath, newpath);

                    System.IO.DirectoryInfo diold = new System.IO.DirectoryInfo(localConfigPath);
                    // The source is deleted, together with any files left in it, only when no
                    // subfolders remain; a MoveFolder that stopped partway leaves subfolders, so
                    // the source is kept.
                    if (diold == null
                        || diold.GetDirectories() == null
                        || diold.GetDirectories().Count() == 0)
                        System.IO.Directory.Delete(localConfigPath, true);
                }

                if (System.IO.Directory.Exists(oldPath)
                    && newpath != oldPath)
                {
                    strMessage = MoveFolder(oldPath, newpath);
                    
                    System.IO.DirectoryInfo diold = new System.IO.DirectoryInfo(oldPath);
                    if (diold == null
                        || diold.GetDirectories() == null
                        || diold.GetDirectories().Count() == 0)
                        System.IO.Directory.Delete(oldPath, true);
                    // Only the message from the second move is logged here.
                    SCFBaseLib.Services.InternalLogService.Log.DebugTracker("初始化临时文件移动", strMessage, "");
                }

                // The target is recorded as the new cache location whenever none was stored or the
                // stored one differs, even when nothing was moved.
                if (string.IsNullOrEmpty(localConfigPath) 
                    || localConfigPath.Trim() != newpath.Trim())
                    SCFBaseLib.Services.LocalConfigService.LocalConfig.SetTempFolderLocation(newpath);
            }
            catch (Exception ex)
            {
                string msg = string.Format("初始化处理系统历史缓存失败，！\r\n\r\n{0}", ex.Message);
                SCFBaseLib.Services.InternalLogService.Log.Error(msg, ex);  
            }

        }

        /// <summary>
        /// Moves each subfolder and each loose file of strPath into newPath, returning one line per
        /// moved subfolder; on an exception it shows a message suggesting a manual copy and returns
        /// the lines collected so far.
        /// </summary>
        private static string MoveFolder(string strPath, string newPath)
        {
            System.IO.DirectoryInfo di = new System.IO.DirectoryInfo(strPath);
            string strMessage = string.Empty;
            try
            {
                var allFolder = di.GetDirectories();

                foreach (var folder in allFolder)
                {
                    string folderName = folder.Name;

                    string folderPath = System.IO.Path.Combine(strPath, folder.Name);

                    // Each subfolder is copied with overwrite turned on and then deleted.
                    CopyDirIntoDestDirectory(folderPath, newPath, true);

                    // The subfolder is deleted only after its whole copy succeeded, since any copy
                    // failure jumps to the catch first.
                    if (System.IO.Directory.Exists(folderPath))
                    {
                        System.IO.DirectoryInfo di1 = new System.IO.DirectoryInfo(folderPath);
                        di1.Delete(true);
                    }

                    strMessage += folderName + "已经移动到目标文件夹\r\n";
                }
                // Loose files directly inside the source folder are moved the same way.
                foreach (var file in di.GetFiles())
                {
                    // CreateDirectory does nothing if the folder exists; it is needed here because
                    // the target may not exist when the source has files but no subfolders.
                    System.IO.Directory.CreateDirectory(newPath);
                    file.CopyTo(System.IO.Path.Combine(newPath, file.Name), true);
                    file.Delete();
                }
            }
            catch (Exception ex)
            {
                string strAdvice = string.Format("新建目录\"{0}\",将目录\"{1}\"内容拷贝到新建目录中。", newPath, strPath);

                DevExpress.XtraEditors.XtraMessageBox.Show(string.Format("初始化处理系统历史缓存异常\r\n\r\n异常原因：{0}\r\n\r\n处理方法：{1}", ex.Message, strAdvice), "错误", MessageBoxButtons.OK,
                        MessageBoxIcon.Error);
                string msg = string.Format("初始化处理系统历史缓存失败！\r\n\r\n{0}", ex.Message);
                SCFBaseLib.Services.InternalLogService.Log.Error(msg, ex);        
            }
            return strMessage;
        }

        /// <summary>
        /// 包括所有子文件夹的复制
        /// 复制属性文件夹下所有文件到固定目录下
        /// </summary>
        /// <param name="srcdir">要复制的文件夹</param>
        /// <param name="dstdir">目标文件夹</param>
        public static void CopyDirIntoDestDirectory(string srcdir,
            string dstdir, bool overwrite)
        {
            // The source folder becomes a child of dstdir: copying X\TEMP\docs into Y creates
            // Y\docs, and each recursive call passes Y\docs so nesting is kept. With overwrite
            // false an existing target file makes File.Copy throw IOException.
            string dirname = System.IO.Path.GetFileName(srcdir);
            dstdir = System.IO.Path.Combine(dstdir, dirname);
            if (!System.IO.Directory.Exists(dstdir))
                System.IO.Directory.CreateDirectory(dstdir);
            string[] files = System.IO.Directory.GetFiles(srcdir);
            foreach (string file in files)
            {
                System.IO.File.Copy(file, System.IO.Path.Combine(dstdir,
                    System.IO.Path.GetFileName(file)), overwrite);
            }

            files = System.IO.Directory.GetDirectories(srcdir);
            foreach (string dir in files)
            {
                CopyDirIntoDestDirectory(dir, dstdir, overwrite);
            }
        }
        #endregion
    }
}
