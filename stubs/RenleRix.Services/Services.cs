// Stand-ins for the suite's other servers and client modules. The rights server is an in-process
// stand-in answering from the stand-in data (members, super admins, tokens, function rights, cases);
// the task, case, document and dossier proxies are reached but not called; DocManage shows a document
// of the stand-in document store (Documents in StubData/servers.json).
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using RenleRix.OrgManage.ICInterface;
using RenleRix.OrgManage.Models;

namespace RenleRix.RightManage.ICInterface
{
    public interface IRightManagePrx : Ice.ObjectPrx
    {
        bool CheckLogin(string dwbm, string dlbm, string kl, out MemberCode member, out string errMsg);
        bool CheckCALogin(string sfzh, out MemberCode member, out string errMsg);
        SupperAdmin GetSupperAdmin(string dwbm, out string errMsg);
        bool CheckQX(string token, string className, string functionName, string dwbm, ref string message);
        string GetUserWD(string token, string dwbm, string dlbm, out string accessSecret);
        List<string> GetFuncRightByFuncId(string dwbm, string gh, string funcId, out string errMsg);
        DataTable GetAjxx(string bmsah, out string errMsg);
    }

    public class IRightManagePrxHelper : Ice.ObjectPrxHelperBase, IRightManagePrx
    {
        private MemberCode Find(JObject data, Func<JToken, bool> match)
        {
            JToken m = data["Members"].FirstOrDefault(match);
            return m == null ? null : IOrgManagePrxHelper.ToMemberCode(data, m);
        }

        /// <summary>True when the unit's member with that login name has that password digest. The
        /// member comes back whenever the name is known (none when it is not).</summary>
        public bool CheckLogin(string dwbm, string dlbm, string kl, out MemberCode member, out string errMsg)
        {
            errMsg = "";
            member = Find(Data, p => (string)p["DWBM"] == dwbm && string.Equals((string)p["DLBM"], dlbm, StringComparison.OrdinalIgnoreCase));
            if (member == null)
                return false;
            return !string.IsNullOrEmpty(kl) && member.KL == kl;
        }

        public bool CheckCALogin(string sfzh, out MemberCode member, out string errMsg)
        {
            member = Find(Data, p => (string)p["SFZH"] == sfzh);
            errMsg = member == null ? "未找到证件号对应的人员" : "";
            return member != null;
        }

        public SupperAdmin GetSupperAdmin(string dwbm, out string errMsg)
        {
            errMsg = "";
            JToken a = Data["SuperAdmins"].FirstOrDefault(p => (string)p["DWBM"] == dwbm);
            return a == null ? null : a.ToObject<SupperAdmin>();
        }

        private static JToken Token(JObject data, string token, string dwbm)
        {
            return data["Tokens"].FirstOrDefault(p => !string.IsNullOrEmpty(token) && (string)p["Token"] == token && (string)p["DWBM"] == dwbm);
        }

        /// <summary>True when the token was issued for the unit and allows the function.</summary>
        public bool CheckQX(string token, string className, string functionName, string dwbm, ref string message)
        {
            JToken t = Token(Data, token, dwbm);
            if (t == null)
            {
                message = "令牌无效或已过期";
                return false;
            }
            if (!t["Functions"].Values<string>().Contains(functionName))
            {
                message = string.Format("令牌无{0}权限", functionName);
                return false;
            }
            return true;
        }

        /// <summary>The stored password digest of the token's user, or "" when the token does not fit.</summary>
        public string GetUserWD(string token, string dwbm, string dlbm, out string accessSecret)
        {
            accessSecret = "";
            JObject data = Data;
            JToken t = Token(data, token, dwbm);
            if (t == null || !string.Equals((string)t["DLBM"], dlbm, StringComparison.OrdinalIgnoreCase)) return "";
            JToken m = data["Members"].FirstOrDefault(p => (string)p["DWBM"] == dwbm && (string)p["DLBM"] == (string)t["DLBM"]);
            return m == null ? "" : (string)m["KL"];
        }

        public List<string> GetFuncRightByFuncId(string dwbm, string gh, string funcId, out string errMsg)
        {
            errMsg = "";
            return (Data["FuncRights"] ?? new JArray()).Where(p => (string)p["DWBM"] == dwbm && (string)p["GH"] == gh && (string)p["FuncId"] == funcId)
                .Select(p => (string)p["Xml"]).ToList();
        }

        public DataTable GetAjxx(string bmsah, out string errMsg)
        {
            errMsg = "";
            var table = new DataTable("AJJBXX");
            foreach (string c in new[] { "BMSAH", "AJLB_BM", "CBBM_BM", "AJZT", "CBRGH", "CBDW_BM" }) table.Columns.Add(c);
            foreach (JToken a in (Data["Cases"] ?? new JArray()).Where(p => string.Equals((string)p["BMSAH"], bmsah, StringComparison.OrdinalIgnoreCase)))
                table.Rows.Add(table.Columns.Cast<DataColumn>().Select(c => (object)(string)a[c.ColumnName]).ToArray());
            return table;
        }
    }

    public static class RightManagePrxExtensions
    {
        /// <summary>The login check that hands back the member as the server knows it (null, with a
        /// message, when the login name is unknown).</summary>
        public static bool CheckLogin(this IRightManagePrx prx, string dwbm, string dlbm, string kl, ref MemberCode member, ref string message)
        {
            MemberCode found;
            string err;
            bool ok = prx.CheckLogin(dwbm, dlbm, kl, out found, out err);
            member = found;
            if (member == null) message = "用户不存在";
            return ok;
        }
    }
}

namespace RenleRix.TaskManage.ICInterface
{
    public interface TaskBizDataSourcePrx : Ice.ObjectPrx { }
    public class TaskBizDataSourcePrxHelper : Ice.ObjectPrxHelperBase, TaskBizDataSourcePrx { }
}

namespace RenleRix.CaseManage.ICInterface
{
    public interface RecSendCaseServicePrx : Ice.ObjectPrx { }
    public class RecSendCaseServicePrxHelper : Ice.ObjectPrxHelperBase, RecSendCaseServicePrx { }
}

namespace RenleRix.ICDocument
{
    public interface DocumentServicePrx : Ice.ObjectPrx { }
    public class DocumentServicePrxHelper : Ice.ObjectPrxHelperBase, DocumentServicePrx { }
}

namespace RenleRix.Dossier.ICInterface
{
    public interface IDosPrx : Ice.ObjectPrx { }
    public class IDosPrxHelper : Ice.ObjectPrxHelperBase, IDosPrx { }
}

namespace RenleRix.TaskManage.Client.Interface
{
    /// <summary>Base of the task module's workers.</summary>
    public abstract class MyTaskWorkerBase
    {
    }

    public class ReadOnlyCaseDetailArgs : EventArgs
    {
        public ReadOnlyCaseDetailArgs(string bmsah, string dwbm)
        {
            BMSAH = bmsah;
            DWBM = dwbm;
        }

        public string BMSAH { get; private set; }
        public string DWBM { get; private set; }
    }
}

namespace RenleRix.Document.Client
{
    public class DocManage
    {
        /// <summary>Shows the document of the case in a window until the user closes it.</summary>
        public void OpenFile(string dwbm, string bmsah, int wsbh)
        {
            JObject data = JObject.Parse(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "StubData", "servers.json")));
            JToken doc = data["Documents"].FirstOrDefault(p => (string)p["DWBM"] == dwbm && (string)p["BMSAH"] == bmsah && (int)p["WSBH"] == wsbh);
            if (doc == null)
            {
                MessageBox.Show(string.Format("未找到文书：{0} {1} {2}", dwbm, bmsah, wsbh), "文书");
                return;
            }
            using (var form = new Form { Text = (string)doc["WSMC"], Width = 640, Height = 480, StartPosition = FormStartPosition.CenterScreen })
            {
                form.Controls.Add(new TextBox { Name = "Content", Multiline = true, ReadOnly = true, Dock = DockStyle.Fill, Text = (string)doc["NR"] });
                form.ShowDialog();
            }
        }
    }
}
