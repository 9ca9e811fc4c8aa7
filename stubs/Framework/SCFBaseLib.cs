// Stand-in for the maker's shell framework: SCFBaseLib (log, local config, views, message boxes,
// tabbed workspace), ShellUtility, OpenShellInterfaces and BaseCommonElements.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using System.Xml.Serialization;
using BaseCommonElements;
using Microsoft.Practices.CompositeUI;

namespace SCFBaseLib
{
    public class ModuleBaseUserControl : UserControl
    {
        public static void ShowError(string message)
        {
            MessageBox.Show(message, "错误", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        public static void ShowWarning(string message) { ShowWarning(message, "警告"); }

        public static void ShowWarning(string message, string caption)
        {
            MessageBox.Show(message, caption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        public static void ShowWarning(IWin32Window owner, string message, string caption)
        {
            MessageBox.Show(owner, message, caption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        public static DialogResult ShowQuestion(string message, string caption, MessageBoxButtons buttons, MessageBoxDefaultButton defaultButton)
        {
            return MessageBox.Show(message, caption, buttons, MessageBoxIcon.Question, defaultButton);
        }
    }
}

namespace SCFBaseLib.Workspaces
{
    /// <summary>The shell's content workspace: the MDI children of its parent form, shown as tabs.</summary>
    public class XtraTabbedMdiWorkspace
    {
        public XtraTabbedMdiWorkspace(Form parentMdiForm)
        {
            parentMdiForm.IsMdiContainer = true;
            ParentMdiForm = parentMdiForm;
            ActivatedTabbedMdiWorkspace = this;
        }

        public static XtraTabbedMdiWorkspace ActivatedTabbedMdiWorkspace { get; private set; }

        public Form ParentMdiForm { get; private set; }

        public void Show(Form child)
        {
            child.MdiParent = ParentMdiForm;
            child.Show();
        }
    }
}

namespace SCFBaseLib.Services
{
    /// <summary>Writes the program's log to Logs/SmartClient.log beside it.</summary>
    public class InternalLogService
    {
        public static readonly InternalLogService Log = new InternalLogService();
        private static readonly object Sync = new object();

        public static string LogFile
        {
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Logs", "SmartClient.log"); }
        }

        public void Debug(string message) { Write("DEBUG", message, null); }
        public void DebugTracker(string module, string step, string detail) { Write("TRACE", module + " " + step + " " + detail, null); }
        public void Error(string message) { Write("ERROR", message, null); }
        public void Error(string message, Exception ex) { Write("ERROR", message, ex); }
        public void Fatal(string message) { Write("FATAL", message, null); }
        public void Fatal(string message, Exception ex) { Write("FATAL", message, ex); }

        private static void Write(string level, string message, Exception ex)
        {
            lock (Sync)
            {
                try
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(LogFile));
                    File.AppendAllText(LogFile, string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} [{1}] {2}{3}{4}", DateTime.Now, level, message,
                        ex == null ? "" : Environment.NewLine + ex, Environment.NewLine));
                }
                catch (IOException) { }
            }
        }
    }

    /// <summary>Settings of this machine, kept in Config/LocalConfig.xml beside the program.</summary>
    public class LocalConfigService
    {
        public static readonly LocalConfigService LocalConfig = new LocalConfigService();

        public static string ConfigFile
        {
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Config", "LocalConfig.xml"); }
        }

        public string GetTempMovePath()
        {
            if (!File.Exists(ConfigFile)) return null;
            return (string)XDocument.Load(ConfigFile).Root.Element("TempFolderLocation");
        }

        public void SetTempFolderLocation(string path)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(ConfigFile));
            new XDocument(new XElement("LocalConfig", new XElement("TempFolderLocation", path))).Save(ConfigFile);
        }
    }

    public interface IViewLocateService
    {
        TViewInterface Create<TViewInterface>(string viewId, bool newInstance);
        TViewInterface Create<TViewInterface>(string viewId);
        TViewInterface Create<TViewInterface>(string viewInterfaceType, string viewId, bool newInstance);
        TViewInterface Create<TViewInterface>(string viewInterfaceType, string viewId);
        object Create(string viewInterfaceType, string viewId, bool newInstance);
        object Create(string viewInterfaceType, string viewId);
        void Remove(string viewId);
        void Remove(object view);
    }

    /// <summary>Builds views into a work item's Items under their view id.</summary>
    public static class ViewFactory
    {
        public static object Create(WorkItem workItem, string typeName, string viewId, bool newInstance)
        {
            if (!newInstance && workItem.Items.Contains(viewId))
                return workItem.Items[viewId];
            Type type = ShellUtility.ShellUtility.FindType(typeName);
            if (workItem.Items.Contains(viewId))
                Remove(workItem, workItem.Items[viewId]);
            return workItem.Items.Add(workItem.Build(type), viewId);
        }

        public static void Remove(WorkItem workItem, object view)
        {
            workItem.Items.Remove(view);
            (view as IDisposable)?.Dispose();
        }
    }
}

namespace ShellUtility
{
    public static class ShellUtility
    {
        public static T Deserialize<T>(string path)
        {
            using (var stream = File.OpenRead(path))
                return (T)new XmlSerializer(typeof(T)).Deserialize(stream);
        }

        /// <summary>Adds the Key/Value entries of the extension file (a list of KeyValueItem) to dict;
        /// a missing file adds nothing.</summary>
        public static void GetExpandConfig(string path, ref Dictionary<string, string> dict)
        {
            if (!File.Exists(path)) return;
            foreach (var item in Deserialize<List<RenleRix.Common.KeyValueItem>>(path))
                dict[item.Key] = item.Value;
        }

        public static object GetInstance(string typeName)
        {
            return Activator.CreateInstance(FindType(typeName));
        }

        public static Type FindType(string typeName)
        {
            Type t = Type.GetType(typeName);
            if (t == null)
                t = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(typeName.Split(',')[0].Trim())).FirstOrDefault(x => x != null);
            if (t == null)
                throw new TypeLoadException("未找到类型：" + typeName);
            return t;
        }
    }
}

namespace OpenShellInterfaces
{
    [Serializable]
    public class ExpandMenu
    {
        public string Name { get; set; }
        public string Caption { get; set; }
        public string CommandName { get; set; }
    }

    public interface IAboutWindow
    {
        Form GetAboutForm();
    }

    public interface IChangeFontService
    {
        void ChangeFont(Form owner);
    }

    public interface IPluginConfigService
    {
        string GetConfig(string pluginId);
    }

    public interface IAuthenticationService
    {
        void Authenticate(ref BaseUserInfo userInfo);
        BaseUserConfig GetUserConfig(BaseUserInfo userInfo, out string remark);
    }
}

namespace BaseCommonElements
{
    [Serializable]
    public class BaseUserInfo
    {
        public string UnitID { get; set; }
        public string UnitName { get; set; }
        public string UserID { get; set; }
        public string LoginID { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
    }

    /// <summary>The logged-in user's settings; Instance is never null when read.</summary>
    [Serializable]
    [XmlInclude(typeof(SubBaseUserConfig))]
    public class BaseUserConfig
    {
        private static BaseUserConfig _instance;

        public static BaseUserConfig Instance
        {
            get { return _instance; }
            set { _instance = value; }
        }

        /// <summary>The chosen font, binary serialized.</summary>
        public byte[] Font { get; set; }
        public bool IsOpenDefaultForm { get; set; }
    }

    [Serializable]
    public class SubBaseUserConfig : BaseUserConfig
    {
    }

    public static class BaseCommonStateName
    {
        public const string UserInfo = "BaseCommonStateName.UserInfo";
    }

    public interface ICAOperation
    {
        bool ExistCADevice(out string strErro);
        bool GetCAStatus(out string strSfzh);
        bool UserClientVerify(string strPwd, out string strSfzh, out string strErro);
    }
}

namespace BaseCommonElements.UnitLogin
{
    [Serializable]
    public class BaseLastUser
    {
    }
}
