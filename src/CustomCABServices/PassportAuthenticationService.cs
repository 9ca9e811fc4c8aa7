/*
 * Authenticates a user who is already identified by the shared variables DWBM and GH, first by
 * looking up the member in the organisation service and then by checking the login with the rights
 * service. Both remote proxies are created lazily and cached in static fields and in the root
 * WorkItem's State, so other code that reads the same keys reuses them. On success the member
 * becomes InternalAppContext.userInfo and is also stored in WorkItem state. Any failure ends the
 * process.
 */
using System;
using System.Windows.Forms;
using BaseCommonElements;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.EventBroker;
using Microsoft.Practices.CompositeUI.Services;
using SCFBaseLib.Services;
using SmartClient.Backdoor;
using RenleRix.ICECore.Client;
using RenleRix.OrgManage.ICInterface;
using RenleRix.OrgManage.Models;
using RenleRix.RightManage.ICInterface;

namespace SmartClient.CustomCABServices
{
    class PassportAuthenticationService : Microsoft.Practices.CompositeUI.Services.IAuthenticationService
    {
        [ServiceDependency]
        public WorkItem RootWorkItem { get; set; }

        /// <summary>
        /// The static cache is shared by all instances. Once it is non-null, it is returned without
        /// consulting WorkItem state.
        /// </summary>
        private static IOrgManagePrx orgMangePrx;

        private static IRightManagePrx rightManagePrx;

        /// <summary>
        /// Lookup order is the static field, then State["rightManagePrx"], and only then a new
        /// proxy built from the "RightManageService.Proxy" configuration, which is stored back into
        /// State.
        /// </summary>
        public IRightManagePrx RightServices
        {
            get
            {
                if (rightManagePrx != null)
                {
                    return rightManagePrx;
                }
                rightManagePrx = (IRightManagePrx)RootWorkItem.State["rightManagePrx"];
                if (rightManagePrx == null)
                {
                    ICommunicationService communicationService = RootWorkItem.Services.Get<ICommunicationService>();
                    rightManagePrx = communicationService.CreateRemoteObj<IRightManagePrx, IRightManagePrxHelper>("RightManageService.Proxy");
                    RootWorkItem.State["rightManagePrx"] = rightManagePrx;
                }
                return rightManagePrx;
            }
        }

        public IOrgManagePrx OrgServices
        {
            get
            {
                if (orgMangePrx != null)
                {
                    return orgMangePrx;
                }
                // The State key is spelled "orgMangePrx". Any other code sharing this proxy must
                // use that exact key.
                orgMangePrx = (IOrgManagePrx)RootWorkItem.State["orgMangePrx"];
                if (orgMangePrx == null)
                {
                    ICommunicationService communicationService = RootWorkItem.Services.Get<ICommunicationService>();
                    orgMangePrx = communicationService.CreateRemoteObj<IOrgManagePrx, IOrgManagePrxHelper>("OrgManageService.Proxy");
                    RootWorkItem.State["orgMangePrx"] = orgMangePrx;
                }
                return orgMangePrx;
            }
        }

        public void Authenticate()
        {
            var eventTopic = RootWorkItem.EventTopics["event://Shell/HideShellForm"];
            InternalLogService.Log.Error("Authenticate！");
            var member = CheckLogin();

            if (member != null)
            {
                InternalAppContext.userInfo = member;
                RootWorkItem.State[BaseCommonStateName.UserInfo] = InternalAppContext.userInfo;
            }
            else
            {
                // Environment.Exit(0) ends the process with exit code 0 whenever CheckLogin
                // returns null, so the shell never loads without a user.
                Environment.Exit(0);
            }
        }

        public MemberCode CheckLogin()
        {
            InternalLogService.Log.Error("CheckLogin！");
            // ztmc is taken from DWBM and the account from GH. Both must be set in SharedVariable
            // before Authenticate runs.
            string ztmc = SharedVariable.Get(SharedVarKeys.DWBM);
            string account = SharedVariable.Get(SharedVarKeys.GH);
            string message = "";
            string dlbm = "N";
            var member = OrgServices.GetMemberCode(ztmc, account, dlbm, "", ref message);
            if (member != null)
            {
                // The member's own DLBM and KL are sent as the credentials. member is passed by
                // ref, so the service may replace it.
                var result = RightServices.CheckLogin(ztmc, member.DLBM, member.KL, ref member, ref message);

                // Any non-empty message counts as failure, even when result is true.
                if (!string.IsNullOrEmpty(message) || !result || member == null)
                {
                    return null;
                }
                else
                {
                    // A member whose SFTZ or SFSC is "Y", or who has no RoleID, is rejected
                    // silently with no log entry.
                    if (member.SFTZ == "Y" || member.SFSC == "Y" || string.IsNullOrEmpty(member.RoleID))
                    {
                        return null;
                    }
                }
                InternalLogService.Log.Error("登录成功！");
                return member;
            }
            else
            {
                InternalLogService.Log.Error("登录失败！");
                
                return null;
            }
        }
    }
}
