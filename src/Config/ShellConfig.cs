/*
 * Serializable data holders for shell settings: local optional and mandatory service entries, each
 * a name plus a type string, remote service entries with a URI, name and type name, an IM entry,
 * and the plugin configuration read from JSON. Only RemotingService has any logic, turning its
 * stored type name into a Type at call time.
 */
using System;
using RenleRix.SppConfig;
using RenleRix.Common;
using RenleRix.Common.Config;
using DevExpress.XtraBars;
using SmartClient.Constants;
using RenleRix.CA.Client;
using System.IO;
using System.Xml.Serialization;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;

namespace SmartClient.Config
{
    #region 本地非强制性服务
    /// <summary>
    /// A name and a type string only; it has the same shape as BackgroundService, and only the
    /// class tells the two kinds apart.
    /// </summary>
    [Serializable]
    public class LocalService
    {
        string serviceName = string.Empty;

        public string ServiceName
        {
            get { return serviceName; }
            set { serviceName = value; }
        }
        string serviceType = string.Empty;
        public string ServiceType
        {
            get { return serviceType; }
            set { serviceType = value; }
        }
    }
    #endregion
    #region 本地强制性服务
    [Serializable]
    public class BackgroundService
    {
        string serviceName = string.Empty;

        public string ServiceName
        {
            get { return serviceName; }
            set { serviceName = value; }
        }
        string serviceType = string.Empty;
        public string ServiceType
        {
            get { return serviceType; }
            set { serviceType = value; }
        }
    }
    #endregion

    #region 远程服务
    [Serializable]
    public class RemotingService
    {
        /// <summary>
        /// Fields start as empty strings, not null, so a freshly built entry can be read without
        /// null checks.
        /// </summary>
        String remotingUri = String.Empty;

        public String RemotingUri
        {
            get { return remotingUri; }
            set { remotingUri = value; }
        }


        string remotingType = string.Empty;

        String remotingName = String.Empty;

        public string RemotingName
        {
            get { return remotingName; }
            set { remotingName = value; }
        }
        public String RemotingType
        {
            get { return remotingType; }
            set { remotingType = value; }
        }
        /// <summary>
        /// Resolves the stored name with Type.GetType on each call; a name that matches no loadable
        /// type gives null.
        /// </summary>
        public Type GetRemotingType()
        {
            return Type.GetType(remotingType);
        }
    }
    #endregion

    /// <summary>
    /// Public fields rather than properties, each defaulting to an empty string.
    /// </summary>
    [Serializable]
    public class IMConfig
    {
        public string Name = "";
        public string Path = "";
        public string RegKey = "";
    }

    /// <summary>
    /// JSON shape returned by the plugin deployment API: key SIGN maps to Sign and MESSAGE to
    /// Message; PluginConfigService caches a result only when Sign is true.
    /// </summary>
    [DataContract]
    public class PluginConfig
    {

        [DataMember(Name = "SIGN")]
        public bool Sign { get; set; }
        [DataMember(Name = "MESSAGE")]
        public string Message { get; set; }
    }
}
