using System;
using System.Linq;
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
        /// The login through the service registered in the root WorkItem, with the program's arguments.
        /// </summary>
        public static void GetUserInfo(out BaseUserInfo userInfo, out BaseUserConfig userConfig)
        {
            ICommunicationService communicationService = InternalAppContext.RootWorkItem.Services.Get<ICommunicationService>();
            Login(communicationService, Environment.GetCommandLineArgs().Skip(1).ToArray(), out userInfo, out userConfig);
        }

        private static void Login(ICommunicationService communicationService, string[] args, out BaseUserInfo userInfo, out BaseUserConfig userConfig)
        {
            userInfo = null;
            userConfig = null;
            using (LoginForm loginForm = new LoginForm(communicationService, args))
            {
                if (loginForm.ShowDialog() != DialogResult.OK || loginForm.UserInfo == null)
                    return;
                userInfo = loginForm.UserInfo;
                string errMsg;
                userConfig = loginForm.UserConfigInfo ?? LoginForm.GetUserConfig(userInfo, out errMsg);
                loginForm.OperateLog(userInfo.UnitID, userInfo.UserID, string.Format("{0}登录系统;", userInfo.UserName));
            }
        }

        public void Authenticate(ref BaseUserInfo userInfo)
        {
            Login(communicationService, args, out userInfo, out userConfig);
        }

        public BaseUserConfig GetUserConfig(BaseUserInfo userInfo, out string remark)
        {
            remark = string.Empty;
            return userConfig ?? LoginForm.GetUserConfig(userInfo, out remark);
        }
    }
}
