/*
 * Parses launch arguments into an ArgsModel. It takes the first argument that carries the
 * "smartclient:" scheme, strips slashes and the scheme text, URL-decodes the rest and reads
 * '#'-separated "-key:value" segments into the model's properties. A key that never appears leaves
 * its property null.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;

namespace SmartClient
{
    public static class ArgsHelper
    {
        public static ArgsModel GetArgsModel(string[] args)
        {
            ArgsModel args_model = new ArgsModel();
            // Null or empty args return a model whose properties are all null.
            if(args != null && args.Length != 0)
            {
                string param_str = string.Empty;
                // Only the first matching argument is used, and this scheme test is
                // case-sensitive.
                foreach(string param in args)
                {
                    if (param.Contains("smartclient:"))
                    {
                        param_str = param;
                        break;
                    }
                }
                if(!string.IsNullOrEmpty(param_str))
                {
                    string str = System.Web.HttpUtility.UrlDecode(param_str.Replace("/", "").Replace("smartclient:", ""));
                    string[] strArr = str.Split('#');
                    // A later segment with the same key overwrites the value taken from an earlier
                    // one.
                    foreach(string s in strArr)
                    {
                        // Keys are matched and removed case-insensitively, so an upper-case key such
                        // as "-TOKEN:" does not stay in the stored value.
                        if (s.ToLower().Contains("-token:")) args_model.Token = Regex.Replace(s, "-token:", "", RegexOptions.IgnoreCase).Trim();
                        if (s.ToLower().Contains("-dwbm:")) args_model.LoginUnit = Regex.Replace(s, "-dwbm:", "", RegexOptions.IgnoreCase).Trim();
                        if (s.ToLower().Contains("-uid:")) args_model.LoginId = Regex.Replace(s, "-uid:", "", RegexOptions.IgnoreCase).Trim();
                        // The password is kept without trimming, so surrounding spaces stay part
                        // of it.
                        if (s.ToLower().Contains("-pwd:")) args_model.PassWord = Regex.Replace(s, "-pwd:", "", RegexOptions.IgnoreCase);
                        if (s.ToLower().Contains("-type:")) args_model.LoginType = Regex.Replace(s, "-type:", "", RegexOptions.IgnoreCase).Trim();
                        // Unlike the other values, the whole parameter segment is lower-cased
                        // before storing.
                        if (s.ToLower().Contains("-param:")) args_model.Parameter = s.ToLower().Replace("-param:", "").Trim();
                    }
                }
            }
            return args_model;
        }
    }
    public class ArgsModel
    {
        public string Token { get; set; }
        public string LoginUnit { get; set; }
        public string LoginId { get; set; }
        public string PassWord { get; set; }
        public string LoginType { get; set; }
        public string Parameter { get; set; }
    }
}
