/*
 * Boots the shell in a fixed order. A new root WorkItem, published through InternalAppContext,
 * receives the shell's services, and then the registered CAB authentication service runs. The main
 * window, its commands and the background services are created only if a user is then present in
 * InternalAppContext. After that, Run enters the message loop. Whether SharedVariable holds a GH
 * value from the launch JSON decides which authentication service is registered.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Practices.CompositeUI;
using OpenShellInterfaces;
using RenleRix.ICECore.Client;
using RenleRix.IceClientCore;
using RenleRix.SppConfig;
using SCFBaseLib.Services;
using SmartClient.Backdoor;
using SmartClient.Commands;
using SmartClient.CumstomCABServices;
using SmartClient.CustomCABServices;
using SmartClient.Forms;
using SmartClient.Login;

namespace SmartClient
{
    /// <summary>
    /// The shell application: the root WorkItem with the shell's services, the login, the main window and
    /// its commands, and the background services.
    /// </summary>
    public class SmartClientApplication_V2
    {
        private readonly string iceFile;
        private readonly IceContextMode iceContextMode;
        private readonly Ice.InitializationData iceInitData;
        private readonly List<Plugin> plugins;

        public SmartClientApplication_V2(string iceFile, IceContextMode iceContextMode, Ice.InitializationData iceInitData, List<Plugin> plugins)
        {
            this.iceFile = iceFile;
            this.iceContextMode = iceContextMode;
            this.iceInitData = iceInitData;
            this.plugins = plugins;
        }

        public WorkItem RootWorkItem { get; private set; }

        public ShellForm Shell { get; private set; }

        public void Run()
        {
            // When nobody logged in, Start leaves Shell null and Run returns without a message
            // loop.
            Start();
            if (Shell != null)
                Application.Run(Shell);
        }

        /// <summary>
        /// Everything before the message loop; no shell is made when nobody logged in.
        /// </summary>
        internal void Start()
        {
            RootWorkItem = new WorkItem();
            // The root WorkItem is published before the services are added, so code that reaches
            // it through InternalAppContext, such as LoginService.GetUserInfo, finds it during
            // login.
            InternalAppContext.RootWorkItem = RootWorkItem;
            AddServices();

            InternalLogService.Log.DebugTracker("框架", "Authenticate begin", "");
            // Get with true throws if no CAB authentication service was registered. Authenticate
            // returns nothing, so only InternalAppContext.userInfo shows whether the login
            // succeeded.
            RootWorkItem.Services.Get<Microsoft.Practices.CompositeUI.Services.IAuthenticationService>(true).Authenticate();
            if (InternalAppContext.userInfo == null)
                return;

            // The shell's menu binds to the root WorkItem's commands by name. ShellCommands, added
            // next, attaches its handlers to those same commands.
            Shell = new ShellForm(RootWorkItem);
            Shell.Text = string.Format("统一业务应用系统 - {0} {1}", InternalAppContext.userInfo.UnitName, InternalAppContext.userInfo.UserName);
            InternalAppContext.shellFormDict[Screen.PrimaryScreen] = Shell;
            RootWorkItem.Items.AddNew<ShellCommands>("ShellCommands");

            ShellCommands.isInitCompletely = true;

            // A portal launch opens its document or case and ends there, so it starts no background service.
            if (!string.IsNullOrEmpty(SharedVariable.Get(SharedVarKeys.GH)))
                new MyTaskViewer(RootWorkItem).Show();
            if (InternalAppContext.serviceConfig != null)
                LoadBackgroundService.StartAll(InternalAppContext.serviceConfig.BackgroundServiceList);

            // After the no-user return above, this line is not reached. Otherwise the splash stays
            // up through login and shell construction, and false asks for no exception if the
            // splash is already closed.
            DevExpress.XtraSplashScreen.SplashScreenManager.CloseForm(false);
        }

        private void AddServices()
        {
            // A single communication service instance is both registered and passed to
            // LoginService, so the login and the rest of the shell share it.
            ClientCommunicationService communicationService = new ClientCommunicationService(iceFile, iceContextMode, iceInitData);
            RootWorkItem.Services.Add<ICommunicationService>(communicationService);
            RootWorkItem.Services.Add<IViewLocateService>(new LocalConfigViewLocateService(RootWorkItem, plugins));
            RootWorkItem.Services.Add<OpenShellInterfaces.IAuthenticationService>(
                new LoginService(communicationService, Environment.GetCommandLineArgs().Skip(1).ToArray()));
            RootWorkItem.Services.AddNew<ChangeFontService, IChangeFontService>();

            // The CAB authentication service is built last, so anything it resolves from the
            // WorkItem's services is already registered. A non-empty GH selects the passport
            // service, and otherwise the custom one is used.
            if (!string.IsNullOrEmpty(SharedVariable.Get(SharedVarKeys.GH)))
                RootWorkItem.Services.AddNew<PassportAuthenticationService, Microsoft.Practices.CompositeUI.Services.IAuthenticationService>();
            else
                RootWorkItem.Services.AddNew<CustomAuthenticationService, Microsoft.Practices.CompositeUI.Services.IAuthenticationService>();
        }
    }
}
