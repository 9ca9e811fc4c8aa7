// Stand-in for the maker's common libraries: RenleRix.Common (items, MD5, serializers, streams, the
// unit tree combo), RenleRix.SppConfig (plugins), RenleRix.TYYW.AppUpdater (local version file), and
// the CA/JIT key readers, which stand in for a device: they read a simulated key file
// (CAKey.xml or JitKey.xml beside the program, a list of KeyValueItem with SFZH, PIN and LoggedIn).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace RenleRix.Common
{
    [Serializable]
    public class KeyValueItem
    {
        public string Key { get; set; }
        public string Value { get; set; }
    }

    public class PassWordToMD5
    {
        /// <summary>Lower-case hex MD5 of the UTF-8 text.</summary>
        public string getMd5Hash(string input)
        {
            using (MD5 md5 = MD5.Create())
                return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(input ?? "")).Select(b => b.ToString("x2")));
        }
    }
}

namespace RenleRix.Common.Config
{
    public static class ConfigFile
    {
        /// <summary>A path beside the program.</summary>
        public static string Beside(params string[] parts)
        {
            return Path.Combine(new[] { AppDomain.CurrentDomain.BaseDirectory }.Concat(parts).ToArray());
        }
    }
}

namespace RenleRix.Common.Serialize
{
    public enum SerializeType { XmlSerialize, Binary }

    public interface ISerializeObject
    {
        T DeserializeObject<T>(Stream stream);
        /// <summary>The object in the file, or the default when there is no such file.</summary>
        T DeserializeObject<T>(string path);
        void SerializeObject<T>(T obj, string path);
    }

    public static class SerializerCreator
    {
        public static ISerializeObject CreateSerializer(SerializeType type)
        {
            return type == SerializeType.Binary ? (ISerializeObject)new BinarySerializer() : new XmlSerializeObject();
        }

        private abstract class FileSerializer : ISerializeObject
        {
            public abstract T DeserializeObject<T>(Stream stream);
            protected abstract void Write<T>(T obj, Stream stream);

            public T DeserializeObject<T>(string path)
            {
                if (!File.Exists(path)) return default(T);
                using (var s = File.OpenRead(path)) return DeserializeObject<T>(s);
            }

            public void SerializeObject<T>(T obj, string path)
            {
                using (var s = File.Create(path)) Write(obj, s);
            }
        }

        private class XmlSerializeObject : FileSerializer
        {
            public override T DeserializeObject<T>(Stream stream) { return (T)new XmlSerializer(typeof(T)).Deserialize(stream); }
            protected override void Write<T>(T obj, Stream stream) { new XmlSerializer(typeof(T)).Serialize(stream, obj); }
        }

        private class BinarySerializer : FileSerializer
        {
            public override T DeserializeObject<T>(Stream stream) { return (T)new BinaryFormatter().Deserialize(stream); }
            protected override void Write<T>(T obj, Stream stream) { new BinaryFormatter().Serialize(stream, obj); }
        }
    }
}

namespace RenleRix.Common.FileHelper
{
    public static class StreamConvert
    {
        public static byte[] ConvertStreamToBytes(Stream stream)
        {
            using (stream)
            using (var ms = new MemoryStream())
            {
                stream.CopyTo(ms);
                return ms.ToArray();
            }
        }
    }
}

namespace RenleRix.Common.ControlLibrary.Core
{
    public enum DataSourceType { UnEditor, Editor }

    public class TreeDataProviderData
    {
        public DataSourceType EnumDataType { get; set; }
        public string KeyFieldName { get; set; }
        public string ParentFieldName { get; set; }
        public string[] ColumnNames { get; set; }
    }
}

namespace RenleRix.Common.ControlLibrary
{
    using DevExpress.XtraEditors;
    using RenleRix.Common.ControlLibrary.Core;

    public class TreeListOptionsSelection { public bool EnableAppearanceFocusedCell { get; set; } }
    public class TreeListEx { public TreeListOptionsSelection OptionsSelection { get; } = new TreeListOptionsSelection(); }

    /// <summary>A drop-down of a tree: the DataSource objects in tree order (children indented under
    /// their parent by KeyFieldName/ParentFieldName), showing the first column. Value is the selected
    /// object in a List&lt;object&gt;.</summary>
    public class ExTreeListComboBoxEdit : ComboBox
    {
        private object _dataSource;
        private readonly List<object> _nodes = new List<object>();

        public ExTreeListComboBoxEdit()
        {
            DropDownStyle = ComboBoxStyle.DropDownList;
            Properties = new RepositoryItemButtonEdit(this);
            TreeListEx = new TreeListEx();
            DropDown += (s, e) => Properties.RaiseClick(this, e);
        }

        public RepositoryItemButtonEdit Properties { get; private set; }
        public TreeListEx TreeListEx { get; private set; }
        public ExTreeListComboBoxEdit DataProvider { get; set; }
        public TreeDataProviderData ProviderData { get; set; }
        public bool AllowAutoPopup { get; set; }
        public object CustomSerializer { get; set; }
        public object DataTag { get; set; }
        public System.Drawing.Color FocusedBackColor { get; set; }
        public System.Drawing.Color SearchNodeBackColor { get; set; }
        public bool IsBrushNodeBackColor { get; set; }
        public bool IsCheckBoxes { get; set; }
        public bool IsPinyinSearch { get; set; }
        public bool IsSelectedParentNode { get; set; }
        public bool IsShowAllCheck { get; set; }
        public bool IsShowCode { get; set; }
        public bool IsTakeSpecialCheckStatus { get; set; }
        public bool IsUseCopySetting { get; set; }
        public int MaxCheckedNum { get; set; }

        public new object DataSource
        {
            get { return _dataSource; }
            set { _dataSource = value; Fill(); }
        }

        public object Value
        {
            get { return SelectedIndex < 0 ? null : new List<object> { _nodes[SelectedIndex] }; }
            set { if (value == null) SelectedIndex = -1; }
        }

        public void ClosePopup() { DroppedDown = false; }

        /// <summary>Selects the node whose key is id.</summary>
        public void SetDefaultVaulesByID(object id)
        {
            SelectedIndex = _nodes.FindIndex(n => Equals(Field(n, ProviderData.KeyFieldName), id));
        }

        private static object Field(object node, string name)
        {
            return name == null ? null : node.GetType().GetProperty(name).GetValue(node, null);
        }

        private void Fill()
        {
            Items.Clear();
            _nodes.Clear();
            var all = (_dataSource as IEnumerable)?.Cast<object>().ToList() ?? new List<object>();
            string key = ProviderData?.KeyFieldName, parent = ProviderData?.ParentFieldName;
            string column = ProviderData?.ColumnNames?.FirstOrDefault();
            var keys = new HashSet<object>(all.Select(n => Field(n, key)).Where(k => k != null));
            Action<object, int> add = null;
            add = (parentKey, depth) =>
            {
                foreach (var n in all.Where(n => parentKey == null ? !keys.Contains(Field(n, parent) ?? "") : Equals(Field(n, parent), parentKey)))
                {
                    _nodes.Add(n);
                    Items.Add(new string(' ', depth * 4) + (column == null ? n.ToString() : Field(n, column)));
                    add(Field(n, key), depth + 1);
                }
            };
            add(null, 0);
        }
    }
}

namespace RenleRix.SppConfig
{
    [Serializable]
    public class IceProxy
    {
        public string Name { get; set; }
        public string Runtime { get; set; }
    }

    [Serializable]
    public class PluginViewConfig
    {
        public string InterfaceType { get; set; }
        public string ImplementType { get; set; }
    }

    /// <summary>A plugin descriptor (*.plugin.xml): its Ice proxies and view mappings.</summary>
    [Serializable]
    public class Plugin
    {
        public string Name { get; set; }
        public List<IceProxy> IceProxies { get; set; } = new List<IceProxy>();
        public List<PluginViewConfig> ViewConfigs { get; set; } = new List<PluginViewConfig>();
    }

    public static class PluginLoader
    {
        /// <summary>Reads every *.plugin.xml descriptor in the given folders.</summary>
        public static List<Plugin> LoadPlugin(string[] paths)
        {
            var serializer = new XmlSerializer(typeof(Plugin));
            var plugins = new List<Plugin>();
            foreach (string dir in paths.Where(Directory.Exists))
                foreach (string file in Directory.GetFiles(dir, "*.plugin.xml").OrderBy(f => f))
                    using (var s = File.OpenRead(file))
                        plugins.Add((Plugin)serializer.Deserialize(s));
            return plugins;
        }
    }
}

namespace RenleRix.TYYW.AppUpdater
{
    /// <summary>BaseLib/UpdateConfig.xml: the installed version and its update history.</summary>
    [Serializable]
    public class configuration
    {
        public string _AppVersion;
        public string _RollBackVersion;
        public string _PublishDate;
    }

    public static class UpdateConfigManage
    {
        public static string ConfigPath { get { return Common.Config.ConfigFile.Beside("BaseLib", "UpdateConfig.xml"); } }

        public static void SetUpdateConfig(configuration config)
        {
            Common.Serialize.SerializerCreator.CreateSerializer(Common.Serialize.SerializeType.XmlSerialize).SerializeObject(config, ConfigPath);
        }
    }
}

namespace RenleRix.CA.Client
{
    using BaseCommonElements;

    /// <summary>Stands in for the CA key reader: a simulated key is the file CAKey.xml beside the program.</summary>
    public class CAOperation : ICAOperation
    {
        private readonly string _keyFile;

        public CAOperation(ICECore.Client.ICommunicationService communicationService) : this(communicationService, "CAKey.xml") { }

        protected CAOperation(ICECore.Client.ICommunicationService communicationService, string keyFile)
        {
            _keyFile = Common.Config.ConfigFile.Beside(keyFile);
        }

        private string Read(string key)
        {
            var items = ShellUtility.ShellUtility.Deserialize<List<Common.KeyValueItem>>(_keyFile);
            return items.Where(p => p.Key == key).Select(p => p.Value).FirstOrDefault();
        }

        public bool ExistCADevice(out string strErro)
        {
            strErro = File.Exists(_keyFile) ? "" : "未检测到证书设备";
            return strErro == "";
        }

        /// <summary>True when the key is in and its holder already signed in (LoggedIn=1).</summary>
        public bool GetCAStatus(out string strSfzh)
        {
            strSfzh = "";
            if (!File.Exists(_keyFile) || Read("LoggedIn") != "1") return false;
            strSfzh = Read("SFZH");
            return true;
        }

        public bool UserClientVerify(string strPwd, out string strSfzh, out string strErro)
        {
            strSfzh = "";
            strErro = "";
            if (!File.Exists(_keyFile))
            {
                strErro = "未检测到证书设备";
                return false;
            }
            if (Read("PIN") != strPwd) return false;
            strSfzh = Read("SFZH");
            return true;
        }
    }
}

namespace RenleRix.JitAuth.Client
{
    /// <summary>Stands in for the JIT key reader: a simulated key is the file JitKey.xml beside the program.</summary>
    public class JitAuthOperation : CA.Client.CAOperation
    {
        public JitAuthOperation(ICECore.Client.ICommunicationService communicationService) : base(communicationService, "JitKey.xml") { }
    }
}

namespace Northwoods.Go
{
    // Stand-in for the Northwoods GoDiagram view: only its licence key setting.
    public static class GoView
    {
        public static string LicenseKey { get; set; }
    }
}
