/*
 * Handles the shell's menu commands: exit, restart, closing tabbed pages, help, about and font
 * change. Exit and Restart share instance flags: Restart clears IsKillProcess, runs Exit, then
 * reads isExit to learn whether the exit went through before starting a new copy of the program.
 * Exit runs only after isInitCompletely is set, asks for confirmation, unsubscribes from system
 * messages, and asks the application to exit. Unless a form cancels, it then stops background
 * services and kills the process. The remaining handlers act on the active tabbed MDI workspace's
 * parent form.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using SCFBaseLib.Services;
using SCFBaseLib.Workspaces;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.Commands;
using OpenShellInterfaces;
using BaseCommonElements;
using DevExpress.XtraEditors;

namespace SmartClient.Commands
{
    /// <summary>
    /// shell的命令
    /// </summary>
    public class ShellCommands : Controller
    {
        /// <summary>
        /// 初始化是否完成
        /// </summary>
        internal static bool isInitCompletely;
        /// <summary>
        /// 是否正在执行退出命令
        /// </summary>
        internal static bool executeExitCommand;
        /// <summary>
        /// 是否退出系统
        /// </summary>
        private bool isExit = false;
        /// <summary>
        /// 退出时是否结束进程
        /// </summary>
        private bool IsKillProcess = true;
        /// <summary>
        /// 点击退出主菜单时候执行的方法
        /// </summary>
        /// <param name="sender">为了与方法签名符合而必须定义的一个参数，但在这里没有使用</param>
        /// <param name="e">参数</param>
        [CommandHandler("Exit")]
        public void Exit(object sender, EventArgs e)
        {
            // Until the static isInitCompletely flag is true, the command returns at once and
            // changes no state.
            if (ShellCommands.isInitCompletely == false)
            {//初始化没有完成，不允许退出。
                return;
            }

            //提示是否真要退出
            if (DialogResult.Yes== DevExpress.XtraEditors.XtraMessageBox.Show("您确定要退出系统吗？", "确认", MessageBoxButtons.YesNo, MessageBoxIcon.Question))
            {
                //设置等待界面的标题
                SmartClient.Forms.SplashFormGroup.Instance.SetCaption("正在退出");
                // Set before the exit is attempted and reset below if it is cancelled, so Restart
                // sees true only when the exit went ahead.
                isExit = true;

                //取消订阅消息
                try
                {
                    BaseUserInfo loginInfo = InternalAppContext.userInfo;
                    string sysMsgTopic = "SysMsgTopic://Framework/SystemMessage|系统消息主题";
                    // The three topics cover all users, the login unit and the login user; for
                    // unit "U1" and user "P1", the user topic embeds "U1/P1".
                    string unitSysMsgTopic = string.Format("SysMsgTopic://Framework/SystemMessage/{0}|单位级系统消息主题", loginInfo.UnitID);
                    string userSysMsgTopic = string.Format("SysMsgTopic://Framework/SystemMessage/{0}/{1}|用户级系统消息主题", loginInfo.UnitID, loginInfo.UserID);

                    // Each unsubscribe passes the subscriber proxy kept in WorkItem State under
                    // its own key; any failure is swallowed so exiting continues.
                    RenleRix.ICECore.MessageManage.MessageManager.UnSubscribe(base.WorkItem.Services.Get<RenleRix.ICECore.Client.ICommunicationService>(), sysMsgTopic, base.WorkItem.State["33612a47-b813-4ac7-a821-12bd91ee1de9"] as Ice.ObjectPrx);
                    RenleRix.ICECore.MessageManage.MessageManager.UnSubscribe(base.WorkItem.Services.Get<RenleRix.ICECore.Client.ICommunicationService>(), unitSysMsgTopic, base.WorkItem.State["26eb4ae4-8935-4602-a7a1-771480e30769"] as Ice.ObjectPrx);
                    RenleRix.ICECore.MessageManage.MessageManager.UnSubscribe(base.WorkItem.Services.Get<RenleRix.ICECore.Client.ICommunicationService>(), userSysMsgTopic, base.WorkItem.State["d7057d4a-a69a-4b2c-9830-511ecec85c37"] as Ice.ObjectPrx);
                }
                catch
                {
                }

                InternalLogService.Log.Debug("程序开始退出！");
                // Static and set before Application.Exit, so it is already true while the forms
                // handle closing; it is cleared again if the exit is cancelled.
                executeExitCommand = true;

                // Application.Exit fills this in; Cancel is true when a form refused to close.
                System.ComponentModel.CancelEventArgs cancelEventArgs = new System.ComponentModel.CancelEventArgs();

                //退出程序
                try
                {
                    Application.Exit(cancelEventArgs);
                }
                catch (Exception ex)
                {
                    InternalLogService.Log.Fatal("程序退出时异常！", ex);
                    // If Application.Exit throws, the process is killed at once, skipping the
                    // background service shutdown.
                    System.Diagnostics.Process.GetCurrentProcess().Kill();
                    return;
                }

                // On cancel, the flags and the splash screen are reset so the user keeps working
                // and a later Exit starts clean.
                if (cancelEventArgs.Cancel == true)
                {//应用程序不退出
                    InternalLogService.Log.Debug("退出操作被取消！");
                    executeExitCommand = false;
                    isExit = false;
                    SmartClient.Forms.SplashFormGroup.Instance.Hide();
                }
                else
                {//应用程序退出
                    // Background services are stopped before any process kill, so Restart, which
                    // keeps the process alive here, also gets them stopped.
                    LoadBackgroundService.StopAll();
                    //这里停留1秒是必须的，否则后台进程还没有完全停止将强制关闭。
                    System.Threading.Thread.Sleep(1000);
                    LoadBackgroundService.TerminateAll();

                    // A plain Exit kills the process here, while the call made by Restart returns
                    // to it.
                    if (IsKillProcess)
                        System.Diagnostics.Process.GetCurrentProcess().Kill();
                }
            }
            else
            {
                // Declining the dialog leaves isExit false, so Restart starts nothing.
                isExit = false;
            }
        }
        /// <summary>
        /// 重启
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        [CommandHandler("Restart")]
        public void Restart(object sender, EventArgs e)
        {
            if (ShellCommands.isInitCompletely == false)
            {//初始化没有完成，不允许重启。
                return;
            }
            // IsKillProcess is cleared only for this exit, so a later plain Exit kills the process again.
            IsKillProcess = false;
            this.Exit(sender, e);
            IsKillProcess = true;
            // isExit is true only if the user confirmed and no form cancelled the exit.
            if (isExit)
            {//执行了退出操作
                InternalLogService.Log.Debug("程序退出！");
                //启动流程
                string exePath = System.Reflection.Assembly.GetExecutingAssembly().Location;
                // The working directory is moved to the executable's folder before launching, so
                // the new process starts from there.
                if (Environment.CurrentDirectory != Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location))
                    Environment.CurrentDirectory = Path.GetDirectoryName(exePath);

                //获取命令行参数 
                string[] commandParam = Environment.GetCommandLineArgs();

                bool hasStarParam = false;
                // For example, args {exe, "smartclient:open"} set hasStarParam, and the new copy
                // is then started with no arguments.
                if (commandParam != null && commandParam.Length > 0)
                {
                    foreach (var cmdParam in commandParam)
                    {
                        // For example, with args {exe, "-a", "-b"} the child is started with "-a"
                        // "-b", argument zero (the executable path) being left out.
                        if (cmdParam.Contains("smartclient:"))
                        {
                            hasStarParam = true;
                            break;
                        }
                    }
                }
                //2014-12-29重新启动客户端时需要上参数启动不然到StartOnlyOne判断会报错
                if (commandParam.Length > 1 && !hasStarParam)
                {
                    //启动新的客户端
                    System.Diagnostics.Process.Start(exePath, string.Join(" ", commandParam.Skip(1).Select(p => "\"" + p + "\"")));
                }
                else
                    System.Diagnostics.Process.Start(exePath);
            }
        }
        /// <summary>
        /// 关闭
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        [CommandHandler("Close")]
        public void Close(object sender, EventArgs e)
        {
            // Both the parent form and its active child must exist; with no open page the command
            // does nothing.
            if (XtraTabbedMdiWorkspace.ActivatedTabbedMdiWorkspace.ParentMdiForm != null
                && XtraTabbedMdiWorkspace.ActivatedTabbedMdiWorkspace.ParentMdiForm.ActiveMdiChild != null)
            {
                InternalLogService.Log.Debug(string.Format("关闭功能“{0}”！", XtraTabbedMdiWorkspace.ActivatedTabbedMdiWorkspace.ParentMdiForm.ActiveMdiChild.Text));
                XtraTabbedMdiWorkspace.ActivatedTabbedMdiWorkspace.ParentMdiForm.ActiveMdiChild.Close();
            }
        }
        /// <summary>
        /// 关闭所有页
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        [CommandHandler("CloseAll")]
        public void CloseAll(object sender, EventArgs e)
        {
            InternalLogService.Log.Debug("关闭所有功能！");

            if (XtraTabbedMdiWorkspace.ActivatedTabbedMdiWorkspace.ParentMdiForm != null)
            {
                // MdiChildren returns an array, so closing forms during the loop does not change
                // the sequence being walked.
                Form[] childFormArray = XtraTabbedMdiWorkspace.ActivatedTabbedMdiWorkspace.ParentMdiForm.MdiChildren;
                foreach (Form childForm in childFormArray)
                {
                    childForm.Close();
                }
            }
        }
        /// <summary>
        /// 帮助信息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        [CommandHandler("Helper")]
        public void Helper(object sender, EventArgs e)
        {
            HelpProvider helpProvider = new HelpProvider();
            try
            {
                // The help file is looked up as Help\SmartClientHelp.chm under the startup folder;
                // any failure to open it is ignored.
                helpProvider.HelpNamespace = Path.Combine(Application.StartupPath, "Help", "SmartClientHelp.chm");
                Help.ShowHelp(XtraTabbedMdiWorkspace.ActivatedTabbedMdiWorkspace.ParentMdiForm, helpProvider.HelpNamespace, HelpNavigator.TableOfContents);
            }
            catch { }
        }
        /// <summary>
        /// 关于信息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        [CommandHandler("About")]
        public void About(object sender, EventArgs e)
        {
            try
            {
                // With no "AboutWindow" entry, the command shows nothing.
                if (InternalAppContext.ExtendConfigDict.ContainsKey("AboutWindow"))
                {
                    // ShellUtility turns the configured "AboutWindow" value into an instance; if
                    // that instance is not an IAboutWindow, the cast gives null and the next call
                    // throws into the catch below.
                    IAboutWindow aboutWindow = ShellUtility.ShellUtility.GetInstance(InternalAppContext.ExtendConfigDict["AboutWindow"]) as IAboutWindow;
                    Form aboutForm = aboutWindow.GetAboutForm();
                    aboutForm.ShowDialog(XtraTabbedMdiWorkspace.ActivatedTabbedMdiWorkspace.ParentMdiForm);
                }
            }
            catch (Exception ex)
            {
                // Any exception, whether from the configured type or from the form itself, is
                // reported with this message and logged.
                XtraMessageBox.Show("加载关于窗体失败！关于窗体配置项配置错误。", "错误", MessageBoxButtons.OK, MessageBoxIcon.Error);
                InternalLogService.Log.Error("调用关于窗体失败，关于窗体配置错误！", ex);
            }
        }
        /// <summary>
        /// 更换字体
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        [CommandHandler("ChangeFont")]
        public void ChangeFont(object sender, EventArgs e)
        {
            try
            {
                IChangeFontService changeFontService = this.WorkItem.Services.Get<IChangeFontService>();
                // The font service is optional; when it is not registered, the command does
                // nothing.
                if (changeFontService != null)
                    changeFontService.ChangeFont(XtraTabbedMdiWorkspace.ActivatedTabbedMdiWorkspace.ParentMdiForm);
            }
            catch (Exception ex)
            {
                XtraMessageBox.Show("加载字体设置窗体失败！字体设置配置项配置错误。", "错误", MessageBoxButtons.OK, MessageBoxIcon.Error);
                InternalLogService.Log.Error("调用字体设置窗体失败，字体设置窗体配置错误！", ex);
            }
        }
    }
}
