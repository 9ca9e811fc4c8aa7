/*
 * Runs a borderless login dialog that signs a user in, either through a CA/JIT certificate device
 * or with a unit, a user name and an MD5-hashed password, and leaves UserInfo and UserConfigInfo
 * for the caller. The communication-service constructor builds lazy remote proxies for org, right,
 * configuration and log services into static fields, which every other method and static helper
 * reads, and picks a CA- or JIT-backed CALoginCheck. Load closes the splash and asynchronously
 * compares the server version with the local one, which may launch AppUpdater. It then either
 * drives the CA path or fills the form from command-line arguments and LastUser.xml, possibly
 * pressing OK itself. btnOk_Click validates and sets DialogResult, and an OK close then loads the
 * user's personal configuration in FormClosing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using System.Resources;
using DevExpress.XtraEditors;
using RenleRix.Common.Serialize;
using RenleRix.OrgManage.ICInterface;
using RenleRix.RightManage.ICInterface;
using RenleRix.ConfigurationManage.ICInterface;
using System.Linq;
using RenleRix.Common.ControlLibrary.Core;
using SmartClient.Properties;
using SCFBaseLib.Services;
using RenleRix.Common.FileHelper;
using ShellUtility;
using RenleRix.Logging.ICInterface;
using RenleRix.OrgManage.Models;
using System.Net.Sockets;
using System.Net;
using RenleRix.Common;
using BaseCommonElements;
using SCFBaseLib;
using System.Xml;
using Microsoft.Win32;
using System.Management;
using DevExpress.XtraSplashScreen;
using SmartClient.Forms;
using RenleRix.JitAuth.Client;
using System.Threading;

namespace SmartClient.Login
{
    /// <summary>
    /// 登录窗口
    /// </summary>
    public partial class LoginForm : XtraForm
    {       
        #region    字段
        /// <summary>
        /// Passed as-is to GetConfigurationContent in SupperAdminLogin. In a regular literal each
        /// four-backslash sequence yields two backslash characters in the key.
        /// </summary>
        private const string AdminstratorModuleConfig = "Client\\\\OrgManage\\\\AdminstratorModuleConfig.xml";
        /// <summary>
        /// Shared cap for the CA and password paths. With 3, the first two failures only warn
        /// (tryLoginCount becomes 1, then 2), and the third makes the count 3, which is not below
        /// the cap, so the exit warning shows and the process is killed.
        /// </summary>
        int maxTryLoginCount = 3;
        /// <summary>
        /// Last-login record, loaded from Custom/LastUser.xml or built from arguments. Its UnitId
        /// preselects the unit and its LoginCount is carried forward on success. Load declares a
        /// local of the same name, which shadows this field.
        /// </summary>
        private LastUser _lastUser;

        /// <summary>
        /// Counts failed attempts in both login paths. GetCAuserinfo also increments it when the
        /// server check fails.
        /// </summary>
        private int tryLoginCount;
        /// <summary>
        /// Set in Load only when a CA device is found. It routes btnOk_Click to the CA branch and
        /// picks the login-mode label in the instance OperateLog.
        /// </summary>
        private bool useCALogin;
        /// <summary>
        /// Certificate id read by LoadCALoginUI when GetCAStatus succeeds, and reused by
        /// btnOk_Click instead of calling UserClientVerify.
        /// </summary>
        string loginCaid = string.Empty;
        ArgsModel _argsModel = new ArgsModel();
        /// <summary>
        /// True when GetCAStatus already yielded an id, so btnOk_Click skips PIN verification.
        /// </summary>
        bool cahavelogin = false;
        CALoginCheck _calc = null;
        /// <summary>
        /// Set by SupperAdminLogin when the admin has no stored password. It switches the msgType 2
        /// warning to the initial-password text. InitUnitList has a parameter of the same name that
        /// shadows it.
        /// </summary>
        bool isFirst = false;
        /// <summary>
        /// Holds "true" when the login is driven by arguments or a CA token. GetCmbBoxSelectUnit
        /// then returns the argument unit, GetCmbBoxSelectUnitName returns "", and OperateLog
        /// appends the token.
        /// </summary>
        string auto_autologin = string.Empty;
        /// <summary>
        /// Full key from GetUserWD. When non-empty, ValidateLogin sends it instead of hashing the
        /// password box.
        /// </summary>
        string automd5_pwd = string.Empty;
        /// <summary>
        /// The four proxies are static so that static helpers such as GetUserConfig and the log
        /// methods can reach them. Only the communication-service constructor assigns them.
        /// </summary>
        private static Lazy<IOrgManagePrx> _orgMangePrx = null;
        private static Lazy<IRightManagePrx> _rightManagePrx = null;
        private static Lazy<ConfigurationOperatePrx> _configPrx = null;
        private static Lazy<LoggerPrx> _logService = null;


        /// <summary>
        /// Unit list bound to the combo. It holds either a single cached last-unit node or the full
        /// server list; the combo click handler tells the two apart.
        /// </summary>
        List<OrgTreeObj> source = new List<OrgTreeObj>();

        #endregion


        #region    属性
        /// <summary>
        /// Each Value creates the remote proxy on first access. Until the communication-service
        /// constructor has run, the Lazy fields are null and reading these properties throws
        /// NullReferenceException.
        /// </summary>
        public static IRightManagePrx RightServices => _rightManagePrx.Value;
        public static IOrgManagePrx OrgServices => _orgMangePrx.Value;
        public static ConfigurationOperatePrx ConfigServices => _configPrx.Value;
        internal static LoggerPrx LogService => _logService.Value;

        
        /// <summary>
        /// Assigned by ValidateLogin, SupperAdminLogin or GetCAuserinfo. FormClosing reads it to
        /// load the user's configuration.
        /// </summary>
        public BaseUserInfo UserInfo { get; set; }
        /// <summary>
        /// Filled in FormClosing after an OK close.
        /// </summary>
        public BaseUserConfig UserConfigInfo { get; set; }

        
        #endregion
        
        #region    构造
        /// <summary>
        /// Leaves the static proxies, _args and _calc unassigned, and Load reads all of them.
        /// </summary>
        public LoginForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 构造登录窗口
        /// </summary>
        /// <param name="communicationService"></param>
        public LoginForm(RenleRix.ICECore.Client.ICommunicationService communicationService, string[] args)
        {
            // _args is only stored here; Load parses it into _argsModel after the CA device check.
            InternalLogService.Log.DebugTracker("登录窗体", "开始，LoginForm(ICommunicationService communicationService)", "");

            _args = args;
            _argsModel = new ArgsModel();
            
            InitializeComponent();

            
            // Lazy defers each CreateRemoteObj call until a property is first read, so
            // constructing the form makes no remote call. The string is the proxy name passed to
            // the communication service.
            _orgMangePrx = new Lazy<IOrgManagePrx>(() => communicationService.CreateRemoteObj<IOrgManagePrx, IOrgManagePrxHelper>("OrgManageService.Proxy"));
            _rightManagePrx = new Lazy<IRightManagePrx>(() => communicationService.CreateRemoteObj<IRightManagePrx, IRightManagePrxHelper>("RightManageService.Proxy"));
            _configPrx = new Lazy<ConfigurationOperatePrx>(() => communicationService.CreateRemoteObj<ConfigurationOperatePrx, ConfigurationOperatePrxHelper>("ConfigurationOperate.Proxy"));
            _logService = new Lazy<LoggerPrx>(() => communicationService.CreateRemoteObj<LoggerPrx, LoggerPrxHelper>("LogService.Proxy"));

            // IsCAType returns false only for an explicit CA=0 entry, which selects the JIT
            // client. Both clients are wrapped in CALoginCheck so the rest of the form uses one
            // interface.
            if (!IsCAType())
            {
                JitAuthOperation caOperation = new JitAuthOperation(communicationService);
                InternalLogService.Log.DebugTracker("Jit测试", "LoginForm", "创建caOperation");
                _calc = new CALoginCheck(caOperation);
                InternalLogService.Log.DebugTracker("Jit测试", "LoginForm", "创建caOperation完成");
            }
            else
            {
                RenleRix.CA.Client.CAOperation caOperation = new RenleRix.CA.Client.CAOperation(communicationService);
                InternalLogService.Log.DebugTracker("CA测试", "LoginForm", "创建caOperation");
                _calc = new CALoginCheck(caOperation);
                InternalLogService.Log.DebugTracker("CA测试", "LoginForm", "创建caOperation完成");
            }
            InternalLogService.Log.DebugTracker("登录窗体", "结束，[InjectionConstructor] LoginForm", "");
        }
        /// <summary>
        /// 登录方式，true为CA，false为JIT
        /// </summary>
        /// <returns></returns>
        private bool IsCAType()
        {
            // Defaults to CA (true) when Config/CAConfig.xml is missing, empty, unreadable or has
            // no CA=0 item. For example, a file holding only Key CA with Value 1 returns true, and
            // an exception is logged and also returns true.
            try
            {
                string configPath = Path.Combine(System.Windows.Forms.Application.StartupPath, "Config", "CAConfig.xml");
                if (File.Exists(configPath))
                {
                    var caConfig = ShellUtility.ShellUtility.Deserialize<List<KeyValueItem>>(configPath);
                    //加载CA配置文件
                    if (caConfig != null && caConfig.Count > 0)
                    {
                        // Key and Value are compared as strings, so only the exact value "0"
                        // selects JIT.
                        if (caConfig.Any(p => p.Key.ToString() == "CA" && p.Value.ToString() == "0"))
                        {
                            return false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                InternalLogService.Log.Error("获取登录key的机制", ex);
            }
            return true;
        }

        #endregion

        #region    事件处理


        /// <summary>
        /// Order matters. The version check is started without waiting, the CA device check chooses
        /// the path, arguments are parsed, and then either the CA login or the argument/last-user
        /// path runs, possibly ending in an automatic OK.
        /// </summary>
        private void LoginForm_Load(object sender, EventArgs e)
        {
            // A background thread closes the splash after a short delay. Being a background
            // thread, it cannot keep the process alive.
            Thread t = new Thread(() => {
                Thread.Sleep(20);
                SplashScreenManager.CloseForm(false);
      
            });
            t.IsBackground = true;
            t.Start();

            InternalLogService.Log.DebugTracker("登录窗体", "arscount:", _args.Length.ToString());
            #region 升级
            // The version check is asynchronous, so the login continues while it is pending. A
            // failed request is only logged.
            _configPrx.Value.begin_GetConfigurationContent("Client\\UpdateConfig.xml")
              .whenCompleted(
              (byte[] a) =>
              {
                  InternalLogService.Log.DebugTracker("登录窗体", "开始，获取配置", "");
                  string version = string.Empty;
                  string publishdate = string.Empty;

                  using (MemoryStream ms = new MemoryStream(a))
                  {
                      ISerializeObject serializer = SerializerCreator.CreateSerializer(SerializeType.XmlSerialize);
                      List<KeyValueItem> list = serializer.DeserializeObject<List<KeyValueItem>>(ms);
                      // The loop keeps the last value seen for each key. If no version item
                      // exists, version stays empty and Version.Parse throws, which ends the
                      // callback before any update.
                      foreach (KeyValueItem item in list)
                      {
                          if (item.Key.Equals("version"))
                          {
                              version = item.Value.ToString();
                          }
                          else if (item.Key.Equals("publishdate"))
                          {
                              publishdate = item.Value.ToString();
                          }
                      }
                  }
                  InternalLogService.Log.DebugTracker("登录窗体", "结束，版本好获取成功", "");

                  System.Version new_v = System.Version.Parse(version);

                  // GetAppVerConfig returns "" when the local file cannot be read. new Version("")
                  // then throws, so the callback stops without updating.
                  System.Version current_v = new System.Version(GetAppVerConfig());

                  InternalLogService.Log.DebugTracker("登录窗体", "结束，获取本地配置文件中的版本号", "");

                  // Example: local 1.2.0 against server 1.3.0 starts the update, while equal or
                  // newer local versions skip it.
                  if (current_v < new_v)
                  {
                      // Returns without writing anything when an AppUpdater process is already
                      // running, so a second updater is not launched.
                      if (CheckForAppUpdater())
                      {
                          return;

                      }
                      InternalLogService.Log.DebugTracker("登录窗体", "开始，写发布时间", "");

                      // Writes the server's publish date into the local BaseLib/UpdateConfig.xml
                      // through UpdateConfigManage before the updater starts.
                      string upConfigPath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "BaseLib", "UpdateConfig.xml");
                      RenleRix.TYYW.AppUpdater.configuration upconfig = SerializerCreator.CreateSerializer(SerializeType.XmlSerialize).DeserializeObject<RenleRix.TYYW.AppUpdater.configuration>(upConfigPath);
                      if (upconfig != null)
                      {
                          upconfig._PublishDate = publishdate;
                          RenleRix.TYYW.AppUpdater.UpdateConfigManage.SetUpdateConfig(upconfig);
                      }
                      InternalLogService.Log.DebugTracker("登录窗体", "结束，写发布时间", "");

                      UpdateCore(true, current_v.ToString(), new_v.ToString());

                  }
                  InternalLogService.Log.DebugTracker("登录窗体", "结束，升级过程", "");
              },
              ex => InternalLogService.Log.Error("获取服务端版本号失败！", ex)
              );
            string errorMag;
            // Contains here is LINQ over the array and matches only a whole argument equal to
            // -noupdate. The upgrade record uses _RollBackVersion and _AppVersion from the local
            // config, and any failure is only logged.
            if (_args != null && _args.Length > 0 && _args.Contains("-noupdate"))
            {
                try
                {
                    //检查是否成功了
                    string upConfigPath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "BaseLib", "UpdateConfig.xml");
                    RenleRix.TYYW.AppUpdater.configuration upconfig = SerializerCreator.CreateSerializer(SerializeType.XmlSerialize).DeserializeObject<RenleRix.TYYW.AppUpdater.configuration>(upConfigPath);
                    if (upconfig != null)
                    {
                        OperateLog($"{DateTime.Now},由{upconfig._RollBackVersion}升级到{upconfig._AppVersion}", "客户端升级成功");
                    }
                }
                catch (Exception ex)
                {
                    InternalLogService.Log.Error("填写发布时间失败或添加升级记录失败！", ex);
                }
            }

            #endregion

            #region 检查CA设备

            InternalLogService.Log.DebugTracker("登录窗体", "开始，LoginFormLoad(object sender, EventArgs e)", "");
            errorMag = string.Empty;
            InternalLogService.Log.DebugTracker("登录窗体", "开始，加载CA用户信息", "");
            // The result alone chooses the CA or password path; errorMag is only logged.
            bool ck = _calc.ExistCADevice(out errorMag);
            InternalLogService.Log.DebugTracker("登录窗体", string.Format("开始，CA,caErr:{0}", errorMag), string.Format("ck:{0}", ck.ToString()));

            // Parsed after the CA check but before LoadCALoginUI, which reads _argsModel.PassWord.
            if (_args != null && _args.Length > 0)
                _argsModel = ArgsHelper.GetArgsModel(_args);

            if (ck)
            {
                InternalLogService.Log.DebugTracker("登录窗体", "开始，ExistCADevice", "");
                useCALogin = true;
                // Shows the splash only when it is not already visible. SendCommand needs
                // SplashScreenManager.Default, which ShowForm provides.
                if (SplashScreenManager.Default == null
               || !SplashScreenManager.Default.IsSplashFormVisible)
                    SplashScreenManager.ShowForm(typeof(ShellSplashScreen), false, true);
                SplashScreenManager.Default.SendCommand(ShellSplashScreen.SplashScreenCommand.ShowInfo, "正在使用CA身份认证登录系统...");

                // Watchdog: waits on autoEvent for 120 * 1000 ms = 120 s and runs WaitProc once.
                // If LoadCALoginUI has not returned by then, WaitProc sees a timeout and exits the
                // process. The Set below makes WaitProc unregister instead.
                System.Threading.AutoResetEvent autoEvent = new System.Threading.AutoResetEvent(false);
                TaskInfo ti = new TaskInfo();
                ti.Handle = System.Threading.ThreadPool.RegisterWaitForSingleObject(
                    autoEvent,
                    new System.Threading.WaitOrTimerCallback(WaitProc),
                    ti,
                    120 * 1000, true);


                // May call btnOk_Click synchronously, so the whole CA login runs inside the
                // watchdog window.
                LoadCALoginUI();

                autoEvent.Set();

            }
            else
            {
                //把上一次登录的值复制在界面
                InternalLogService.Log.DebugTracker("登录窗体", "加载上次登录用户信息", "");

                // Stays null unless the arguments carry both a unit and a login id, in which case
                // LoadLastLogin reads LastUser.xml instead.
                LastUser _l = null;

                if (!string.IsNullOrEmpty(_argsModel.LoginUnit)
                    && !string.IsNullOrEmpty(_argsModel.LoginId))
                {

                    string altmsg = string.Empty;
                    // ExitSys terminates the process, so a missing token never reaches the
                    // permission check.
                    if (string.IsNullOrEmpty(_argsModel.Token))
                    {
                        altmsg = "未传入有效的令牌";
                        ExitSys(altmsg);
                    }
                    

                    if (!ClientPermissonManage.CheckPermission(RightServices, _argsModel, out altmsg))
                    {
                        InternalLogService.Log.Error(string.Format("外部系统自动登录失败，传入参数:{0}/错误信息:{1}",_argsModel.Token, altmsg));
                        ExitSys(altmsg);
                    }

                    auto_autologin = "true";
                    // This local shadows the field. The field is only set later, through
                    // LoadLastLogin(_l).
                    LastUser _lastUser = new LastUser()
                    {
                        LoginID = _argsModel.LoginId,
                        UnitId = _argsModel.LoginUnit

                    };
                    _l = _lastUser;

                    #region  获取密钥登陆
                    string md5_pwd = string.Empty;
                    string accessSecretString = string.Empty;
                    string automd5_pwd_all = string.Empty;
                    try
                    {
                        // On failure the error is logged and the key stays empty, so ValidateLogin
                        // falls back to hashing whatever is in the password box.
                        automd5_pwd_all = RightServices.GetUserWD(_argsModel.Token, _argsModel.LoginUnit, _argsModel.LoginId, out accessSecretString);
                        
                    }
                    catch (Exception ex)
                    {
                        InternalLogService.Log.Error(string.Format("获取自动登录密钥异常", ex.Message),ex);
                        
                    }
                    automd5_pwd = automd5_pwd_all;
                    // Only the box text is shortened. Example: a 32-character key puts its first
                    // 22 characters in the box, matching the box's MaxLength of 22, while a key of
                    // 22 or fewer characters, or an empty one, is kept whole. The full key in
                    // automd5_pwd is what gets sent.
                    md5_pwd = (string.IsNullOrEmpty(automd5_pwd_all) || automd5_pwd_all.Length<=22) ? automd5_pwd_all : automd5_pwd_all.Substring(0, 22);
                    InternalLogService.Log.DebugTracker(string.Format("dwbm:{0}", _argsModel.LoginUnit), "", "");
                    #endregion
                    this.txtPassword.Text = md5_pwd;
                    this.txtUserName.Text = _argsModel.LoginId;
                }

                // Adopts _l only when LastUser.xml exists. Otherwise the field stays unset and
                // only the checkbox default is loaded.
                LoadLastLogin(_l);

                // Covers a proxy whose CreateRemoteObj returned null. Reaching this line already
                // forces the Lazy to create it.
                if (RightServices == null)
                {
                    ModuleBaseUserControl.ShowWarning(this, string.Format("组织机构服务端未启动，请选启动组织机构服务端程序！"), "警告");
                }
                InternalLogService.Log.DebugTracker("登录窗体", "开始，加载单位文本信息", "");
                // With a last user holding both a unit name and an id, this binds only that cached
                // unit and skips the server call.
                InitUnitList(true);
                InternalLogService.Log.DebugTracker("登录窗体", "结束，加载单位文本信息", "");

                // _l is non-null only on the argument path, which also sets auto_autologin, so
                // this hides the form and runs the OK handler without user input.
                if (_l != null)
                    if (auto_autologin.ToLower()=="true")
                {
                    this.Hide();
                    btnOk_Click(sender, e);
                }


                // Overwrites the password box whenever a debugger is attached, including text set
                // from arguments.
                if (System.Diagnostics.Debugger.IsAttached)
                    this.txtPassword.Text = "11111111";

            }

            InternalLogService.Log.DebugTracker("登录窗体", "结束，LoginFormLoad(object sender, EventArgs e)", "");

            #endregion
        }

        /// <summary>
        /// 退出
        /// </summary>
        /// <param name="altmsg"></param>
        private static void ExitSys(string altmsg)
        {
            // Shows the message, then ends the process with exit code 0. The Kill call follows as
            // a second step.
            ModuleBaseUserControl.ShowWarning(string.Format("启动统一软件失败:{0}", altmsg), "提示");
            Environment.Exit(0);
            Process.GetCurrentProcess().Kill();
        }

        /// <summary>
        /// 单位列表按键
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cmbBoxTreeList_Properties_Click(object sender, EventArgs e)
        {
            // When the list holds just the cached last unit (one node whose NodeID equals
            // _lastUser.UnitId), the click closes the popup and reloads the full server list. Once
            // reloaded, the list no longer has that single-node shape, so later clicks open
            // normally.
            if ((source != null) && (source.Count == 1) && source.Any(p => p.NodeID == _lastUser?.UnitId))
            {
                cmbBoxTreeList.ClosePopup();
                InitUnitList(false);
            }

        }

        /// <summary>
        /// In the CA branch the result comes from GetCAuserinfo, which sets DialogResult. In the
        /// password branch ValidateLogin decides and this method sets DialogResult itself.
        /// </summary>
        private void btnOk_Click(object sender, EventArgs e)
        {
            string myErr;
            if (useCALogin)
            {
                string pws = string.Empty;
                // An id from GetCAStatus needs no PIN verification.
                if (cahavelogin)
                {
                    this.txtUserName.Text = loginCaid;
                    InternalLogService.Log.DebugTracker("Jit测试", "btnOk_Click", string.Format("获取到 this.txtUserName.Text:{0}", loginCaid));

                    GetCAuserinfo(loginCaid, out myErr);
                }
                else
                {
                    InternalLogService.Log.DebugTracker("Jit测试", "btnOk_Click", "开始UserClientVerify");

                    // UserClientVerify checks the password box text and returns the certificate id
                    // in pws. Even a successful verify falls into the failure branch once
                    // tryLoginCount has reached the cap.
                    if (_calc.UserClientVerify(this.txtPassword.Text, out pws, out myErr) && (tryLoginCount < maxTryLoginCount))
                    {
                        InternalLogService.Log.DebugTracker("Jit测试", "btnOk_Click", string.Format("获取到 caSfz:{0}", pws));
                        this.txtUserName.Text = pws;
                        GetCAuserinfo(pws, out myErr);
                    }
                    else
                    {
                        // Counts failures the same way as the password path: below the cap it
                        // warns and returns, at the cap it kills the process through
                        // btnCancel_Click.
                        SplashScreenManager.CloseForm(false);
                        tryLoginCount++;
                        if (tryLoginCount < maxTryLoginCount)
                        {
                            ModuleBaseUserControl.ShowWarning(this, "密码错误，请重新输入！" + myErr, "警告");
                            return;
                        }
                        else
                        {
                            ModuleBaseUserControl.ShowWarning(this, "错误尝试登录次数已达3次，程序将退出！" + myErr, "警告");
                            this.btnCancel_Click(sender, e);
                        }
                    }
                }
                // When a token came in the arguments, the CA user must match the argument login id
                // and pass the same permission check; otherwise the process ends.
                if (UserInfo != null && _argsModel != null && !string.IsNullOrEmpty(_argsModel.Token))
                {
                    string altmsg = string.Empty;
                    if (!UserInfo.LoginID.Equals(_argsModel.LoginId))
                    {
                        InternalLogService.Log.Error(string.Format("外部系统自动登录失败，传入用户名【{0}】和key的用户名【{1}】不匹配！", _argsModel.LoginId, UserInfo.LoginID));
                        ModuleBaseUserControl.ShowWarning(string.Format("外部系统自动登录失败，传入用户名【{0}】和key的用户名【{1}】不匹配！", _argsModel.LoginId, UserInfo.LoginID),
                            "提示");
                        Environment.Exit(0);
                        Process.GetCurrentProcess().Kill();
                    }

                    if (!ClientPermissonManage.CheckPermission(RightServices, _argsModel, out altmsg))
                    {
                        InternalLogService.Log.Error(string.Format("外部系统自动登录失败，传入参数:{0}/错误信息:{1}", _argsModel.Token,altmsg));
                        ModuleBaseUserControl.ShowWarning(string.Format("CA启动统一软件失败:{0}", altmsg), "提示");
                        Environment.Exit(0);
                        Process.GetCurrentProcess().Kill();
                    }
                    // Marks the session as externally driven, so the instance OperateLog adds the
                    // token to its message.
                    auto_autologin = "true";
                }
            }
            else
            {
                // Filled by ValidateLogin and only read when it fails without an error message.
                int msgType = 0;
                if (SplashScreenManager.Default == null
                || !SplashScreenManager.Default.IsSplashFormVisible)
                    SplashScreenManager.ShowForm(typeof(ShellSplashScreen), false, true);
                SplashScreenManager.Default.SendCommand(ShellSplashScreen.SplashScreenCommand.ShowInfo, "正在验证用户信息...");

                // Success with an empty errMsg closes with OK. Success that still carries an error
                // message closes with Cancel.
                if (ValidateLogin(out myErr, out msgType) && (tryLoginCount < maxTryLoginCount))
                {
                    if (string.IsNullOrEmpty(myErr))
                    {
                        // Setting DialogResult on a form shown with ShowDialog closes it after the
                        // handler returns, which runs FormClosing and loads the user
                        // configuration.
                        base.DialogResult = DialogResult.OK;

                        string selectUnit = GetCmbBoxSelectUnit();
                        
                        string selectUnitName = GetCmbBoxSelectUnitName();
                        // Example: a stored LoginCount of 4 becomes 5, and with no record the
                        // count starts at 1.
                        int login_count = 1;
                        if (_lastUser != null)
                            login_count = _lastUser.LoginCount + 1;

                        //记录历史登录单位和帐号
                        _lastUser = new LastUser() { LoginID = this.txtUserName.Text, UnitId = selectUnit, UnitName=selectUnitName, IsOpenDefaultFunc =this.ck_defaultFunc.Checked,LoginCount= login_count};

                        UpdateLastLogin(_lastUser);
                        
                        return;
                    }
                    else
                    {
                        base.DialogResult = DialogResult.Cancel;
                        return;
                    }
                }
                else
                {
                    // A non-empty errMsg, such as a missing unit or user name or exception text,
                    // is shown without counting an attempt.
                    if (!string.IsNullOrEmpty(myErr))
                    {
                        ModuleBaseUserControl.ShowWarning(this, myErr, "警告");
                        return;
                    }
                    else
                    {
                        SplashScreenManager.CloseForm(false);

                        tryLoginCount++;
                        if (tryLoginCount < maxTryLoginCount)
                        {
                            string tmp_selectedUnit = GetCmbBoxSelectUnit();
                            // Code from ValidateLogin: 0, 1 and 3 come from SFTZ/SFSC
                            // combinations, 4 means no RoleID, and 2 is a plain failure. -1 always
                            // comes with errMsg, so it does not reach this switch, and the default
                            // case returns silently.
                            switch (msgType)
                            {
                                case 0:
                                    ModuleBaseUserControl.ShowWarning(this, "用户名已经被停职", "警告");
                                    LoginExceptionLog(tmp_selectedUnit, "用户名已经被停职");
                                    return;
                                case 1:
                                    ModuleBaseUserControl.ShowWarning(this, "用户名已经被删除", "警告");
                                    LoginExceptionLog(tmp_selectedUnit, "用户名已经被删除");
                                    return;
                                case 2:
                                    // isFirst is set when the super admin has no stored password,
                                    // so the first-login warning text is shown instead.
                                    if (!isFirst)
                                    {
                                        ModuleBaseUserControl.ShowWarning(this, "用户名或密码错误，请重新输入！", "警告");
                                        LoginExceptionLog(tmp_selectedUnit, "用户名或密码错误，请重新输入！");
                                        return;
                                    }
                                    else
                                    {
                                        ModuleBaseUserControl.ShowWarning(this, "初始密码输入错误，请重新输入！", "警告");
                                        LoginExceptionLog(tmp_selectedUnit, "初始密码输入错误，请重新输入！");
                                        return;
                                    }
                                case 3:
                                    ModuleBaseUserControl.ShowWarning(this, "用户名已经被删除和停职", "警告");
                                    LoginExceptionLog(tmp_selectedUnit, "用户名已经被删除和停职");
                                    return;
                                case 4:
                                    ModuleBaseUserControl.ShowWarning(this, "登陆用户未获得相应角色", "警告");
                                    LoginExceptionLog(tmp_selectedUnit, "登陆用户未获得相应角色");
                                    return;
                                default:
                                    return;
                            }
                        }
                        else
                        {
                            // Reached on the third failure with the cap of 3.
                            ModuleBaseUserControl.ShowWarning(this, "错误尝试登录次数已达3次，程序将退出！", "警告");
                            this.btnCancel_Click(sender, e);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Kills the process outright, so no FormClosing runs. It is also reused when the attempt
        /// cap is reached.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            Process.GetCurrentProcess().Kill();
        }
        #endregion

        #region    方法

        /// <summary>
        /// 加载上一次登录所用的帐号
        /// </summary>
        /// <param name="lastUser"></param>
        private void LoadLastLogin(LastUser lastUser)
        {
            // Reads and writes the same Custom/LastUser.xml path as UpdateLastLogin.
            string LastLoginPath = Path.Combine(System.Windows.Forms.Application.StartupPath, "Custom", "LastUser.xml");
            if (File.Exists(LastLoginPath))
            {
                try
                {
                    // A record passed in from arguments wins over the file.
                    if (lastUser == null)
                        _lastUser = SerializerCreator.CreateSerializer(SerializeType.XmlSerialize).DeserializeObject<LastUser>(LastLoginPath);
                    else
                        _lastUser = lastUser;
                    if (_lastUser != null)
                        this.txtUserName.Text = _lastUser.LoginID;
                    // Example: LoginCount 0 with IsOpenDefaultFunc false takes the server default
                    // from GetCheckState, while LoginCount 3 with false keeps false.
                    if (_lastUser == null || (_lastUser.LoginCount == 0 && !_lastUser.IsOpenDefaultFunc))
                    {
                        ck_defaultFunc.Checked = GetCheckState();
                    }
                    else
                    {
                        ck_defaultFunc.Checked = _lastUser.IsOpenDefaultFunc;
                    }


                    // Focuses the password box and returns early, skipping the user-name focus at
                    // the end.
                    this.txtPassword.Select();
                    this.txtPassword.Focus();  //光标置于密码编辑框
                    return;
                }
                catch (Exception ex)
                {
                    // After an error the method falls through and focuses the user name.
                    InternalLogService.Log.Error(string.Format("加载上次登录的单位和用户名出错"), ex);
                }
            }
            else
            {
                ck_defaultFunc.Checked = GetCheckState();
            }
            this.ActiveControl = this.txtUserName;
        }
        /// <summary>
        /// 获取默认功能窗体状态
        /// </summary>
        /// <returns></returns>
        private bool GetCheckState()
        {
            // Synchronous server read. It returns true only when an IsOpenDefaultFunc item has
            // value "1"; null content, a missing key or any exception gives false.
            bool ischeck = false;
            try
            {
                byte[] a = ConfigServices.GetConfigurationContent("Client\\ClientSysConfig.xml");
                if (a != null)
                {
                    using (MemoryStream ms = new MemoryStream(a))
                    {
                        //看服务器端是否有个性化数据
                        ISerializeObject serializer = SerializerCreator.CreateSerializer(SerializeType.XmlSerialize);
                        List<KeyValueItem> list = serializer.DeserializeObject<List<KeyValueItem>>(ms);
                        if (list != null && list.Count > 0)
                            if (list.Any(p => p.Key == "IsOpenDefaultFunc"))
                                ischeck = list.Find(p => p.Key == "IsOpenDefaultFunc").Value.ToString() == "1";

                    }
                }
            }
            catch (Exception ex)
            {
                InternalLogService.Log.Error("获取登录窗体默认选中项异常。", ex);
            }
            return ischeck;
        }

        /// <summary>
        /// 初始化单位列表
        /// </summary>
        private void InitUnitList(bool isFirst)
        {
            // A fresh list is built on every call, so the combo is rebound from scratch.
            try
            {
                source = new List<OrgTreeObj>();

                cmbBoxTreeList.TreeListEx.OptionsSelection.EnableAppearanceFocusedCell = false;

                string errorMsg = string.Empty;

                // isFirst true with a record holding both unit name and id binds only that node.
                // Otherwise, including every call from the combo click, the server list is
                // fetched.
                if (_lastUser != null && isFirst)
                {
                    if (!string.IsNullOrEmpty(_lastUser.UnitName)
                        && !string.IsNullOrEmpty(_lastUser.UnitId))
                    {
                        source.Add(new OrgTreeObj()
                        {
                            NodeID = _lastUser.UnitId,
                            NodeText = _lastUser.UnitName
                        });
                    }


                    if (source == null || source.Count == 0)
                    {
                        source = OrgServices.GetUnitListWithNoLogin(out errorMsg);
                    }
                }
                else
                {
                    source = OrgServices.GetUnitListWithNoLogin(out errorMsg);
                }

                // An empty list or a non-empty errorMsg leaves the previous binding and shows a
                // warning.
                if (source.Count > 0 && string.IsNullOrEmpty(errorMsg))
                {
                    // Nodes are keyed by NodeID and nested by ParentNodeID. The single cached node
                    // has no parent and shows as a root.
                    cmbBoxTreeList.DataProvider.ProviderData = new TreeDataProviderData
                    {
                        EnumDataType = DataSourceType.UnEditor,
                        KeyFieldName = "NodeID",
                        ParentFieldName = "ParentNodeID",
                        ColumnNames = new string[] { "NodeText" },
                    };
                    cmbBoxTreeList.DataProvider.DataSource = source;
                    if (_lastUser != null)
                    {
                        object defaultvalue = _lastUser.UnitId;
                        // Preselects the last-used unit by id, whether the list is cached or full.
                        cmbBoxTreeList.SetDefaultVaulesByID(defaultvalue);

                    }
                }
                else
                {
                    InternalLogService.Log.Error(string.Format("获取单位列表失败{0}", errorMsg));
                    ModuleBaseUserControl.ShowWarning(this, string.Format("获取单位列表失败（{0}），请联系系统管理员。", errorMsg), "警告");
                }
            }
            catch (Exception ex)
            {
                InternalLogService.Log.Error(string.Format("初始化单位列表失败"), ex);
                ModuleBaseUserControl.ShowWarning(this, string.Format("初始化单位列表失败（{0}），请联系系统管理员。", ex.Message), "警告");
            }
        }

        /// <summary>
        /// 获取下拉框选中的单位
        /// </summary>
        /// <returns></returns>
        private string GetCmbBoxSelectUnit()
        {
            // In automatic mode the argument unit is used and the combo is ignored.
            if (auto_autologin.ToLower()=="true")
            {
                return _argsModel.LoginUnit;
            }
            else
            {
                string unitId = string.Empty;
                if (!Equals(cmbBoxTreeList.DataProvider.Value, null))
                {
                    // Value holds the selected objects, and the first one's NodeID is returned.
                    // With no selection the result is "", which ValidateLogin reports as a missing
                    // unit.
                    List<object> list = cmbBoxTreeList.DataProvider.Value as List<object>;
                    if (list != null && list.Count > 0)
                        unitId = (list[0] as OrgTreeObj).NodeID;
                    else
                        return unitId;
                } 
   
                return unitId;
            }
        }

        /// <summary>
        /// 检查功能权限
        /// </summary>
        private void CheckQX() {
            // Loads the user's rights for a fixed function id, loads the case row for
            // _argsModel.Parameter, then scans each right's XML for a matching MpCompetences
            // entry. Any load error or no match ends the process.
            List<string> itemInfo = null;
            try
            {
                string errMsg = string.Empty;
                itemInfo = RightServices.GetFuncRightByFuncId(UserInfo.UnitID,UserInfo.UserID,"1000000047",out errMsg);
                if (!string.IsNullOrEmpty(errMsg) ||  itemInfo == null || itemInfo.Count == 0)
                {
                    InternalLogService.Log.Error(string.Format("权限数量：{0}", itemInfo.Count));
                    ModuleBaseUserControl.ShowWarning("获取人员权限错误:" + errMsg, "提示");
                    Environment.Exit(0);
                }
            }
            catch (Exception ex)
            {
                ModuleBaseUserControl.ShowWarning("获取人员权限错误:" + ex.Message, "提示");
                InternalLogService.Log.Error(string.Format("获取人员权限错误：{0}", ex.ToString()));
                Environment.Exit(0);
            }

            bool isQX = false;
            string errMsg2 = string.Empty;
            DataTable ajjbxx_data = null;
            try
            {
                ajjbxx_data = RightServices.GetAjxx(_argsModel.Parameter,out errMsg2);
                if (!string.IsNullOrEmpty(errMsg2) || ajjbxx_data == null || ajjbxx_data.Rows.Count == 0)
                {
                    InternalLogService.Log.Error(string.Format("传入BMSAH：{0}", _argsModel.Parameter));
                    ModuleBaseUserControl.ShowWarning("获取案件信息错误:" + errMsg2, "提示");
                    Environment.Exit(0);
                }
            }
            catch (Exception ex)
            {
                InternalLogService.Log.Error(string.Format("传入BMSAH：{0}", _argsModel.Parameter));
                InternalLogService.Log.Error(string.Format("获取案件信息错误：{0}", ex.ToString()));
                Environment.Exit(0);
            }
            // Only the first case row is used. These five columns feed the match below.
            string ajlb = ajjbxx_data.Rows[0]["AJLB_BM"].ToString();
            string ajbm = ajjbxx_data.Rows[0]["CBBM_BM"].ToString();
            string ajzt = ajjbxx_data.Rows[0]["AJZT"].ToString();
            string cbr_gh = ajjbxx_data.Rows[0]["CBRGH"].ToString();
            string cbdw_bm = ajjbxx_data.Rows[0]["CBDW_BM"].ToString();
            // Stops at the first right with a match: the inner break leaves the foreach and isQX
            // ends the outer loop.
            for (int i = 0; i < itemInfo.Count; i++) {
                if (isQX) {
                    break;
                }
                TextReader tr = new StringReader(itemInfo[i]);
                XmlDocument dom_doc = new XmlDocument();
                dom_doc.Load(tr);
                XmlNodeList nodelist1 = dom_doc.GetElementsByTagName("MpCompetences");
                XmlNodeList nodes = nodelist1[0].ChildNodes;
                foreach (XmlNode n1 in nodes)
                {
                    XmlNodeList Each_nodes = n1.ChildNodes;

                    // If the user's unit equals CBDW_BM, an entry needs child 0 = "1" and child 2
                    // = CBBM_BM. Otherwise it needs child 0 = "2" and child 2 = AJLB_BM. Both need
                    // child 3 to have its first "1" after position 0: "01" gives index 1 and
                    // passes, "10" gives 0 and does not.
                    if (UserInfo.UnitID == cbdw_bm)
                    {
                        if (Each_nodes[0].InnerText == "1" && Each_nodes[2].InnerText == ajbm && Each_nodes[3].InnerText.IndexOf("1") > 0)
                        {
                            isQX = true;
                            break;
                        }
                        else
                            continue;
                    }
                    else
                    {
                        if (Each_nodes[0].InnerText == "2" && Each_nodes[2].InnerText == ajlb && Each_nodes[3].InnerText.IndexOf("1") > 0)
                        {
                            isQX = true;
                            break;
                        }
                        else
                            continue;
                    }
                }
            }
            // No matching entry across all rights ends the process after the warning.
            if (!isQX)
            {
                ModuleBaseUserControl.ShowWarning(string.Format("没有该案件查看权限!"), "提示");
                Environment.Exit(0);
            }

        }
        /// <summary>
        /// 获取CA验证后的用户信息
        /// </summary>
        /// <param name="caSfz">失败为空</param>
        /// <param name="errMsg"></param>
        private void GetCAuserinfo(string caSfz, out string errMsg)
        {
             // An empty caSfz sets Cancel. A null user shows one warning, or two when errMsg is
             // non-empty, and returns without touching DialogResult.
             errMsg = string.Empty;
            if (!string.IsNullOrEmpty(caSfz))
            {
                if (SplashScreenManager.Default == null
               || !SplashScreenManager.Default.IsSplashFormVisible)
                    SplashScreenManager.ShowForm(typeof(ShellSplashScreen), false, true);
                SplashScreenManager.Default.SendCommand(ShellSplashScreen.SplashScreenCommand.ShowInfo, "正在验证用户信息...");
                MemberCode userInfo;
                bool isSuccess = RightServices.CheckCALogin(caSfz, out userInfo, out errMsg);
                if (userInfo == null)
                {
                    if (!string.IsNullOrEmpty(errMsg))
                        ModuleBaseUserControl.ShowWarning(this, string.Format("获取用户信息失败:{0}", errMsg), "警告");
                    ModuleBaseUserControl.ShowWarning(this, "获取用户信息失败", "警告");
                    return;
                }
                // Each SFTZ/SFSC combination with a Y returns after a warning, leaving
                // DialogResult unchanged.
                if (userInfo.SFTZ == "Y" && userInfo.SFSC == "N")
                {
                    ModuleBaseUserControl.ShowWarning(this, "用户名已经被停职", "警告");
                    return;
                }
                if (userInfo.SFSC == "Y" && userInfo.SFTZ == "N")
                {
                    ModuleBaseUserControl.ShowWarning(this, "用户名已经被删除", "警告");
                    return;
                }
                if (userInfo.SFTZ == "Y" && userInfo.SFSC == "Y")
                {
                    ModuleBaseUserControl.ShowWarning(this, "用户名已经被删除和停职", "警告");
                    return;
                }
                // OK is set before checking isSuccess, so a failed check overwrites it with
                // Cancel. The last value set is what the form ends with.
                base.DialogResult = DialogResult.OK;
                if (isSuccess && userInfo != null && string.IsNullOrEmpty(errMsg))
                {
                    UserInfo = userInfo;
                }
                else
                {

                    // The only place the CA path counts an attempt after verification.
                    tryLoginCount++;
                    ModuleBaseUserControl.ShowWarning(this, "登录失败！" + errMsg, "警告");
                    base.DialogResult = DialogResult.Cancel;
                    return;

                }
                return;
            }
            base.DialogResult = DialogResult.Cancel;
            return;
        }

        /// <summary>
        /// 验证登录信息
        /// </summary>
        /// <param name="errMsg"></param>
        /// <returns></returns>
        private bool ValidateLogin(out string errMsg, out int msgType)
        {
            // Checks run in order: unit, user name, password value, then the admin or server
            // check. Each early failure returns msgType -1 with a message.
            errMsg = null;
            bool isJyy = false;
            PassWordToMD5 passWordMD5 = new PassWordToMD5();
            try
            {
                string selectUnitID = GetCmbBoxSelectUnit();
                if (string.IsNullOrEmpty(selectUnitID))
                {
                    errMsg = "请选择登录单位！";
                    msgType = -1;
                    return false;
                }

                string userID = this.txtUserName.Text;
                if (string.IsNullOrEmpty(userID))
                {
                    errMsg += "请输入用户名！";
                    msgType = -1;
                    return false;
                }
                // The automatic key wins. Otherwise the password box text is MD5-hashed, and an
                // empty result is sent as null.
                string passWord =(string.IsNullOrEmpty(automd5_pwd)) ? passWordMD5.getMd5Hash(this.txtPassword.Text) : automd5_pwd;//自动登录
                passWord = string.IsNullOrEmpty(passWord) ? null : passWord;
                // Trimmed and lowercased, so " Admin " also takes the local super-admin path.
                if (userID.Trim().ToLower() == "admin")
                {
                    isJyy = SupperAdminLogin(selectUnitID, userID, passWord, out errMsg);
                }
                else
                {                    
                    MemberCode loginedMemberCode;
                    isJyy = RightServices.CheckLogin(selectUnitID, userID, passWord,out loginedMemberCode, out errMsg);
                    // The ?. operator lets a null member skip these checks. The Y/N combinations
                    // map to msgType 0, 1 and 3.
                    if (loginedMemberCode?.SFTZ == "Y" && loginedMemberCode.SFSC == "N")
                    {
                        msgType = 0;
                        return isJyy = false;
                    }
                    if (loginedMemberCode?.SFSC == "Y" && loginedMemberCode.SFTZ == "N")
                    {
                        msgType = 1;
                        return isJyy = false;
                    }
                    if (loginedMemberCode?.SFTZ == "Y" && loginedMemberCode.SFSC == "Y")
                    {
                        msgType = 3;
                        return isJyy = false;
                    }
                    // A passing check whose member has an empty RoleID is rejected with msgType 4.
                    if (isJyy && loginedMemberCode != null && string.IsNullOrEmpty(loginedMemberCode.RoleID))
                    {
                        msgType = 4;
                        return isJyy = false;
                    }
                    // UserInfo is assigned only when the check passes with no error message.
                    if (isJyy && loginedMemberCode != null && string.IsNullOrEmpty(errMsg))
                    {
                        UserInfo = loginedMemberCode;
                        isJyy = true;
                    }


                }
            }
            catch (Ice.ConnectFailedException ce)
            {
                throw;
            }
            catch (Exception ex)
            {
                errMsg += ex.Message;
                isJyy = false;
            }
            // Every path that reaches this line reports 2, success included. Callers read msgType
            // only on failure.
            msgType = 2;
            return isJyy;
        }

        /// <summary>
        /// 获取默认选中的图片
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        private byte[] GetDefaultImg(string type)
        {
            // Type "2" selects gn.png and anything else fl.png. A missing file returns null.
            string path = Path.Combine(System.Windows.Forms.Application.StartupPath, "Images", "fl.png");
            if (type == "2")
                path= Path.Combine(System.Windows.Forms.Application.StartupPath, "Images", "gn.png");

            System.IO.Stream stream = null;
           
            if (!File.Exists(path))
                return null;       

            using (stream = File.OpenRead(path))
                return RenleRix.Common.FileHelper.StreamConvert.ConvertStreamToBytes(stream);

        }

        /// <summary>
        /// 获取下拉框选中的单位名称
        /// </summary>
        /// <returns></returns>
        private string GetCmbBoxSelectUnitName()
        {
            // In automatic mode no unit name is stored.
            if (auto_autologin.ToLower()=="true")
            {
                return "";
            }
            string unitName = string.Empty;

            
            // Takes the text of the first selected node, or "" when the list is empty.
            List<object> list = cmbBoxTreeList.DataProvider.Value as List<object>;
            if (list.Count > 0)
                unitName = (list[0] as OrgTreeObj).NodeText;
      

            return unitName;
        }


        /// <summary>
        /// 更新最近登录
        /// </summary>
        private void UpdateLastLogin(LastUser lastUser)
        {
            // Creates the Custom folder when absent. Serialization errors are only logged.
            string LastLoginPath = Path.Combine(System.Windows.Forms.Application.StartupPath, "Custom", "LastUser.xml");
            string LastLoginFolder = Path.GetDirectoryName(LastLoginPath);
            if (!Directory.Exists(LastLoginFolder))
                Directory.CreateDirectory(LastLoginFolder);
            try
            {
                SerializerCreator.CreateSerializer(SerializeType.XmlSerialize).SerializeObject <LastUser>(lastUser, LastLoginPath);
            }
            catch (Exception ex)
            {
                InternalLogService.Log.Error(string.Format("保存登陆信息出错"), ex);
            }
        }

        /// <summary>
        /// 超级管理员登录
        /// </summary>
        /// <param name="UnitID"></param>
        /// <param name="userID"></param>
        /// <param name="passWord"></param>
        private bool SupperAdminLogin(string UnitID, string userID, string passWord, out string errMsg)
        {
            // Builds the admin identity locally from the unit and user id. UserInfo is assigned
            // further down before the password check, so it is set even when login fails.
            MemberCode member = new MemberCode();
            member.DWBM = UnitID;
            member.LoginID = userID;
            member.UnitID = UnitID;
            member.UserName = userID;
            errMsg = null;
            SupperAdmin supperAdmin = RightServices.GetSupperAdmin(UnitID, out errMsg);

            // Module rights come from the server config file. When it is missing, a warning is
            // shown and the list stays unset.
            byte[] modulesArray = ConfigServices.GetConfigurationContent(AdminstratorModuleConfig);
            if (modulesArray != null)
                member.MoudleList = SetDefaultAuthor(modulesArray);
            else
                ModuleBaseUserControl.ShowWarning(this, string.Format("读取权限信息配置文件失败，请联系系统管理员。"), "警告");
            UserInfo = member;
            // A server error from GetSupperAdmin fails the login after UserInfo was assigned.
            if (!string.IsNullOrEmpty(errMsg))
                return false;
            //如果是第一次登录操作

            if (supperAdmin == null||string.IsNullOrEmpty(supperAdmin.PSWD))
            {
                isFirst = true;
                // With no stored password, the expected value is an MD5 built from a fixed prefix
                // and today's local date (yyyyMMdd), so the accepted value changes each day.
                if (passWord == new PassWordToMD5().getMd5Hash("tyywsuperadmin" + System.DateTime.Now.ToString("yyyyMMdd")))
                {
                    UserInfo.Password = "";
                    return true;
                }
                return false;

            }
            // Exact, case-sensitive comparison of the stored value with the hash or key sent from
            // ValidateLogin.
            if (supperAdmin.PSWD == passWord)
            {
                UserInfo.Password = supperAdmin.PSWD;
                return true;
            }
            return false;

        }
        /// <summary>
        /// 序列化管理员权限
        /// </summary>
        /// <param name="buffer"></param>
        /// <returns></returns>
        private List<FunctionItem> SetDefaultAuthor(byte[] buffer)
        {
            // Turns the config bytes into an AdminAuthorList and returns its SupperAdminAuthor
            // list.
            MemoryStream stream = new MemoryStream(buffer);
            ISerializeObject deserializeObject = SerializerCreator.CreateSerializer(SerializeType.XmlSerialize);
            AdminAuthorList authorList = deserializeObject.DeserializeObject<AdminAuthorList>(stream);
            return authorList.SupperAdminAuthor;
        }
        #endregion

        #region    全局变量

        /// <summary>
        /// Set by the communication-service constructor. Load reads its Length directly.
        /// </summary>
        private string[] _args;

        /// <summary>
        /// Carries the registered wait handle to WaitProc. Handle is assigned only after
        /// RegisterWaitForSingleObject returns, so a callback that runs earlier sees null and
        /// returns.
        /// </summary>
        public class TaskInfo
        {
            public System.Threading.RegisteredWaitHandle Handle = null;
        }

        #endregion

        /// <summary>
        /// 回调线程
        /// </summary>
        /// <param name="state"></param>
        /// <param name="timedOut"></param>
        public void WaitProc(object state, bool timedOut)
        {
            // A timeout logs and exits the process. A signal unregisters the wait so it does not
            // stay registered.
            TaskInfo ti = state as TaskInfo;

            if (!timedOut)
            {
                if (ti.Handle == null)
                {
                    return;
                }

                ti.Handle.Unregister(null);
            }
            else
            {
                InternalLogService.Log.Error("CA身份认证登录系统，连接超时！");
                Environment.Exit(0);
                return;
            }
        }

        private void LoadCALoginUI()
        {
            // The fixed unit text is display only; the CA path never reads the combo.
            string tempId = string.Empty;
            this.cmbBoxTreeList.Text = "统一业务平台CA使用单位";

            // On success the stored id drives btnOk_Click through the cahavelogin branch, so the
            // password box content is never checked there.
            if (_calc.GetCAStatus(out tempId))
            {
                cahavelogin = true;
                this.txtUserName.Text = tempId;
                if (string.IsNullOrEmpty(_argsModel.PassWord))
                {
                    // Masked placeholder for display only.
                    this.txtPassword.Text = "********";
                }
                else
                {
                    this.txtPassword.Text = _argsModel.PassWord;
                }
                loginCaid = tempId;
                InternalLogService.Log.DebugTracker("Jit测试", "LoadCALoginUI", string.Format("caSfz:{0}", tempId));

                // Passing nulls works because btnOk_Click and btnCancel_Click never read sender or
                // e.
                btnOk_Click(null, null);
            }
            else
            {
                // Without a stored id, an anonymous name is shown and the PIN must be verified. A
                // password from arguments triggers OK at once; otherwise the form waits for input.
                cahavelogin = false;
                this.txtUserName.Text = "CAuser_Anonymity";
                if (string.IsNullOrEmpty(_argsModel.PassWord))
                {
                    this.txtPassword.Text = "";
                    this.txtPassword.Focus();
                }
                else
                {
                    this.txtPassword.Text = _argsModel.PassWord;
                    InternalLogService.Log.DebugTracker("Jit测试", "LoadCALoginUI", "pwd");

                    btnOk_Click(null, null);
                }

            }
            // Closes the splash on both branches once the synchronous login attempt returns.
            DevExpress.XtraSplashScreen.SplashScreenManager.CloseForm(false);
        }
        /// <summary>
        /// Offset of the cursor inside the form at drag start.
        /// </summary>
        private Point _mousePosition;
        private bool _isMoving;
        private void DialogForm_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                _isMoving = true;
                // Converts the click point on panelHead to form coordinates. Y needs no offset
                // because the panel is docked at the top, at y = 0. Example: a click at (30, 10)
                // stores (30, 10), and a cursor later at screen (500, 300) moves the form to (470,
                // 290).
                _mousePosition = new Point((sender as Control).Location.X + e.X, e.Y);
            }
        }

        private void DialogForm_MouseMove(object sender, MouseEventArgs e)
        {
            // Control.MousePosition is in screen coordinates, so subtracting the stored offset
            // keeps the grabbed point under the cursor.
            if (_isMoving)
                this.Location = new Point(Control.MousePosition.X - _mousePosition.X, Control.MousePosition.Y - _mousePosition.Y);

        }

        private void DialogForm_MouseUp(object sender, MouseEventArgs e)
        {
            _isMoving = false;
        }

        /// <summary>
        /// Holds the main window handle of the AppUpdater process found by CheckForAppUpdater. The
        /// process scan runs only while it is 0.
        /// </summary>
        public static nint formHander = 0;
        /// <summary>
        /// 统一软件升级
        /// </summary>
        /// <returns></returns>
        private static void UpdateCore(bool needUpdate, string current_v, string new_v)
        {
            // Skipped when a debugger is attached. It rewrites the updater DLL, exe and config
            // from embedded resources, then starts AppUpdater with "SmartClient current new", for
            // example "SmartClient 1.2.0 1.3.0". This process keeps running, and IO or start
            // errors are only logged.
            try
            {
                if (!Debugger.IsAttached & needUpdate)
                {
                    string kjsAppLife_updateController_path = Path.Combine(Application.StartupPath, "Kjs.AppLife.Update.Controller.dll");
                    if (File.Exists(kjsAppLife_updateController_path))
                        File.Delete(kjsAppLife_updateController_path);
                    File.WriteAllBytes(kjsAppLife_updateController_path, Resources.Kjs_AppLife_Update_Controller);


                    string AppUpdaterpath = Path.Combine(Application.StartupPath, "AppUpdater.exe");
                    if (File.Exists(AppUpdaterpath))
                        File.Delete(AppUpdaterpath);
                    File.WriteAllBytes(AppUpdaterpath, Resources.AppUpdater);

                    string AppUpdaterpath2 = Path.Combine(Application.StartupPath, "AppUpdater.exe.config");
                    if (File.Exists(AppUpdaterpath2))
                        File.Delete(AppUpdaterpath2);
                    File.WriteAllText(AppUpdaterpath2, Resources.AppUpdater_exe);

                    System.Diagnostics.ProcessStartInfo startinfo = new System.Diagnostics.ProcessStartInfo();
                    startinfo.FileName = AppUpdaterpath;
                    //启动参数
                    startinfo.Arguments = string.Format("SmartClient {0} {1}", current_v, new_v);
                    Process.Start(startinfo);


                }


            }
            catch (Exception ex)
            {
                InternalLogService.Log.Error(string.Format("升级程序启动失败:{0}", ex.Message), ex);
            }


        }

        /// <summary>
        /// Cache for GetAppVerConfig, shared by all instances.
        /// </summary>
        private static string _version = string.Empty;

        public static string GetAppVerConfig()
        {

            // Reads the text of the last child of configuration/_AppVersion once. On failure it
            // returns "" and leaves the cache empty, so the next call reads the file again.
            if (string.IsNullOrEmpty(_version))
            {
                try
                {
                    XmlDocument xml = new XmlDocument();
                    string updateFullName = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "BaseLib", "UpdateConfig.xml");
                    xml.Load(updateFullName);
                    _version = xml.SelectSingleNode("configuration/_AppVersion").LastChild.Value;
                }
                catch (Exception ex)
                {
                    InternalLogService.Log.Error("读取升级配置文件失败", ex);
                    return "";
                }
            }
            return _version;
        }
        public static bool CheckForAppUpdater()
        {
            // Matches the process name without extension.
            bool isopen = false;
            //判断升级控制程序是否已经启动
            if (formHander == 0)
            {
                System.Diagnostics.Process[] processlist = System.Diagnostics.Process.GetProcesses();
                foreach (System.Diagnostics.Process process in processlist)
                {
                    if (process.ProcessName == "AppUpdater")
                    {
                        isopen = true;
                        formHander = process.MainWindowHandle;
                        break;
                    }
                }

            }
            return isopen;
        }
        /// <summary>
        /// 加载个人定制
        /// </summary>
        /// <param name="userInfo"></param>
        /// <returns></returns>
        public static BaseUserConfig GetUserConfig(BaseUserInfo userInfo, out string errMsg)
        {
            // Resets the shared instance first, so a null OrgServices returns null. Non-empty PZXX
            // XML becomes a SubBaseUserConfig, an empty one gives a default instance, and on error
            // a warning is shown and whatever Instance holds is returned.
            errMsg = "";
            
            BaseUserConfig.Instance = null;
            try
            {
                if (OrgServices != null)
                {
                    // The unit id is passed twice.
                    MemberFeaturesDeploy configmodel = OrgServices.GetBaseConfig(userInfo.UnitID, userInfo.UserID, userInfo.UnitID,out errMsg);
                    if (configmodel != null && !string.IsNullOrEmpty(configmodel.PZXX))
                    {
                        string pzxx = configmodel.PZXX;
                        MemoryStream memoryStream = new MemoryStream(Encoding.UTF8.GetBytes(pzxx));
                        SubBaseUserConfig sfb = SerializerCreator.CreateSerializer(SerializeType.XmlSerialize).DeserializeObject<SubBaseUserConfig>(memoryStream);
                        BaseUserConfig.Instance = sfb;
                    }
                    else
                    {
                        BaseUserConfig.Instance =new SubBaseUserConfig();
                    }
                }
            }
            catch (Exception ex)
            {
                errMsg = "获取个性化信息失败:" + errMsg + ex.Message;
                InternalLogService.Log.Error(errMsg, ex);
                ModuleBaseUserControl.ShowWarning(errMsg, "警告");
            }

            return BaseUserConfig.Instance;
        }

        public static void LoginExceptionLog(string unitId, string message, string runInfo = "")
        {
            try
            {
                // Records a failed login with the local IPv4 address. Exceptions are swallowed so
                // a logging failure cannot affect the login flow.
                DatabaseLogEntry logModel = new DatabaseLogEntry()
                {
                    OrgCode = unitId,
                    OperateCode = "",
                    BMSAH = "",
                    Message = message,
                    CategoryName = "登录",
                    IP = GetIp(),
                    RunInfo = runInfo
                };
                LogService.Write(logModel, TraceEventType.Transfer);
            }
            catch { }
        }


        /// <summary>
        /// The mode label depends on useCALogin. In automatic mode the message also carries the
        /// token, along with the PC name and MAC.
        /// </summary>
        public  void OperateLog(string unitId, string userID, string message, string contentExtend = "")
        {
            string oc;
            if (useCALogin)
            {
                oc = "CA自动登录";
            }
            else
            {
                oc = "帐号登录";
            }
            string message_=string.Empty;
            if (auto_autologin == "true")
                message_ = message + string.Format("登录方式:外部系统自动登录，{0};客户端PC名称:{1};客户端MAC: {2};token:{3}", oc, GetPCName(), GetMAC(), _argsModel.Token);
            else
                message_ = message + string.Format("登录方式:{0};客户端PC名称:{1};客户端MAC: {2}", oc, GetPCName(), GetMAC());

            try
            {
                DatabaseLogEntry logModel = new DatabaseLogEntry()
                {
                    OrgCode = unitId,
                    OperateCode = userID,
                    BMSAH = "",
                    Message = message_,
                    CategoryName = "登录",
                    OperateName = "登录成功",
                    IP = GetIp(),
                    ContentExtend = contentExtend
                };
                LogService.Write(logModel, TraceEventType.Transfer);
            }
            catch { }
        }

        private static string GetIp()
        {
            try
            {
                IPHostEntry ipEntry = Dns.GetHostEntry(Dns.GetHostName());
                // Picks the first IPv4 address of the host. First throws when there is none, and
                // the catch returns "".
                IPAddress ipAddress = ipEntry.AddressList.First(p=>p.AddressFamily== System.Net.Sockets.AddressFamily.InterNetwork);
                return ipAddress.ToString();
            }
            catch (Exception e)
            {

                InternalLogService.Log.Error("获取ip异常", e);
                return "";
            }
        }

        private static string GetPCName()
        {
            try
            {
                return Dns.GetHostName();

            }
            catch (Exception e)
            {

                InternalLogService.Log.Error("获取PC名异常", e);
                return "";
            }
        }

        private static string GetMAC()
        {
            ManagementClass mc = null;
            try
            {
                // Queries WMI adapter configurations and returns the MAC of the first IP-enabled
                // one, or "" when none is enabled or the query fails. The class object is disposed
                // in finally.
                mc = new ManagementClass("Win32_NetworkAdapterConfiguration");
                ManagementObjectCollection moc = mc.GetInstances();
                foreach (ManagementObject mo in moc)
                {
                    if ((bool)mo["IPEnabled"] == true) return mo["MacAddress"].ToString();
                }
                return string.Empty;
            }
            catch (Exception e)
            {

                InternalLogService.Log.Error("获取MAC异常", e);
                return "";
            }
            finally
            {
                if (mc != null)
                    mc.Dispose();
            }

        }

        /// <summary>
        /// 保存升级客户端日志
        /// </summary>
        /// <param name="message"></param>
        /// <param name="contentExtend"></param>
        public static void OperateLog(string message, string contentExtend = "")
        {
            // Upgrade record with fixed org and operator codes. Load writes it after a -noupdate
            // start.
            try
            {
                DatabaseLogEntry logModel = new DatabaseLogEntry()
                {
                    OrgCode = "000000",
                    OperateCode = "0000",
                    BMSAH = "",
                    Message = message,
                    CategoryName = "客户端版本升级管理",
                    OperateName = "客户端版本升级",
                    ContentExtend = contentExtend
                };
                LogService.Write(logModel, TraceEventType.Transfer);
            }
            catch { }
        }

        /// <summary>
        /// 保存异常日志
        /// </summary>
        /// <param name="message"></param>
        /// <param name="contentExtend"></param>
        public static void ExpLog(string message, string contentExtend = "")
        {
            // Writes an entry with the same category, operation name and fixed codes as the
            // upgrade OperateLog.
            try
            {
                DatabaseLogEntry logModel = new DatabaseLogEntry()
                {
                    OrgCode = "000000",
                    OperateCode = "0000",
                    BMSAH = "",
                    Message = message,
                    CategoryName = "客户端版本升级管理",
                    OperateName = "客户端版本升级",
                    ContentExtend = contentExtend
                };
                LogService.Write(logModel, TraceEventType.Transfer);
            }
            catch { }
        }

        private void LoginForm_FormClosing(object sender, FormClosingEventArgs e)
        {

            // Runs only for an OK result with CloseReason None. It loads the user's configuration
            // under the splash before the form goes away.
            if (e.CloseReason == CloseReason.None && base.DialogResult == DialogResult.OK)
            {
                if (SplashScreenManager.Default == null
                || !SplashScreenManager.Default.IsSplashFormVisible)
                    SplashScreenManager.ShowForm(typeof(ShellSplashScreen), false, true);
                SplashScreenManager.Default.SendCommand(ShellSplashScreen.SplashScreenCommand.ShowInfo, "正在初始化系统信息...");
                InternalLogService.Log.DebugTracker("登录窗体", "开始，LoginForm_FormClosing", "");
                    string errMsg = string.Empty;
                    UserConfigInfo= LoginForm.GetUserConfig(UserInfo, out errMsg);
                
                InternalLogService.Log.DebugTracker("登录窗体", "开始，LoginForm_FormClosing", string.Format("UnitID:{0};UserID:{1}",UserInfo.UnitID, UserInfo.UserID));
                    // The checkbox choice overrides the stored IsOpenDefaultForm for this session.
                    UserConfigInfo.IsOpenDefaultForm=ck_defaultFunc.Checked;
                    if (!string.IsNullOrEmpty(errMsg))
                        InternalLogService.Log.Error(string.Format("获取用户定制信息失败:{0}", errMsg), null);
                    InternalLogService.Log.DebugTracker("登录窗体", "结束，LoginForm_FormClosing", "");
            }
        }
        protected override void Dispose(bool disposing)
        {
            // Disposes designer components only on explicit disposal.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #region    Windows   窗体设计器生成的代码
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Its MaxLength of 22 matches the 22-character truncation of the automatic key in Load.
        /// </summary>
        private DevExpress.XtraEditors.TextEdit txtPassword;
        private DevExpress.XtraEditors.TextEdit txtUserName;
        private DevExpress.XtraEditors.SimpleButton btnOk;
        private DevExpress.XtraEditors.SimpleButton btnCancel;
        private System.Windows.Forms.Panel panelHead;
        /// <summary>
        /// Its DataProvider is the control itself, so DataProvider.Value and ProviderData in
        /// InitUnitList act on this control.
        /// </summary>
        private RenleRix.Common.ControlLibrary.ExTreeListComboBoxEdit cmbBoxTreeList;
        private CheckEdit ck_defaultFunc;

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LoginForm));
            this.txtPassword = new DevExpress.XtraEditors.TextEdit();
            this.txtUserName = new DevExpress.XtraEditors.TextEdit();
            this.btnOk = new DevExpress.XtraEditors.SimpleButton();
            this.btnCancel = new DevExpress.XtraEditors.SimpleButton();
            this.panelHead = new System.Windows.Forms.Panel();
            this.cmbBoxTreeList = new RenleRix.Common.ControlLibrary.ExTreeListComboBoxEdit();
            this.ck_defaultFunc = new DevExpress.XtraEditors.CheckEdit();
            ((System.ComponentModel.ISupportInitialize)(this.txtPassword.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtUserName.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cmbBoxTreeList.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ck_defaultFunc.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // txtPassword
            // 
            this.txtPassword.ImeMode = System.Windows.Forms.ImeMode.Disable;
            this.txtPassword.Location = new System.Drawing.Point(151, 164);
            this.txtPassword.Name = "txtPassword";
            this.txtPassword.Properties.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.txtPassword.Properties.Appearance.ForeColor = System.Drawing.Color.Black;
            this.txtPassword.Properties.Appearance.Options.UseBackColor = true;
            this.txtPassword.Properties.Appearance.Options.UseForeColor = true;
            this.txtPassword.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.txtPassword.Properties.MaxLength = 22;
            this.txtPassword.Properties.PasswordChar = '*';
            this.txtPassword.Size = new System.Drawing.Size(183, 18);
            this.txtPassword.TabIndex = 2;
            // 
            // txtUserName
            // 
            this.txtUserName.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.txtUserName.Location = new System.Drawing.Point(151, 134);
            this.txtUserName.Name = "txtUserName";
            this.txtUserName.Properties.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.txtUserName.Properties.Appearance.ForeColor = System.Drawing.Color.Black;
            this.txtUserName.Properties.Appearance.Options.UseBackColor = true;
            this.txtUserName.Properties.Appearance.Options.UseForeColor = true;
            this.txtUserName.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.txtUserName.Properties.MaxLength = 20;
            this.txtUserName.Size = new System.Drawing.Size(183, 18);
            this.txtUserName.TabIndex = 1;
            // 
            // btnOk
            // 
            this.btnOk.Appearance.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnOk.Appearance.ForeColor = System.Drawing.Color.Transparent;
            this.btnOk.Appearance.Options.UseFont = true;
            this.btnOk.Appearance.Options.UseForeColor = true;
            this.btnOk.BackgroundImage = global::SmartClient.Properties.Resources.an11;
            this.btnOk.ButtonStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.btnOk.Image = global::SmartClient.Properties.Resources.an11;
            this.btnOk.ImageLocation = DevExpress.XtraEditors.ImageLocation.TopCenter;
            this.btnOk.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.btnOk.Location = new System.Drawing.Point(149, 232);
            this.btnOk.Margin = new System.Windows.Forms.Padding(0);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(80, 22);
            this.btnOk.TabIndex = 3;
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.BackgroundImage = global::SmartClient.Properties.Resources.an21;
            this.btnCancel.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.btnCancel.ButtonStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Image = global::SmartClient.Properties.Resources.an21;
            this.btnCancel.ImageLocation = DevExpress.XtraEditors.ImageLocation.TopCenter;
            this.btnCancel.Location = new System.Drawing.Point(260, 232);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(80, 22);
            this.btnCancel.TabIndex = 4;
            this.btnCancel.Text = "取  消";
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // panelHead
            // 
            this.panelHead.BackColor = System.Drawing.Color.Transparent;
            this.panelHead.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelHead.Location = new System.Drawing.Point(0, 0);
            this.panelHead.Name = "panelHead";
            this.panelHead.Size = new System.Drawing.Size(442, 69);
            this.panelHead.TabIndex = 13;
            this.panelHead.MouseDown += new System.Windows.Forms.MouseEventHandler(this.DialogForm_MouseDown);
            this.panelHead.MouseMove += new System.Windows.Forms.MouseEventHandler(this.DialogForm_MouseMove);
            this.panelHead.MouseUp += new System.Windows.Forms.MouseEventHandler(this.DialogForm_MouseUp);
            // 
            // cmbBoxTreeList
            // 
            this.cmbBoxTreeList.AllowAutoPopup = false;
            this.cmbBoxTreeList.CustomSerializer = null;
            this.cmbBoxTreeList.DataProvider = this.cmbBoxTreeList;
            this.cmbBoxTreeList.DataSource = null;
            this.cmbBoxTreeList.DataTag = null;
            this.cmbBoxTreeList.FocusedBackColor = System.Drawing.Color.White;
            this.cmbBoxTreeList.IsBrushNodeBackColor = false;
            this.cmbBoxTreeList.IsCheckBoxes = false;
            this.cmbBoxTreeList.IsPinyinSearch = true;
            this.cmbBoxTreeList.IsSelectedParentNode = true;
            this.cmbBoxTreeList.IsShowAllCheck = false;
            this.cmbBoxTreeList.IsShowCode = false;
            this.cmbBoxTreeList.IsTakeSpecialCheckStatus = false;
            this.cmbBoxTreeList.IsUseCopySetting = false;
            this.cmbBoxTreeList.Location = new System.Drawing.Point(151, 103);
            this.cmbBoxTreeList.MaxCheckedNum = 0;
            this.cmbBoxTreeList.Name = "cmbBoxTreeList";
            this.cmbBoxTreeList.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.cmbBoxTreeList.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.cmbBoxTreeList.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.Standard;
            this.cmbBoxTreeList.Properties.Click += new System.EventHandler(this.cmbBoxTreeList_Properties_Click);
            this.cmbBoxTreeList.ProviderData = null;
            this.cmbBoxTreeList.SearchNodeBackColor = System.Drawing.Color.White;
            this.cmbBoxTreeList.Size = new System.Drawing.Size(183, 18);
            this.cmbBoxTreeList.TabIndex = 14;
            this.cmbBoxTreeList.Value = null;
            // 
            // ck_defaultFunc
            // 
            this.ck_defaultFunc.Location = new System.Drawing.Point(147, 193);
            this.ck_defaultFunc.Name = "ck_defaultFunc";
            this.ck_defaultFunc.Properties.Appearance.ForeColor = System.Drawing.SystemColors.MenuHighlight;
            this.ck_defaultFunc.Properties.Appearance.Options.UseForeColor = true;
            this.ck_defaultFunc.Properties.Caption = "   ";
            this.ck_defaultFunc.Size = new System.Drawing.Size(134, 19);
            this.ck_defaultFunc.TabIndex = 15;
            // 
            // LoginForm
            // 
            this.AcceptButton = this.btnOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 14F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImageLayoutStore = System.Windows.Forms.ImageLayout.Tile;
            this.BackgroundImageStore = global::SmartClient.Properties.Resources.Login_sg;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(442, 289);
            this.ControlBox = false;
            this.Controls.Add(this.ck_defaultFunc);
            this.Controls.Add(this.cmbBoxTreeList);
            this.Controls.Add(this.panelHead);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.txtPassword);
            this.Controls.Add(this.txtUserName);
            this.Controls.Add(this.btnOk);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "LoginForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "登录";
            this.TopMost = true;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.LoginForm_FormClosing);
            this.Load += new System.EventHandler(this.LoginForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.txtPassword.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtUserName.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cmbBoxTreeList.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ck_defaultFunc.Properties)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion


    }
}
