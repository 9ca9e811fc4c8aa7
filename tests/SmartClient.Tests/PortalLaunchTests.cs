/*
 * Tests launches driven by a launch JSON. One test runs the passport authentication service
 * in-process; the rest start a fresh program copy and check its log file and output. Launch copies
 * the program, starts it with "OK" answers and the base64-encoded JSON, and returns the text of
 * the copy's SmartClient.log. Dispose clears FORM_TITLE, which only the document test sets.
 */
using System;
using System.IO;
using BaseCommonElements;
using Microsoft.Practices.CompositeUI;
using RenleRix.ICECore.Client;
using SmartClient.Backdoor;
using SmartClient.CustomCABServices;
using Xunit;

namespace SmartClient.Tests
{
    public class PortalLaunchTests : IDisposable
    {
        private const string Case = "示例检刑诉受[2026]1号";

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("FORM_TITLE", null);
        }

        private static string Launch(string json, out App.Run run)
        {
            string dir = App.FreshCopy();
            run = App.Start(dir, "OK", App.Base64(json));
            return File.ReadAllText(Path.Combine(dir, "Logs", "SmartClient.log"));
        }

        [Fact]
        public void The_launch_json_logs_the_member_in_without_the_login_window()
        {
            // The shared variables come from the launch JSON, and the user info is cleared first,
            // so the assert passes only if Authenticate sets it again.
            SharedVariable.Initialization("{\"DWBM\":\"100100\",\"GH\":\"0001\"}");
            InternalAppContext.userInfo = null;
            var root = new WorkItem();
            root.Services.Add<ICommunicationService>(LoginTests.Communication());
            root.Services.AddNew<PassportAuthenticationService, Microsoft.Practices.CompositeUI.Services.IAuthenticationService>().Authenticate();

            Assert.Equal("zhangsan", InternalAppContext.userInfo.LoginID);
            // The same object must also be stored in the root WorkItem state under the user-info
            // key.
            Assert.Same(InternalAppContext.userInfo, root.State[BaseCommonStateName.UserInfo]);
        }

        [Theory]
        [InlineData("0099")] // unknown
        [InlineData("0002")] // stopped
        [InlineData("0005")] // no role
        public void A_member_who_may_not_log_in_ends_the_program_without_a_shell(string gh)
        {
            App.Run run;
            string log = Launch("{\"DWBM\":\"100100\",\"GH\":\"" + gh + "\"}", out run);

            Assert.Empty(run.Boxes);
            // Only the low seven bits must be zero: 0 and 128 pass, while 255 gives 127 and fails.
            Assert.Equal(0, run.ExitCode & 0x7F);
            // The copy reached authentication, yet no successful login was logged.
            Assert.Contains("Authenticate！", log);
            Assert.DoesNotContain("登录成功！", log);
        }

        [Fact]
        public void A_document_launch_shows_the_document_and_ends()
        {
            // Set so the output line for the shown form can be matched by its title.
            Environment.SetEnvironmentVariable("FORM_TITLE", "起诉书");
            App.Run run;
            Launch("{\"DWBM\":\"100100\",\"GH\":\"0001\",\"BMSAH\":\"" + Case + "\",\"wsbh\":\"1\"}", out run);

            Assert.Contains("FORM: 起诉书|示例市人民检察院 起诉书（示例文书内容）", run.Output);

            // With wsbh not numeric, no FORM line appears in the output.
            Launch("{\"DWBM\":\"100100\",\"GH\":\"0001\",\"BMSAH\":\"" + Case + "\",\"wsbh\":\"一\"}", out run); // not a number
            Assert.DoesNotContain("FORM:", run.Output);
        }

        [Fact]
        public void A_read_only_launch_asks_for_the_case_detail()
        {
            App.Run run;
            string log = Launch("{\"DWBM\":\"100100\",\"GH\":\"0001\",\"BMSAH\":\"" + Case + "\",\"ReadOnly\":\"1\"}", out run);

            // The read-only case-detail topic is fired by MyTaskViewer with the case number and
            // the unit as JSON.
            Assert.Contains("EventTopic EventConst://TaskManage/ReadOnlyCaseDetail|只读个案 fired by SmartClient.Backdoor.MyTaskViewer with {\"BMSAH\":\"" + Case + "\",\"DWBM\":\"100100\"}", log);
        }

        [Fact]
        public void Any_other_launch_opens_the_case_card()
        {
            App.Run run;
            string log = Launch("{\"DWBM\":\"100100\",\"GH\":\"0001\",\"BMSAH\":\"" + Case + "\"}", out run);

            // Without ReadOnly, the case-card topic is fired with the case number and the unit
            // joined by ';' as publisher and with no argument.
            Assert.Contains("EventTopic EventConst://TaskManage/AutoOpenCaseCard|自动打开案卡 fired by " + Case + ";100100 with null", log);
        }
    }
}
