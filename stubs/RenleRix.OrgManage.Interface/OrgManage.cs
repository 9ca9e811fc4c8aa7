// Stand-in for the organisation server's interface (RenleRix.OrgManage): its models, and a proxy that
// is an in-process stand-in server answering from the stand-in data (units, members, user settings).
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using BaseCommonElements;
using Newtonsoft.Json.Linq;
using RenleRix.OrgManage.Models;

namespace RenleRix.OrgManage.Models
{
    [Serializable]
    public class OrgTreeObj
    {
        public string NodeID { get; set; }
        public string NodeText { get; set; }
        public string ParentNodeID { get; set; }
    }

    [Serializable]
    public class FunctionItem
    {
        public string FunctionID { get; set; }
        public string FunctionName { get; set; }
    }

    [Serializable]
    public class AdminAuthorList
    {
        public List<FunctionItem> SupperAdminAuthor { get; set; }
    }

    [Serializable]
    public class SupperAdmin
    {
        public string DWBM { get; set; }
        public string PSWD { get; set; }
    }

    [Serializable]
    public class MemberFeaturesDeploy
    {
        public string DWBM { get; set; }
        public string GH { get; set; }
        public string PZXX { get; set; }
    }

    /// <summary>A member: unit (DWBM), job number (GH), login name (DLBM), name (MC), password digest (KL),
    /// stopped (SFTZ) and deleted (SFSC) flags, role and ID number (SFZH).</summary>
    [Serializable]
    public class MemberCode : BaseUserInfo
    {
        public string DWBM { get; set; }
        public string GH { get; set; }
        public string DLBM { get; set; }
        public string MC { get; set; }
        public string KL { get; set; }
        public string SFTZ { get; set; }
        public string SFSC { get; set; }
        public string RoleID { get; set; }
        public string SFZH { get; set; }
        public List<FunctionItem> MoudleList { get; set; }
        /// <summary>The addresses of the member's unit and its parents (DWBM, FDWBM, FWDZ).</summary>
        public DataTable UrlAddressList { get; set; }
    }
}

namespace RenleRix.OrgManage.ICInterface
{
    public interface IOrgManagePrx : Ice.ObjectPrx
    {
        List<OrgTreeObj> GetUnitListWithNoLogin(out string errorMsg);
        MemberFeaturesDeploy GetBaseConfig(string dwbm, string gh, string userUnit, out string errMsg);
        MemberCode GetMemberCode(string dwbm, string account, string isLoginName, string reserved, ref string message);
    }

    public class IOrgManagePrxHelper : Ice.ObjectPrxHelperBase, IOrgManagePrx
    {
        public List<OrgTreeObj> GetUnitListWithNoLogin(out string errorMsg)
        {
            errorMsg = "";
            return Data["Units"].Select(u => new OrgTreeObj
            {
                NodeID = (string)u["DWBM"],
                NodeText = (string)u["DWMC"],
                ParentNodeID = (string)u["FDWBM"]
            }).ToList();
        }

        public MemberFeaturesDeploy GetBaseConfig(string dwbm, string gh, string userUnit, out string errMsg)
        {
            errMsg = "";
            JToken s = Data["UserSettings"].FirstOrDefault(p => (string)p["DWBM"] == dwbm && (string)p["GH"] == gh);
            return s == null ? null : s.ToObject<MemberFeaturesDeploy>();
        }

        /// <summary>The member of the unit whose job number (isLoginName "N") or login name is account.</summary>
        public MemberCode GetMemberCode(string dwbm, string account, string isLoginName, string reserved, ref string message)
        {
            string field = isLoginName == "N" ? "GH" : "DLBM";
            JObject data = Data;
            JToken m = data["Members"].FirstOrDefault(p => (string)p["DWBM"] == dwbm && (string)p[field] == account);
            if (m == null)
                return null;
            return ToMemberCode(data, m);
        }

        /// <summary>A member record of the stand-in data as the servers hand it out.</summary>
        public static MemberCode ToMemberCode(JObject data, JToken record)
        {
            MemberCode member = record.ToObject<MemberCode>();
            member.UnitID = member.DWBM;
            member.UserID = member.GH;
            member.LoginID = member.DLBM;
            member.UserName = member.MC;
            member.Password = member.KL;
            var table = new DataTable("UrlAddressList");
            table.Columns.Add("DWBM");
            table.Columns.Add("FDWBM");
            table.Columns.Add("FWDZ");
            string unit = member.DWBM;
            while (!string.IsNullOrEmpty(unit))
            {
                JToken u = data["Units"].FirstOrDefault(p => (string)p["DWBM"] == unit);
                if (u == null || table.Rows.Cast<DataRow>().Any(r => (string)r["DWBM"] == unit)) break;
                if (unit == member.DWBM) member.UnitName = (string)u["DWMC"];
                table.Rows.Add(unit, (string)u["FDWBM"] ?? "", (string)u["FWDZ"] ?? "");
                unit = (string)u["FDWBM"];
            }
            member.UrlAddressList = table;
            return member;
        }
    }
}
