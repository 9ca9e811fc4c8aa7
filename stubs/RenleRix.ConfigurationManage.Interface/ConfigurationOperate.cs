// Stand-in for the configuration server's interface (RenleRix.ConfigurationManage): a proxy that is an
// in-process stand-in server handing out the files kept under Configuration/ in the stand-in data.
using System.IO;

namespace RenleRix.ConfigurationManage.ICInterface
{
    public interface ConfigurationOperatePrx : Ice.ObjectPrx
    {
        byte[] GetConfigurationContent(string configKey);
        Ice.AsyncResult<byte[]> begin_GetConfigurationContent(string configKey);
    }

    public class ConfigurationOperatePrxHelper : Ice.ObjectPrxHelperBase, ConfigurationOperatePrx
    {
        /// <summary>The file stored under the key (a path with backslashes), or null when there is none.</summary>
        public byte[] GetConfigurationContent(string configKey)
        {
            string file = DataPath("Configuration", configKey);
            return File.Exists(file) ? File.ReadAllBytes(file) : null;
        }

        public Ice.AsyncResult<byte[]> begin_GetConfigurationContent(string configKey)
        {
            return new Ice.AsyncResult<byte[]>(() => GetConfigurationContent(configKey));
        }
    }
}
