/*
 * Builds the client application the way the program does, then checks what a start leaves behind.
 * StartApplication loads the shared variables, creates SmartClientApplication_V2 with the test
 * folder's config.client and the plugins found there, and runs a script on a Ui watcher before
 * Start. In the first test that script fills the login form, and the test then inspects the root
 * work item's services and the shell's menu. The other tests start a fresh copy as a separate
 * process through App and check its message boxes, output and exit code.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Practices.CompositeUI;
using OpenShellInterfaces;
using RenleRix.ICECore.Client;
using RenleRix.IceClientCore;
using RenleRix.SppConfig;
using SCFBaseLib.Services;
using SmartClient.Backdoor;
using SmartClient.Commands;
using SmartClient.CustomCABServices;
using SmartClient.Login;
using Xunit;

namespace SmartClient.Tests
{
    public class StartTests
    {
        /// <summary>The start's own classes as Program_V2 joins them, up to the shell (not yet run).</summary>
        internal static SmartClientApplication_V2 StartApplication(string json, System.Action<Ui> script)
        {
            // The JSON is loaded into the shared variables before the application is built; every
            // test here passes "{}".
            SharedVariable.Initialization(json);
            var iceInitData = new Ice.InitializationData { properties = Ice.Util.createProperties() };
            // The configuration path points into the test's own bin folder, and the plugins are
            // loaded from that same folder.
            var app = new SmartClientApplication_V2(Path.Combine(App.Bin, "config", "config.client"), IceContextMode.Client,
                iceInitData, PluginLoader.LoadPlugin(new[] { App.Bin }));
            // The script only queues steps, because Start shows the login form itself; the Ui
            // timer runs each queued step once its form is shown. Disposing ui after Start stops
            // the timer and rethrows any step's exception as an AggregateException.
            using (var ui = new Ui())
            {
                script(ui);
                app.Start();
            }
            // The application is returned still running, so the caller must dispose its shell.
            return app;
        }

        [Fact]
        public void A_login_gives_the_root_work_item_its_services_and_the_shell_its_commands()
        {
            // Clearing the static user and the last-user file makes the login start with no
            // remembered user, so the LoginID checked below can only come from this login.
            InternalAppContext.userInfo = null;
            File.Delete(LoginTests.LastUserFile);
            SmartClientApplication_V2 app = StartApplication("{}", ui => ui.Do<LoginForm>(f => Ui.Login(f, "100100", "zhangsan", "123456")));
            try
            {
                WorkItem root = InternalAppContext.RootWorkItem;
                Assert.Same(app.RootWorkItem, root);
                Assert.Equal("zhangsan", InternalAppContext.userInfo.LoginID);
                Assert.NotNull(root.Services.Get<ICommunicationService>());
                Assert.NotNull(root.Services.Get<IViewLocateService>());
                // Two different IAuthenticationService interfaces are registered: one from
                // OpenShellInterfaces and one from CompositeUI, each with its own implementation.
                Assert.IsType<LoginService>(root.Services.Get<OpenShellInterfaces.IAuthenticationService>());
                Assert.IsType<ChangeFontService>(root.Services.Get<IChangeFontService>());
                Assert.IsType<CustomAuthenticationService>(root.Services.Get<Microsoft.Practices.CompositeUI.Services.IAuthenticationService>());
                Assert.Equal(12f, DevExpress.Utils.AppearanceObject.DefaultFont.Size); // the font in the user's settings (PZXX)
                Assert.True(ShellCommands.isInitCompletely);
                Assert.True(app.Shell.IsMdiContainer);
                // This collects the drop-down items of every top-level menu and sorts them by
                // name, so the order of the menus does not matter; exactly these seven names must
                // appear.
                var items = app.Shell.MainMenu.Items.Cast<ToolStripMenuItem>().SelectMany(m => m.DropDownItems.Cast<ToolStripItem>()).Select(i => i.Name);
                Assert.Equal(new[] { "About", "ChangeFont", "Close", "CloseAll", "Exit", "Helper", "Restart" }, items.OrderBy(n => n));
            }
            finally
            {
                // The shell is disposed with executeExitCommand set to true. The flag is then
                // cleared so that this static value does not carry over into later tests.
                ShellCommands.executeExitCommand = true;
                app.Shell.Dispose();
                ShellCommands.executeExitCommand = false;
            }
        }

        [Fact]
        public void Without_an_argument_the_program_says_so_and_ends_with_minus_one()
        {
            // No argument follows "OK".
            App.Run run = App.Start(App.FreshCopy(), "OK");

            // Here -1 & 0xFF is 255. Masking both sides compares only the low byte, so a 255 from
            // a Unix process matches -1.
            Assert.Equal(-1 & 0xFF, run.ExitCode & 0xFF); // the exit code is a byte on Unix
            Assert.Equal(new[] { "Eva不支持无参调用!" }, run.Boxes);
        }

        [Fact]
        public void A_second_copy_from_a_link_beside_a_running_copy_is_refused()
        {
            string dir = App.FreshCopy();
            // Mono names another process after its runtime binary and its own process after the file its
            // main assembly came from: the running copy runs on a copy of the runtime named SmartClient, the
            // second is BoxCloser started from a file named SmartClient, so both count as SmartClient.
            string runtime = Path.Combine(dir, "runtime", "SmartClient");
            Directory.CreateDirectory(Path.GetDirectoryName(runtime));
            // This takes the first mono found on PATH, split on ':' as on Unix, and copies it as
            // the runtime.
            File.Copy(System.Environment.GetEnvironmentVariable("PATH").Split(':').Select(p => Path.Combine(p, "mono")).First(File.Exists), runtime);
            File.Copy(Path.Combine(dir, "BoxCloser.exe"), Path.Combine(dir, "SmartClient"));
            // The first copy runs SmartClient.exe with a base64 "{}" argument and keeps running
            // while the second copy starts.
            var start = new System.Diagnostics.ProcessStartInfo(runtime, "SmartClient.exe " + App.Base64("{}")) { WorkingDirectory = dir, UseShellExecute = false };
            using (var running = System.Diagnostics.Process.Start(start))
            {
                // The child inherits FORM_TITLE. The assertion below expects no "FORM: " line
                // carrying that title in its output.
                System.Environment.SetEnvironmentVariable("FORM_TITLE", "登录");
                try
                {
                    App.Run run = App.StartFrom("SmartClient", dir, "OK", string.Format(LinkLoginAndUpgradeTests.Link, "T-AUTO-0001", "01"));

                    Assert.Equal(new[] { "统一软件正在运行中！必须退出登录后，才能再次打开。" }, run.Boxes);
                    Assert.DoesNotContain("FORM: 登录", run.Output);
                    // Refusing the second copy must leave the first copy running.
                    Assert.False(running.HasExited);
                }
                finally
                {
                    // The variable is cleared before the kill so that later processes do not
                    // inherit it.
                    System.Environment.SetEnvironmentVariable("FORM_TITLE", null);
                    running.Kill();
                }
            }
        }

        [Fact]
        public void Without_config_client_the_program_says_so_and_ends()
        {
            string dir = App.FreshCopy();
            File.Delete(Path.Combine(dir, "config", "config.client"));

            // The base64 argument gets the program past the argument check, so the missing
            // configuration is the only reason it stops.
            App.Run run = App.Start(dir, "OK", App.Base64("{}"));

            Assert.Equal(new[] { "未找到启动配置文件！系统退出" }, run.Boxes);
        }
    }
}
