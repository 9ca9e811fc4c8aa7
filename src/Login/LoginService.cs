/*
 * Runs the login through a modal LoginForm and caches the settings of the user who logged in, so
 * that GetUserConfig can return them without another lookup. Authenticate clears both outputs
 * first, so a cancelled or failed login leaves the user and the cache null. The static GetUserInfo
 * fetches the instance registered in the root WorkItem and runs that same login.
 */
using System.Windows.Forms;
using BaseCommonElements;
using RenleRix.ICECore.Client;

namespace SmartClient.Login
{
    /// <summary>
    /// 登录服务: shows the login window and hands on the user it logged in and that user's settings.
    /// </summary>
    public class LoginService : OpenShellInterfaces.IAuthenticationService
    {
        private readonly ICommunicationService communicationService;
        private readonly string[] args;
        private BaseUserConfig userConfig;

        public LoginService(ICommunicationService communicationService, string[] args)
        {
            this.communicationService = communicationService;
            this.args = args;
        }

        /// <summary>
        /// The login through the service registered in the root WorkItem.
        /// </summary>
        public static void GetUserInfo(out BaseUserInfo userInfo, out BaseUserConfig userConfig)
        {
            // The cast requires the registered OpenShell IAuthenticationService to be this class.
            // Get with true throws when no such service is registered.
            LoginService service = (LoginService)InternalAppContext.RootWorkItem.Services.Get<OpenShellInterfaces.IAuthenticationService>(true);
            userInfo = null;
            service.Authenticate(ref userInfo);
            userConfig = service.userConfig;
        }

        public void Authenticate(ref BaseUserInfo userInfo)
        {
            userInfo = null;
            userConfig = null;
            using (LoginForm loginForm = new LoginForm(communicationService, args))
            {
                // Cancel, or OK without a user, returns with both userInfo and the cache null.
                if (loginForm.ShowDialog() != DialogResult.OK || loginForm.UserInfo == null)
                    return;
                userInfo = loginForm.UserInfo;
                string errMsg;
                // Settings the form has already loaded are reused. Otherwise they are read for the
                // user, and the error text from that read is dropped.
                userConfig = loginForm.UserConfigInfo ?? LoginForm.GetUserConfig(userInfo, out errMsg);
                // Only a successful login reaches the operation log.
                loginForm.OperateLog(userInfo.UnitID, userInfo.UserID, string.Format("{0}登录系统;", userInfo.UserName));
            }
        }

        public BaseUserConfig GetUserConfig(BaseUserInfo userInfo, out string remark)
        {
            remark = string.Empty;
            // With a cached value, remark stays empty. Before any successful login, the settings
            // are read again and remark carries that read's message.
            return userConfig ?? LoginForm.GetUserConfig(userInfo, out remark);
        }
    }
}
