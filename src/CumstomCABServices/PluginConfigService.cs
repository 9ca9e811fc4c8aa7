/*
 * Finds a plugin's configuration message for the current user's unit. GetConfig checks an
 * in-memory dictionary first. On a miss it reads the UrlAddressList DataTable from the user info
 * by reflection and calls GetPluginConfig. That method finds the unit's row, queries the unit's
 * web API at its host:port, and climbs to parent units until a result with Sign true turns up.
 * Only signed results are cached, keyed by plugin id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using OpenShellInterfaces;
using System.Data;
using System.Runtime.Serialization.Json;
using System.IO;
using SmartClient.Config;
using RenleRix.CA.Client;
using SmartClient.CustomCABServices;
using SCFBaseLib;
using SCFBaseLib.Services;
using System.Web;

namespace SmartClient.CumstomCABServices
{
    class PluginConfigService : IPluginConfigService
    {
        /// <summary>
        /// Holds only configs whose Sign was true, keyed by plugin id.
        /// </summary>
        Dictionary<string, PluginConfig> configCol = new Dictionary<string, PluginConfig>();
        public string GetConfig(string pluginId)
        {
            var result = new PluginConfig();
            if (configCol != null &&
                configCol.Any(p => p.Key == pluginId))
            {
                result = configCol.First(p => p.Key == pluginId).Value;
            }
            else
            {
                var userInfoType = InternalAppContext.userInfo.GetType();
                // UrlAddressList is read by reflection; a value that is not a DataTable, or one
                // with no rows, leaves the blank PluginConfig, whose Message is null.
                var obj = userInfoType.GetProperty("UrlAddressList",
                    System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public).GetValue(InternalAppContext.userInfo, null);
                var urlList = obj as DataTable;
                if (urlList != null && urlList.Rows.Count > 0)
                {
                    result = GetPluginConfig(urlList, pluginId, InternalAppContext.userInfo.UnitID);//配置文件中的url信息
                }
            }
            // Returns null when no unit row was found; otherwise the Message, even when Sign is
            // false.
            return result == null ? null : result.Message;
        }

        /// <summary>
        /// 从API服务中获取插件配置信息
        /// </summary>
        private PluginConfig GetPluginConfig(DataTable urlList, string pluginId, string unitId)
        {
            // Default for a request that fails: unsigned, with an empty message.
            PluginConfig result = new PluginConfig() { Sign = false, Message = "" };
            // Each row is a unit: DWBM is its code, FDWBM its parent's code, and FWDZ its service
            // as host:port. A unit without a row has no service, as one without FWDZ.
            var drs = urlList.Select(string.Format("DWBM={0}", unitId));
            // A unit absent from the table gives null, and no parent is tried.
            if (drs.Length == 0)
                return null;
            var dr = drs[0];
            var PDWBM = dr["FDWBM"].ToString();
            if (!string.IsNullOrEmpty(dr["FWDZ"].ToString()))
            {
                try
                {
                    // FWDZ is split at ':'; a missing or non-numeric port throws and is caught
                    // below, leaving the unsigned default.
                    var addrs = dr["FWDZ"].ToString().Split(':');
                    // Host and port are set on WebApiRequest itself, so they stay set for any
                    // later request.
                    WebApiRequest.ServerURL = addrs[0];
                    WebApiRequest.ServerPort = Convert.ToInt32(addrs[1]);
                    string route = "api/API/GetDeploy";
                    string ret = WebApiRequest.GetRequest(route, string.Format("cjbh={0}&dw={1}",
                        HttpUtility.UrlEncode(pluginId), HttpUtility.UrlEncode(unitId)));
                    using (var ms = new MemoryStream(Encoding.UTF8.GetBytes(ret)))
                    {
                        DataContractJsonSerializer deseralizer = new DataContractJsonSerializer(typeof(PluginConfig));
                        result = deseralizer.ReadObject(ms) as PluginConfig;
                    }
                }
                catch (Exception ex)
                {
                    // The failure is logged and not rethrown; result keeps Sign false, so the
                    // parent unit is tried next.
                    InternalLogService.Log.Error(string.Format("从API服务中获取插件({0})配置信息失败", pluginId), ex);
                }
            }
            else
            {
                // A unit without a service address gives null here, but its parent is still tried.
                result = null;
            }
            // Example: unit A returns SIGN false and its FDWBM is B; B's API returns SIGN true, so
            // B's config is cached under the plugin id and returned for A. When FDWBM is empty,
            // the last unit's result is returned unsigned or null.
            if (result != null && result.Sign)
            {
                configCol.Add(pluginId, result);
            }
            else if (!string.IsNullOrEmpty(PDWBM))
            {
                result = GetPluginConfig(urlList, pluginId, PDWBM);
            }
            return result;
        }
    }
}
