/*
 * Tests the shell's commands and the unhandled-error handler in two classes. ShellCommandsTests
 * logs in in-process for each test, shows the shell, and runs commands through the root WorkItem
 * while a scripted Ui answers their boxes and windows. Its Dispose sets executeExitCommand while
 * disposing the shell, then clears the static flags, which outlive each test instance.
 * ShellEndingTests starts a fresh copy of SmartClient.exe with environment variables giving the
 * login, the menu clicks and an error to raise. NewCopies scans /proc for restarted copies and
 * kills every process started from that folder.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using BaseCommonElements;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.EventBroker;
using SmartClient.Commands;
using SmartClient.Forms;
using SmartClient.Login;
using Xunit;

namespace SmartClient.Tests
{
    public class ShellCommandsTests : IDisposable
    {
        private readonly SmartClientApplication_V2 _app;

        public ShellCommandsTests()
        {
            File.Delete(LoginTests.LastUserFile);
            _app = StartTests.StartApplication("{}", ui => ui.Do<LoginForm>(f => Ui.Login(f, "100100", "zhangsan", "123456")));
            _app.Shell.Show();
        }

        public void Dispose()
        {
            // True only while the shell is disposed, then reset together with isInitCompletely so
            // the next test starts from false.
            ShellCommands.executeExitCommand = true;
            _app.Shell.Dispose();
            ShellCommands.executeExitCommand = false;
            ShellCommands.isInitCompletely = false;
            File.Delete(LoginTests.LastUserFile);
        }

        private WorkItem Root { get { return _app.RootWorkItem; } }

        /// <summary>Runs the command through the root WorkItem with the script answering its windows.</summary>
        private List<string> Execute(string command, Action<Ui> script = null)
        {
            using (var ui = new Ui())
            {
                script?.Invoke(ui);
                // Commands are looked up by name in the root WorkItem. The script is queued first,
                // so its answers are ready when the command's first box appears.
                Root.Commands[command].Execute();
                // Every queued answer must have been used; the boxes shown are returned for the
                // test's own checks.
                Assert.Equal(0, ui.PendingSteps);
                return ui.Boxes;
            }
        }

        [Fact]
        public void Exit_is_refused_until_start_up_has_finished_and_No_keeps_the_shell()
        {
            ShellCommands.isInitCompletely = false;
            // Before start-up is marked finished, Exit shows nothing.
            Assert.Empty(Execute("Exit"));

            ShellCommands.isInitCompletely = true;
            // Answering No leaves the shell open and the exit flag unset.
            Assert.Equal(new[] { "您确定要退出系统吗？" }, Execute("Exit", ui => ui.Answers.Enqueue(DialogResult.No)));
            Assert.False(_app.Shell.IsDisposed);
            Assert.False(ShellCommands.executeExitCommand);
        }

        [Fact]
        public void The_close_box_runs_exit()
        {
            using (var ui = new Ui())
            {
                ui.Answers.Enqueue(DialogResult.No);
                // Closing the shell directly asks the same exit question as the Exit command.
                _app.Shell.Close();
                Assert.Equal(new[] { "您确定要退出系统吗？" }, ui.Boxes);
            }
            // Checked after the Ui is disposed: the shell is still shown.
            Assert.True(_app.Shell.Visible);
        }

        [Fact]
        public void A_form_that_cancels_its_closing_stops_the_exit_and_the_restart()
        {
            // Mono's Application.Exit keeps only the last open form's answer (and closes the forms before
            // it), so the wait window is made before the form that refuses to close.
            SplashFormGroup.Instance.SetCaption("");
            // The caption set here is checked afterwards, and the stopped exit leaves it null.
            SplashFormGroup.Instance.Hide();
            var editor = new Form { Text = "未保存" };
            // Cancelling every close keeps this form open through both Exit and Restart.
            editor.FormClosing += (s, e) => e.Cancel = true;
            editor.Show();

            Execute("Exit", ui => ui.Answers.Enqueue(DialogResult.Yes));

            Assert.False(ShellCommands.executeExitCommand);
            Assert.Null(SplashFormGroup.Instance.Caption);

            Execute("Restart", ui => ui.Answers.Enqueue(DialogResult.Yes));
            // No new copy of the program folder's SmartClient.exe appears, so the refused close
            // also stopped the restart; NewCopies polls for about five seconds before returning
            // empty.
            Assert.Empty(ShellEndingTests.NewCopies(App.Bin));
            Assert.False(editor.IsDisposed);
            // Disposed by hand, since the form refuses every close.
            editor.Dispose();
        }

        [Fact]
        public void Close_closes_the_active_tab_and_CloseAll_every_tab()
        {
            // Three MDI children of the shell. The third is activated, so Close must remove it and
            // leave the others.
            var tabs = Enumerable.Range(1, 3).Select(i => new Form { MdiParent = _app.Shell, Text = "功能" + i }).ToList();
            tabs.ForEach(t => t.Show());
            tabs[2].Activate();

            Execute("Close");
            Assert.True(tabs[2].IsDisposed);
            Assert.False(tabs[0].IsDisposed);

            Execute("CloseAll");
            Assert.Empty(_app.Shell.MdiChildren);
        }

        [Fact]
        public void Helper_ignores_a_missing_help_file()
        {
            // No help file exists here, so Helper shows no box.
            Assert.Empty(Execute("Helper"));
        }

        [Fact]
        public void About_shows_the_configured_window_or_says_the_setting_is_wrong()
        {
            // The AboutWindow setting names the type that About shows; later it names a form that
            // is not the about window, which gives the configuration error.
            InternalAppContext.ExtendConfigDict["AboutWindow"] = "SmartClient.Forms.AboutWindow, SmartClient";
            string version = null;
            Execute("About", ui => ui.Do<Form>(f =>
            {
                version = f.Controls["labelVersion"].Text;
                // Setting DialogResult closes the modal window, so Execute returns.
                f.DialogResult = DialogResult.OK;
            }));
            Assert.Contains("1.0.0.0", version);

            InternalAppContext.ExtendConfigDict["AboutWindow"] = "SmartClient.Forms.ShellForm, SmartClient";
            Assert.Equal(new[] { "加载关于窗体失败！关于窗体配置项配置错误。" }, Execute("About"));
        }

        [Fact]
        public void ChangeFont_keeps_and_applies_the_chosen_font()
        {
            // Cleared first, so the assert proves that ChangeFont stored a font.
            BaseUserConfig.Instance.Font = null;
            // The font dialog is found by its type name ending in DialogForm and confirmed with
            // its OK button.
            Execute("ChangeFont", ui => ui.Do(f => f.GetType().Name.EndsWith("DialogForm"), f =>
                ((Button)Ui.AllControls(f).Single(c => c is Button && c.Text == "OK")).PerformClick()));

            Assert.NotNull(BaseUserConfig.Instance.Font);
            // The stored font is BinaryFormatter bytes; deserialized, it must equal both the
            // default appearance font and the bar items font.
            var kept = (Font)new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter().Deserialize(new MemoryStream(BaseUserConfig.Instance.Font));
            Assert.Equal(kept, DevExpress.Utils.AppearanceObject.DefaultFont);
            Assert.Equal(kept, DevExpress.XtraBars.BarAndDockingController.Default.AppearancesBar.ItemsFont);
        }

        private static List<string> ThreadException(Exception ex, DialogResult answer)
        {
            // The private static handler is called by reflection with a null sender, in the form
            // the thread-exception event calls it.
            MethodInfo handler = typeof(Program_V2).GetMethod("Application_ThreadException", BindingFlags.NonPublic | BindingFlags.Static);
            using (var ui = new Ui())
            {
                // The queued answer replies to the quit question; the tests pass No so the test
                // host goes on.
                ui.Answers.Enqueue(answer);
                handler.Invoke(null, new object[] { null, new ThreadExceptionEventArgs(ex) });
                return ui.Boxes;
            }
        }

        [Fact]
        public void An_unhandled_error_asks_whether_to_quit_and_No_goes_on()
        {
            // An EventTopicException with two inner errors; the question must include both
            // messages.
            var topicError = new EventTopicException(new EventTopic("event://test"),
                new List<Exception> { new InvalidOperationException("第一个"), new ArgumentException("第二个") }.AsReadOnly());
            string asked = ThreadException(topicError, DialogResult.No).Single();
            Assert.StartsWith("应用程序出现无法处理的线程异常，是否退出？", asked);
            Assert.Contains("第一个", asked);
            Assert.Contains("第二个", asked);

            Assert.StartsWith("应用程序出现无法处理的线程异常，是否退出？", ThreadException(new InvalidOperationException("x"), DialogResult.No).Single());

            // With start-up finished, a SocketException gives the connection question instead of
            // the generic one.
            ShellCommands.isInitCompletely = true;
            Assert.Equal(new[] { "当前无法连接到服务器，是否退出？" }, ThreadException(new System.Net.Sockets.SocketException(10061), DialogResult.No));
        }
    }

    /// <summary>The commands and errors that end the program, in SmartClient.exe run as a child process.</summary>
    public class ShellEndingTests : IDisposable
    {
        public void Dispose()
        {
            foreach (var name in new[] { "LOGIN_TRIES", "MENU_CLICKS", "SHELL_THROW" })
                Environment.SetEnvironmentVariable(name, null);
        }

        private static App.Run StartAndLogIn(string dir, string answers, string menu, string raise = null)
        {
            // One correct try, so the copy logs in and reaches the shell before the menu click.
            Environment.SetEnvironmentVariable("LOGIN_TRIES", "100100|zhangsan|123456");
            Environment.SetEnvironmentVariable("MENU_CLICKS", menu);
            // A null raise removes SHELL_THROW, so no error is raised.
            Environment.SetEnvironmentVariable("SHELL_THROW", raise);
            return App.Start(dir, answers, App.Base64("{}"));
        }

        /// <summary>The command lines of the copies of dir's SmartClient.exe that run now; they and the other
        /// programs of dir are killed.
        /// (Under BoxCloser the arguments passed on start with BoxCloser's own.)</summary>
        internal static List<string> NewCopies(string dir)
        {
            var copies = new List<string>();
            // Polls every 100 ms, at most 50 times, and stops after the first pass that finds a
            // copy.
            for (int i = 0; i < 50 && copies.Count == 0; i++)
            {
                Thread.Sleep(100);
                // Process folders in /proc have all-digit names, and their cmdline file holds the
                // arguments separated by NUL bytes.
                foreach (string proc in Directory.GetDirectories("/proc").Where(d => Path.GetFileName(d).All(char.IsDigit)))
                {
                    string[] args;
                    // A process can end between the listing and the read; the resulting
                    // IOException skips it.
                    try { args = File.ReadAllText(Path.Combine(proc, "cmdline")).Split('\0'); }
                    catch (IOException) { continue; }
                    // A process counts as started from dir when its second argument starts with
                    // that folder path.
                    if (args.Length < 2 || !args[1].StartsWith(dir)) continue;
                    if (args[1] == Path.Combine(dir, "SmartClient.exe"))
                        copies.Add(string.Join(" ", args).Trim());
                    Process.GetProcessById(int.Parse(Path.GetFileName(proc))).Kill(); // with the background service left
                }
            }
            return copies;
        }

        [Fact]
        public void Exit_ends_the_program_and_its_background_services()
        {
            string dir = App.FreshCopy();
            App.Run run = StartAndLogIn(dir, "Yes", "Exit");

            Assert.Equal(new[] { "您确定要退出系统吗？" }, run.Boxes);
            // The background service's process ID is read from the copy's folder; after Exit, no
            // /proc entry may exist for it.
            int service = int.Parse(File.ReadAllText(Path.Combine(dir, "BackgroundService.pid")));
            Assert.False(Directory.Exists("/proc/" + service), "the background service still runs");
        }

        [Fact]
        public void Restart_starts_a_new_copy_with_the_same_arguments()
        {
            string dir = App.FreshCopy();
            App.Run run = StartAndLogIn(dir, "Yes", "Restart");

            Assert.Equal(new[] { "您确定要退出系统吗？" }, run.Boxes);
            // The single new copy's command line must end with the program path and the same
            // encoded launch argument.
            Assert.EndsWith("SmartClient.exe " + App.Base64("{}"), NewCopies(dir).Single());
        }

        [Fact]
        public void A_lost_connection_says_so_and_starts_a_new_copy()
        {
            string dir = App.FreshCopy();
            // SHELL_THROW names the exception to raise, and the "OK" answers the one box about the
            // lost session.
            App.Run run = StartAndLogIn(dir, "OK", "", "thread:RenleRix.IceClientCore.LostConnectionException");

            Assert.Equal(new[] { "与服务器链接会话断开，重新启动系统..." }, run.Boxes);
            Assert.EndsWith("SmartClient.exe " + App.Base64("{}"), NewCopies(dir).Single());
        }
    }
}
