/*
 * Tests the start link's token login and the version check that runs before login. Each test
 * instance reads the server-side and local update configuration files, and Dispose writes them
 * back, so a test that rewrites them leaves the next test the original contents. The constructor
 * deletes the last-user file and the updater call record, so each test starts with no remembered
 * user and no recorded updater start. In-process tests drive LoginService through LoginTests.LogIn
 * with a scripted Ui. The refusal cases run a fresh program copy through App.Start and check the
 * message boxes it showed.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace SmartClient.Tests
{
    public class LinkLoginAndUpgradeTests : IDisposable
    {
        /// <summary>
        /// Format template where {0} takes the token and {1} the operation type. The unit code and
        /// user ID are fixed, which is why the auto-login test expects exactly that unit and login
        /// ID back.
        /// </summary>
        internal const string Link = "smartclient://-token:{0}#-dwbm:100100#-uid:zhangsan#-type:{1}";
        private static readonly string ServerUpdateConfig = Path.Combine(App.Bin, "StubData", "Configuration", "Client", "UpdateConfig.xml");
        private static readonly string LocalUpdateConfig = Path.Combine(App.Bin, "BaseLib", "UpdateConfig.xml");
        /// <summary>
        /// Read as the record of updater starts. A test expects either one line naming the program
        /// with its old and new versions, or no file at all.
        /// </summary>
        private static readonly string UpdaterCalls = Path.Combine(Application.StartupPath, "UpdaterCalls.txt");
        /// <summary>
        /// Read once per test instance, because xUnit builds a new instance for each test, and
        /// written back unchanged in Dispose.
        /// </summary>
        private readonly string _serverUpdateConfig = File.ReadAllText(ServerUpdateConfig);
        private readonly string _localUpdateConfig = File.ReadAllText(LocalUpdateConfig);

        public LinkLoginAndUpgradeTests()
        {
            File.Delete(LoginTests.LastUserFile);
            File.Delete(UpdaterCalls);
        }

        public void Dispose()
        {
            File.WriteAllText(ServerUpdateConfig, _serverUpdateConfig);
            File.WriteAllText(LocalUpdateConfig, _localUpdateConfig);
            File.Delete(LoginTests.LastUserFile);
        }

        [Fact]
        public void A_link_with_an_allowed_token_logs_in_by_itself_in_the_links_unit()
        {
            using (var ui = new Ui())
            {
                // No login-window step is queued, so with an allowed token and type 01 the login
                // must finish with no input and show no box.
                var user = LoginTests.LogIn(ui, "e30=", string.Format(Link, "T-AUTO-0001", "01"));

                Assert.Equal("zhangsan", user.LoginID);
                Assert.Equal("100100", user.UnitID);
                Assert.Empty(ui.Boxes);
            }
            // Both asserts read the last line of the server log, and nothing runs between them, so
            // they check the same auto-login entry carrying the token.
            Assert.Contains("外部系统自动登录", LoginTests.LastServerLog());
            Assert.Contains("token:T-AUTO-0001", LoginTests.LastServerLog());
        }

        [Theory]
        [InlineData("", "01", "启动统一软件失败:未传入有效的令牌")]
        [InlineData("T-CARD-0002", "01", "启动统一软件失败:令牌无AutoLogin权限")]
        [InlineData("T-NONE", "02", "启动统一软件失败:令牌无效或已过期")]
        [InlineData("T-AUTO-0001", "03", "启动统一软件失败:功能操作类型 03 有误，请传入有效的类型参数！")]
        public void A_link_without_a_valid_token_or_type_ends_the_program(string token, string type, string message)
        {
            string dir = App.FreshCopy();
            // A separate copy is used because these links end the program; the single "OK" answers
            // the one refusal box expected.
            App.Run run = App.Start(dir, "OK", App.Base64("{}"), string.Format(Link, token, type));

            // Ended by Environment.Exit(0); Mono may then fail finalizing a form and report 255 instead.
            Assert.Equal(new[] { message }, run.Boxes);
            // No remembered user appears in the copy's folder, so the refusal came before any
            // login completed.
            Assert.False(File.Exists(Path.Combine(dir, "Custom", "LastUser.xml")));
        }

        [Fact]
        public void A_lone_link_starts_the_program_and_logs_in_by_itself()
        {
            // Set in this process's environment before the copy starts, and cleared in finally
            // even when an assert fails, so it does not stay set for later tests.
            Environment.SetEnvironmentVariable("MENU_CLICKS", "Exit");
            try
            {
                App.Run run = App.Start(App.FreshCopy(), "Yes", string.Format(Link, "T-AUTO-0001", "01"));

                Assert.Equal(new[] { "您确定要退出系统吗？" }, run.Boxes);
            }
            finally
            {
                Environment.SetEnvironmentVariable("MENU_CLICKS", null);
            }
        }

        [Fact]
        public void A_newer_server_version_records_the_publish_date_and_starts_the_updater()
        {
            // Raising the server version above the local one and moving the publish date makes the
            // version check find an update.
            File.WriteAllText(ServerUpdateConfig, _serverUpdateConfig.Replace("1.0.0.0", "1.2.0.0").Replace("2026-01-01", "2026-12-01"));
            using (var ui = new Ui())
            {
                ui.Do<Login.LoginForm>(f =>
                {
                    // Waits up to about ten seconds (100 tries of 100 ms) for the updater record
                    // before submitting the login, and stops early as soon as the file exists.
                    for (int i = 0; i < 100 && !File.Exists(UpdaterCalls); i++) Thread.Sleep(100);
                    Ui.Login(f, "100100", "zhangsan", "123456");
                });
                LoginTests.LogIn(ui);
            }
            // Single fails if the updater was started more than once.
            Assert.Equal("AppUpdater SmartClient 1.0.0.0 1.2.0.0", File.ReadAllLines(UpdaterCalls).Single());
            // The local config takes the server's publish date, while its application version
            // stays at the old one.
            Assert.Contains("<_PublishDate>2026-12-01</_PublishDate>", File.ReadAllText(LocalUpdateConfig));
            Assert.Contains("<_AppVersion>1.0.0.0</_AppVersion>", File.ReadAllText(LocalUpdateConfig));
        }

        [Fact]
        public void The_same_version_starts_nothing_and_noupdate_logs_the_finished_upgrade()
        {
            using (var ui = new Ui())
            {
                ui.Do<Login.LoginForm>(f =>
                {
                    // Fixed one-second wait for the upgrade entry; with equal versions the log
                    // reports an upgrade from the version to itself.
                    Thread.Sleep(1000);
                    Assert.Contains("由1.0.0.0升级到1.0.0.0", LoginTests.LastServerLog());
                    Ui.Login(f, "100100", "zhangsan", "123456");
                });
                // -noupdate follows the launch argument, and afterwards no updater record may
                // exist.
                LoginTests.LogIn(ui, "e30=", "-noupdate");
            }
            Assert.False(File.Exists(UpdaterCalls));
        }
    }
}
