// Stand-in for Ice remoting (ZeroC Ice) and the maker's Ice client core (RenleRix.ICECore,
// RenleRix.IceClientCore). The remote servers can't be had: a proxy is an in-process stand-in server
// that answers from the data folder (StubData beside the program, or the property StubServer.Data).
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace Ice
{
    public class Properties
    {
        private readonly Dictionary<string, string> _values = new Dictionary<string, string>();

        public string getProperty(string key)
        {
            string v;
            return _values.TryGetValue(key, out v) ? v : "";
        }

        public void setProperty(string key, string value) { _values[key] = value; }

        /// <summary>Reads "key = value" lines; '#' starts a comment.</summary>
        public void load(string file)
        {
            foreach (string raw in File.ReadAllLines(file))
            {
                string line = raw.Split('#')[0].Trim();
                int eq = line.IndexOf('=');
                if (eq > 0)
                    setProperty(line.Substring(0, eq).Trim(), line.Substring(eq + 1).Trim());
            }
        }
    }

    public static class Util
    {
        public static Properties createProperties() { return new Properties(); }
    }

    public class InitializationData
    {
        public Properties properties;
    }

    public class Exception : System.Exception
    {
        public Exception() { }
        public Exception(string message, System.Exception inner = null) : base(message, inner) { }
    }

    public class UnknownException : Exception
    {
        public UnknownException(string message, System.Exception inner = null) : base(message, inner) { }
    }

    public class ConnectFailedException : Exception
    {
        public ConnectFailedException(string message) : base(message) { }
    }

    public interface ObjectPrx
    {
        string ice_toString();
    }

    /// <summary>Base of every stand-in proxy: it knows its proxy string and the data it answers from.</summary>
    public class ObjectPrxHelperBase : ObjectPrx
    {
        public string ProxyString { get; internal set; }
        public string DataFolder { get; internal set; }

        public string ice_toString() { return ProxyString; }

        /// <summary>The stand-in data (servers.json in the data folder).</summary>
        protected JObject Data
        {
            get
            {
                lock (typeof(ObjectPrxHelperBase))
                    return JObject.Parse(File.ReadAllText(Path.Combine(DataFolder, "servers.json")));
            }
        }

        protected string DataPath(params string[] parts)
        {
            var all = new List<string> { DataFolder };
            foreach (string p in parts)
                all.AddRange(p.Split(new[] { '\\', '/' }, StringSplitOptions.RemoveEmptyEntries));
            return Path.Combine(all.ToArray());
        }
    }

    /// <summary>An asynchronous call; whenCompleted runs it on a pool thread and reports to one callback.</summary>
    public class AsyncResult<T>
    {
        private readonly Func<T> _call;

        public AsyncResult(Func<T> call) { _call = call; }

        public AsyncResult<T> whenCompleted(Action<T> response, Action<Exception> exception)
        {
            ThreadPool.QueueUserWorkItem(_ =>
            {
                T result;
                try
                {
                    result = _call();
                }
                catch (Exception ex)
                {
                    exception(ex);
                    return;
                }
                catch (System.Exception ex)
                {
                    exception(new UnknownException(ex.Message, ex));
                    return;
                }
                try
                {
                    response(result);
                }
                catch (System.Exception ex)
                {
                    SCFBaseLib.Services.InternalLogService.Log.Error("Ice callback failed", ex);
                }
            });
            return this;
        }
    }
}

namespace RenleRix.ICECore.Client
{
    public interface ICommunicationService
    {
        /// <summary>The proxy named in the properties, or null when they hold no such name.</summary>
        TPrx CreateRemoteObj<TPrx, THelper>(string proxyName) where THelper : Ice.ObjectPrxHelperBase, TPrx, new();
    }
}

namespace RenleRix.ICECore.MessageManage
{
    public static class MessageManager
    {
        /// <summary>Ends a subscriber's subscription to a message topic.</summary>
        public static void UnSubscribe(Client.ICommunicationService communicationService, string topic, Ice.ObjectPrx subscriber)
        {
            if (communicationService == null) throw new ArgumentNullException("communicationService");
            if (subscriber == null) throw new ArgumentNullException("subscriber", "No subscription for topic " + topic);
        }
    }
}

namespace RenleRix.IceClientCore
{
    public enum IceContextMode { Client, Router }

    public class LostConnectionException : Exception
    {
        public LostConnectionException(string message) : base(message) { }
    }

    public class ClientCommunicationService : ICECore.Client.ICommunicationService
    {
        private readonly Ice.Properties _properties;

        /// <summary>Reads the Ice configuration file into the given properties (the file's entries win).</summary>
        public ClientCommunicationService(string iceFile, IceContextMode mode, Ice.InitializationData initData)
        {
            Mode = mode;
            _properties = initData.properties ?? Ice.Util.createProperties();
            _properties.load(iceFile);
        }

        public IceContextMode Mode { get; private set; }

        public TPrx CreateRemoteObj<TPrx, THelper>(string proxyName) where THelper : Ice.ObjectPrxHelperBase, TPrx, new()
        {
            string proxy = _properties.getProperty(proxyName);
            if (string.IsNullOrEmpty(proxy))
                return default(TPrx);
            string data = _properties.getProperty("StubServer.Data");
            return new THelper
            {
                ProxyString = proxy,
                DataFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, string.IsNullOrEmpty(data) ? "StubData" : data)
            };
        }
    }
}
