/*
 * Logs the user in through the shell's own authentication service and fills the shared
 * InternalAppContext.userInfo and BaseUserConfig.Instance. When the user info carries a table of
 * unit addresses, it collects the distinct FWDZ values, writes two embedded updater files into the
 * startup folder and runs the updater, blocking until it exits. Only then is the plugin
 * configuration service registered. Each stage's failure is shown and logged without ending the
 * method, so the splash screen and the stored font are always applied afterwards.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using BaseCommonElements;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraSplashScreen;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.EventBroker;
using Microsoft.Practices.CompositeUI.Services;
using OpenShellInterfaces;
using SCFBaseLib.Services;
using SmartClient.CumstomCABServices;
using SmartClient.Forms;
using SmartClient.Properties;
using RenleRix.Common.Serialize;
using RenleRix.ICECore.Client;
using RenleRix.OrgManage.ICInterface;
using RenleRix.RightManage.ICInterface;

namespace SmartClient.CustomCABServices
{
    public class CustomAuthenticationService : Microsoft.Practices.CompositeUI.Services.IAuthenticationService
    {
        /// <summary>
        /// CAB injects the root WorkItem before Authenticate runs, and the method resolves every
        /// service through it.
        /// </summary>
        [ServiceDependency]
        public WorkItem RootWorkItem { get; set; }

        /// <summary>
        /// 对接权限服务进行登录验证
        /// </summary>
        public void Authenticate()
        {
            // This is the OpenShellInterfaces authentication interface, not the CAB interface this
            // class implements.
            var authenticationService = RootWorkItem.Services.Get<OpenShellInterfaces.IAuthenticationService>();
            try
            {
                // userInfo is passed by ref so the service can replace the shared instance. A
                // throw here is only reported, so the null check below decides whether to
                // continue.
                authenticationService.Authenticate(ref InternalAppContext.userInfo);
            }
            catch (Exception ex)
            {
                XtraMessageBox.Show("无法启动验证过程！验证过程配置项配置错误。", "错误", MessageBoxButtons.OK, MessageBoxIcon.Error);
                InternalLogService.Log.Error("加载用户验证服务失败！", ex);
            }
            if (InternalAppContext.userInfo != null)
            {
                try
                {
                    string remark;
                    BaseUserConfig.Instance = authenticationService.GetUserConfig(InternalAppContext.userInfo, out remark);

                    // The property is read by reflection on the runtime type. If it is missing,
                    // GetValue throws into the catch below. If its value is not a DataTable, `as`
                    // yields null and no update runs.
                    var UrlAddressList = InternalAppContext.userInfo.GetType().GetProperty("UrlAddressList", BindingFlags.Public | BindingFlags.Instance).GetValue(InternalAppContext.userInfo, null) as DataTable;
                    var UpdateObjectList = new Dictionary<string, string>();
                    string unitUrl = "";
                    if (UrlAddressList != null && UrlAddressList.Rows.Count > 0)
                    {
                        foreach (DataRow dr in UrlAddressList.Rows)
                        {
                            // Rows are keyed by DWBM but de-duplicated by FWDZ. Rows (A,u1),
                            // (B,u1), (C,u2) give {A:u1, C:u2} and unitUrl " u1 u2". A repeated
                            // DWBM with a new FWDZ makes Add throw, which skips the update and the
                            // plugin registration.
                            if (UpdateObjectList == null || !UpdateObjectList.Any(p => p.Value == dr["FWDZ"].ToString()))
                            {
                                UpdateObjectList.Add(dr["DWBM"].ToString(), dr["FWDZ"].ToString());
                                // Each address carries a leading space so the list can follow
                                // "smartclient" directly in the argument string.
                                unitUrl += string.Format(" {0}", dr["FWDZ"]);
                            }
                        }
                    }
                    // The updater runs only when at least one address was collected.
                    if (!String.IsNullOrEmpty(unitUrl))
                    {
                        string AppLifeUpdateControllerPath = Path.Combine(Application.StartupPath, "Kjs.AppLife.Update.Controller.dll");
                        if (File.Exists(AppLifeUpdateControllerPath))
                            File.Delete(AppLifeUpdateControllerPath);
                        // The bytes come from the embedded resource, so the file on disk always
                        // matches the copy built into this program.
                        File.WriteAllBytes(AppLifeUpdateControllerPath, Resources.Kjs_AppLife_Update_Controller);

                        string AppUpdateProgressPath = Path.Combine(Application.StartupPath, "AppUpdateProgress.exe");
                        if (File.Exists(AppUpdateProgressPath))
                            File.Delete(AppUpdateProgressPath);
                        File.WriteAllBytes(AppUpdateProgressPath, Resources.AppUpdateProgress);
                        Process UpdateProcess = new System.Diagnostics.Process();
                        UpdateProcess.StartInfo.FileName = AppUpdateProgressPath;
                        // With UnitID 1001 and addresses u1, u2 the arguments are "1001
                        // smartclient u1 u2".
                        UpdateProcess.StartInfo.Arguments = string.Format("{0} {1}{2}", InternalAppContext.userInfo.UnitID, "smartclient", unitUrl);
                        UpdateProcess.Start();
                        // Login blocks here until the updater exits. Its exit code is not checked.
                        UpdateProcess.WaitForExit();
                        UpdateProcess.Dispose();
                    }
                    // This is reached only if every step above succeeded.
                    RootWorkItem.Services.AddNew<PluginConfigService, IPluginConfigService>();// 添加插件配置服务接口
                }
                catch (Exception ex)
                {
                    XtraMessageBox.Show("获取用户定制信息失败！用户定制信息类型配置错误。", "错误", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    InternalLogService.Log.Error("获取用户定制信息失败！", ex);
                }
            }
            if (SplashScreenManager.Default == null || !SplashScreenManager.Default.IsSplashFormVisible)
                SplashScreenManager.ShowForm(typeof(ShellSplashScreen), false, true);
            // Font holds binary-serialized bytes. When it is null or empty, the default fonts
            // stay.
            if (BaseUserConfig.Instance.Font != null && BaseUserConfig.Instance.Font.Length > 0)
            {
                ISerializeObject oSerializeObject = SerializerCreator.CreateSerializer(SerializeType.Binary);
                MemoryStream ms = new MemoryStream(BaseUserConfig.Instance.Font);
                var font = oSerializeObject.DeserializeObject<Font>(ms);
                BarAndDockingController.Default.AppearancesBar.ItemsFont = font;// 设置字体
                // Sets the default font for all DevExpress appearances, not just the bars set on
                // the line above.
                DevExpress.Utils.AppearanceObject.DefaultFont = font;
            }
        }
    }
}
