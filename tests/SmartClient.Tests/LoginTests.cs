/*
 * Tests the password, super-administrator, CA-key and JIT-key logins. Each runs LoginService
 * in-process with a Ui whose scripted steps fill in and submit the LoginForm, then checks the
 * returned member, the boxes shown, the remembered last user and the last line of the server log.
 * LogIn is the shared entry that the other test classes also use: it builds a communication
 * service from the client config, authenticates, and requires that every scripted step was used.
 * The constructor calls Dispose, so the last-user file, the CA config and both key files are
 * removed before and after each test. The case that ends the program runs a fresh copy through
 * App.Start.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BaseCommonElements;
using RenleRix.Common;
using RenleRix.Common.ControlLibrary;
using RenleRix.IceClientCore;
using RenleRix.OrgManage.Models;
using SmartClient.Login;
using Xunit;

namespace SmartClient.Tests
{
    public class LoginTests : IDisposable
    {
        // The login window keeps these beside the running program, which here is the test host.
        internal static readonly string LastUserFile = Path.Combine(Application.StartupPath, "Custom", "LastUser.xml");
        /// <summary>
        /// Removed around every test, so only the JIT test, which writes it itself, sees a CA
        /// setting.
        /// </summary>
        private static readonly string CAConfigFile = Path.Combine(Application.StartupPath, "Config", "CAConfig.xml");

        public LoginTests()
        {
            Dispose();
        }

        public void Dispose()
        {
            // Also runs from the constructor, so each test starts without a remembered user, a CA
            // setting or a key file.
            foreach (string f in new[] { LastUserFile, CAConfigFile, Path.Combine(App.Bin, "CAKey.xml"), Path.Combine(App.Bin, "JitKey.xml") })
                File.Delete(f);
        }

        internal static ClientCommunicationService Communication()
        {
            // Each call builds a new ClientCommunicationService from the client config file with
            // fresh Ice properties, so callers never share an instance.
            return new ClientCommunicationService(Path.Combine(App.Bin, "config", "config.client"), IceContextMode.Client,
                new Ice.InitializationData { properties = Ice.Util.createProperties() });
        }

        /// <summary>The login as the program runs it, the script driving the login window.</summary>
        internal static BaseUserInfo LogIn(Ui ui, params string[] args)
        {
            // args stand for the program's command-line arguments; with none given, the login
            // window is answered by the steps queued on ui.
            var service = new LoginService(Communication(), args);
            BaseUserInfo user = null;
            service.Authenticate(ref user);
            // Fails the test when a queued step was never reached, for example a second attempt
            // scripted after a refusal that did not happen.
            Assert.Equal(0, ui.PendingSteps);
            return user;
        }

        internal static string LastServerLog()
        {
            // Reads the whole log and keeps its last line; an empty log makes Last throw
            // InvalidOperationException.
            return File.ReadLines(Path.Combine(App.Bin, "StubData", "ServerLog.txt")).Last();
        }

        private static void WriteKeyFile(string name, params string[] pairs)
        {
            // Each pair is split on '=', so "PIN=1234" gives Key PIN and Value 1234. A value that
            // contains '=' keeps only its first part, and a pair without '=' throws
            // IndexOutOfRangeException.
            var items = pairs.Select(p => p.Split('=')).Select(p => new KeyValueItem { Key = p[0], Value = p[1] }).ToList();
            // File.Create overwrites an existing key file. XmlSerializer writes the list as an
            // ArrayOfKeyValueItem document, the same shape the CA config test writes by hand.
            using (var s = File.Create(Path.Combine(App.Bin, name)))
                new System.Xml.Serialization.XmlSerializer(items.GetType()).Serialize(s, items);
        }

        [Fact]
        public void A_password_login_returns_the_member_remembers_it_and_is_logged()
        {
            using (var ui = new Ui())
            {
                ui.Do<LoginForm>(f => Assert.True(((CheckBox)f.Controls["ck_defaultFunc"]).Checked)); // ClientSysConfig: IsOpenDefaultFunc 1
                ui.Do<LoginForm>(f => Ui.Login(f, "100100", "zhangsan", "123456"));
                // No arguments, so this is the window login that the queued step answered.
                BaseUserInfo user = LogIn(ui);

                Assert.Equal("0001", user.UserID);
                Assert.Empty(ui.Boxes);
            }
            // Read after the Ui is disposed; a first login records the unit, the login ID and a
            // login count of one.
            string lastUser = File.ReadAllText(LastUserFile);
            Assert.Contains("<UnitId>100100</UnitId>", lastUser);
            Assert.Contains("<LoginID>zhangsan</LoginID>", lastUser);
            Assert.Contains("<LoginCount>1</LoginCount>", lastUser);
            Assert.Contains("登录成功", LastServerLog());
            // A successful login leaves the user config with a font set.
            Assert.NotNull(BaseUserConfig.Instance.Font);
        }

        [Fact]
        public void A_member_whose_settings_record_is_empty_gets_new_settings()
        {
            using (var ui = new Ui())
            {
                // This member's stored settings record is empty, yet the login must complete and
                // leave a settings instance.
                ui.Do<LoginForm>(f => Ui.Login(f, "100100", "zhouba", "123456"));
                LogIn(ui);
            }
            Assert.NotNull(BaseUserConfig.Instance);
        }

        [Fact]
        public void The_next_login_window_shows_the_last_user_and_only_that_unit_until_the_box_is_clicked()
        {
            using (var ui = new Ui())
            {
                ui.Do<LoginForm>(f => Ui.Login(f, "100100", "zhangsan", "123456"));
                // This first login writes the last-user file that the second window reads.
                LogIn(ui);
            }
            using (var ui = new Ui())
            {
                ui.Do<LoginForm>(f =>
                {
                    // The unit box first holds only the remembered unit; clicking it loads the
                    // full list, two items here, with the remembered unit still selected.
                    var units = (ExTreeListComboBoxEdit)f.Controls["cmbBoxTreeList"];
                    Assert.Equal("zhangsan", f.Controls["txtUserName"].Text);
                    Assert.Same(f.Controls["txtPassword"], f.ActiveControl);
                    Assert.Equal(1, units.Items.Count);
                    units.Properties.RaiseClick(units, EventArgs.Empty);
                    Assert.Equal(2, units.Items.Count);
                    Assert.Equal("100100", ((OrgTreeObj)((System.Collections.Generic.List<object>)units.Value)[0]).NodeID);
                    // Passing no unit relies on the remembered unit still being selected in the
                    // box.
                    Ui.Login(f, null, "zhangsan", "123456");
                });
                LogIn(ui);
            }
            // The count rises to two across the two logins.
            Assert.Contains("<LoginCount>2</LoginCount>", File.ReadAllText(LastUserFile));
        }

        [Fact]
        public void A_unit_and_a_user_name_are_asked_for()
        {
            using (var ui = new Ui())
            {
                // Three chained steps answer three showings of the window: a missing unit, an
                // empty user name, then a valid login. Each of the first two shows one box, in
                // that order.
                ui.Do<LoginForm>(f => Ui.Login(f, null, "zhangsan", "123456"))
                  .Do<LoginForm>(f => Ui.Login(f, "100100", "", "123456"))
                  .Do<LoginForm>(f => Ui.Login(f, "100100", "zhangsan", "123456"));
                LogIn(ui);
                Assert.Equal(new[] { "请选择登录单位！", "请输入用户名！" }, ui.Boxes);
            }
        }

        [Theory]
        [InlineData("zhangsan", "654321", "用户名或密码错误，请重新输入！")]
        [InlineData("nobody", "123456", "用户名或密码错误，请重新输入！")] // the server hands back no member
        [InlineData("lisi", "123456", "用户名已经被停职")]
        [InlineData("wangwu", "123456", "用户名已经被删除")]
        [InlineData("zhaoliu", "123456", "用户名已经被删除和停职")]
        [InlineData("sunqi", "123456", "登陆用户未获得相应角色")]
        public void A_refused_login_says_why_and_reaches_the_log_service(string user, string password, string message)
        {
            using (var ui = new Ui())
            {
                // The middle step runs when the window comes back after the refusal and checks
                // that the refusal reached the server log before the valid login is submitted.
                ui.Do<LoginForm>(f => Ui.Login(f, "100100", user, password))
                  .Do<LoginForm>(f => Assert.Contains(message, LastServerLog()))
                  .Do<LoginForm>(f => Ui.Login(f, "100100", "zhangsan", "123456"));
                LogIn(ui);
                Assert.Equal(new[] { message }, ui.Boxes);
            }
        }

        [Fact]
        public void The_third_refused_login_ends_the_program()
        {
            string dir = App.FreshCopy();
            // Three semicolon-separated unit|user|password tries, each with a wrong password, set
            // before the copy starts and cleared in finally.
            Environment.SetEnvironmentVariable("LOGIN_TRIES", "100100|zhangsan|1;100100|zhangsan|2;100100|zhangsan|3");
            try
            {
                App.Run run = App.Start(dir, "", App.Base64("{}"));

                Assert.Equal(new[] { "用户名或密码错误，请重新输入！", "用户名或密码错误，请重新输入！", "错误尝试登录次数已达3次，程序将退出！" }, run.Boxes);
                // Any nonzero exit code passes; the third refusal ends the copy before a last user
                // is written.
                Assert.NotEqual(0, run.ExitCode);
                Assert.False(File.Exists(Path.Combine(dir, "Custom", "LastUser.xml")));
            }
            finally
            {
                Environment.SetEnvironmentVariable("LOGIN_TRIES", null);
            }
        }

        [Fact]
        public void The_super_administrator_logs_in_with_the_day_password_or_the_stored_one()
        {
            // The day password is the fixed prefix followed by today's date as eight yyyyMMdd
            // digits.
            string dayPassword = "tyywsuperadmin" + DateTime.Now.ToString("yyyyMMdd");
            using (var ui = new Ui())
            {
                // The bare prefix is refused with the initial-password message; the day password
                // then logs in.
                ui.Do<LoginForm>(f => Ui.Login(f, "100100", "admin", "tyywsuperadmin"))
                  .Do<LoginForm>(f => Ui.Login(f, "100100", "admin", dayPassword));
                // LogIn returns BaseUserInfo, and the cast holds only if the super administrator
                // comes back as a MemberCode carrying exactly the two management modules.
                var admin = (MemberCode)LogIn(ui);
                Assert.Equal(new[] { "初始密码输入错误，请重新输入！" }, ui.Boxes);
                Assert.Equal(new[] { "OrgManage", "RightManage" }, admin.MoudleList.Select(m => m.FunctionID));
            }
            File.Delete(LastUserFile); // else only the last unit is offered
            using (var ui = new Ui())
            {
                // In this unit the day password is refused and the stored password is accepted.
                ui.Do<LoginForm>(f => Ui.Login(f, "100000", "admin", dayPassword))
                  .Do<LoginForm>(f => Ui.Login(f, "100000", "admin", "admin123"));
                Assert.Equal("admin", LogIn(ui).LoginID);
                Assert.Equal(new[] { "用户名或密码错误，请重新输入！" }, ui.Boxes);
            }
        }

        [Fact]
        public void A_ca_key_logs_in_its_holder_once_the_pin_is_right()
        {
            // The key is not yet signed in (LoggedIn=0), so the PIN is typed into the password
            // box.
            WriteKeyFile("CAKey.xml", "SFZH=110101199001011234", "PIN=1234", "LoggedIn=0");
            using (var ui = new Ui())
            {
                // Wrong PIN first, then the right one. Only the wrong one shows a box, and the
                // login returns the key's holder.
                ui.Do<LoginForm>(f => { f.Controls["txtPassword"].Text = "9999"; ((Button)f.Controls["btnOk"]).PerformClick(); })
                  .Do<LoginForm>(f => { f.Controls["txtPassword"].Text = "1234"; ((Button)f.Controls["btnOk"]).PerformClick(); });
                Assert.Equal("zhangsan", LogIn(ui).LoginID);
                Assert.Equal(new[] { "密码错误，请重新输入！" }, ui.Boxes);
            }
        }

        [Fact]
        public void With_ca_set_to_0_the_jit_key_is_read_instead()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(CAConfigFile));
            // A hand-written CA config sets CA to 0, so the signed-in CA key written next must not
            // log anyone in; the first login still needs the password.
            File.WriteAllText(CAConfigFile, "<ArrayOfKeyValueItem><KeyValueItem><Key>CA</Key><Value>0</Value></KeyValueItem></ArrayOfKeyValueItem>");
            WriteKeyFile("CAKey.xml", "SFZH=110101199001011234", "PIN=1234", "LoggedIn=1");
            using (var ui = new Ui())
            {
                ui.Do<LoginForm>(f => Ui.Login(f, "100100", "zhangsan", "123456")); // no JIT key: the password login
                LogIn(ui);
            }
            WriteKeyFile("JitKey.xml", "SFZH=110101199001011234", "PIN=1234", "LoggedIn=1");
            // No step is queued, so the login must finish from the signed-in JIT key alone.
            using (var ui = new Ui())
                Assert.Equal("zhangsan", LogIn(ui).LoginID); // signed in key: no input at all
        }
    }
}
