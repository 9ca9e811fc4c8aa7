// Stand-in for the log server's interface (RenleRix.Logging): a proxy that is an in-process stand-in
// server appending each entry it is given, as a JSON line, to ServerLog.txt in the stand-in data.
using System;
using System.Diagnostics;
using System.IO;
using Newtonsoft.Json;

namespace RenleRix.Logging.ICInterface
{
    [Serializable]
    public class DatabaseLogEntry
    {
        public string OrgCode { get; set; }
        public string OperateCode { get; set; }
        public string OperateName { get; set; }
        public string BMSAH { get; set; }
        public string Message { get; set; }
        public string CategoryName { get; set; }
        public string IP { get; set; }
        public string RunInfo { get; set; }
        public string ContentExtend { get; set; }
    }

    public interface LoggerPrx : Ice.ObjectPrx
    {
        void Write(DatabaseLogEntry entry, TraceEventType eventType);
    }

    public class LoggerPrxHelper : Ice.ObjectPrxHelperBase, LoggerPrx
    {
        public void Write(DatabaseLogEntry entry, TraceEventType eventType)
        {
            lock (typeof(LoggerPrxHelper))
                File.AppendAllText(DataPath("ServerLog.txt"), JsonConvert.SerializeObject(new { EventType = eventType.ToString(), Entry = entry }) + Environment.NewLine);
        }
    }
}
