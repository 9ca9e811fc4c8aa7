/*
 * Checks launch arguments and starts the dossier builder registered under a registry URL protocol,
 * passing it an encrypted argument string. CheckPermisson and StartDossierMaker both depend on the
 * ClientCommunicationService given to the constructor. Both also expect args.Parameter in the form
 * "case number;unit". Failures come back in ermsg, except when the builder is not registered; that
 * case shows an error dialog and leaves ermsg empty.
 */
using System;
using System.Windows.Forms;
using RenleRix.IceClientCore;
using RenleRix.RightManage.ICInterface;
using RenleRix.Dossier.ICInterface;
using SCFBaseLib;
using System.Linq;
using Microsoft.Win32;
using System.Data;
using SCFBaseLib.Services;
using Newtonsoft.Json;
using System.Diagnostics;

namespace SmartClient
{
    /// <summary>
    /// Launches the installed dossier builder through its registered URL protocol. The builder is
    /// given the service address, the case number and the unit in encrypted form.
    /// </summary>
    public class StartupDossierMaker
    {
        private ClientCommunicationService _cmms;
        public StartupDossierMaker(ClientCommunicationService cmms)
        {
            this._cmms = cmms;
        }

        public bool CheckPermisson(ArgsModel args, out string ermsg)
        {
            ermsg = "";
            if (_cmms == null)
            {
                ermsg = "服务连接创建失败";
                return false;
            }
            // A null proxy from CreateRemoteObj fails the check with its own message.
            var rightServices = _cmms.CreateRemoteObj<IRightManagePrx, IRightManagePrxHelper>("RightManageService.Proxy");
            if (rightServices == null)
            {
                ermsg = "权限服务创建失败";
                return false;
            }
            
            // At least two semicolon-separated parts are needed: "A;B" gives 2 and passes, "A"
            // gives 1 and fails; any parts beyond the second are accepted.
            if (string.IsNullOrEmpty(args.Parameter) || args.Parameter.Split(';').Length < 2)
            {
                ermsg = "必须传入案件部门受案号和承办单位";
                return false;
            }
            return true;
        }
        //启动电子卷宗制作端程序
        public void StartDossierMaker(ArgsModel args, string userId, out string ermsg)
        {
            ermsg = "";
            if (_cmms == null)
            {
                ermsg = "服务连接创建失败";
                return;
            }

            IDosPrx dosServices = _cmms.CreateRemoteObj<IDosPrx, IDosPrxHelper>("DosService.Proxy");
            if (dosServices == null)
            {
                ermsg = "卷宗服务连接失败";
                return;
            }
            string beianh = "示例院起诉受[2000]00000000000号";

            string fadian = string.Empty;
                        
            try
            {
                // A null Parameter, or one with no second part, throws here; the catch logs it
                // with the raw parameter and returns an ermsg, so calling CheckPermisson first is
                // not required.
                beianh = args.Parameter.Split(';')[0];
                fadian = args.Parameter.Split(';')[1];
            }
            catch (Exception excp)
            {
                InternalLogService.Log.Error(string.Format("启动电子卷宗制作端解析部门受案号和承办单位异常,传入参数：{0}", args.Parameter), excp);
                ermsg = "解析案件部门受案号和承办单位失败，请检察传入参数";
                return ;
            }

            // Opened read-only under HKEY_CLASSES_ROOT; a missing key or a missing URL Protocol
            // value stops the launch, and that value becomes the executable path below.
            using (Microsoft.Win32.RegistryKey App = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey("RecEFileMaker", false))
            {
                if (App == null)
                {
                    ModuleBaseUserControl.ShowError("请安装卷宗制作端！");
                    return;
                }
                object url = App.GetValue("URL Protocol");
                if (url == null)
                {
                    ModuleBaseUserControl.ShowError("请安装卷宗制作端！");
                    return;
                }
                try
                {

                    UploadJsonClass jsonObj = null;
                    string json = "DZJZAppServer/Locator:default -h 203.0.113.10 -p 13000";
                    // If the string is not valid JSON the deserializer throws, and the fallback
                    // keeps the raw text in Tsa instead.
                    try
                    {
                        jsonObj = JsonConvert.DeserializeObject<UploadJsonClass>(json);
                    }
                    catch
                    {
                        jsonObj = new UploadJsonClass()
                        {
                            Tsa = json,
                        };
                    }

                    // Disposing the Process object releases only its handle; the started builder
                    // keeps running after this block.
                    using (System.Diagnostics.Process proc_xh = new System.Diagnostics.Process())
                    {

                        proc_xh.StartInfo.FileName = url.ToString();

                        // Fields are joined with @ in the order service address, case number,
                        // unit, and the whole string is encrypted as one value.
                        proc_xh.StartInfo.Arguments = Encrypt(json + "@" + beianh + "@" + fadian);

                        try
                        {
                            proc_xh.Start();
                        }
                        catch (Exception excp)
                        {
                            ermsg = excp.Message;
                            InternalLogService.Log.Error("启动制作端失败", excp);
                            ModuleBaseUserControl.ShowError("启动制作端失败。" + Environment.NewLine + excp.Message);
                            return;
                        }
                    }
                }
                catch (Ice.UnknownException uke)
                {
                    ermsg = uke.Message;
                    InternalLogService.Log.Error("获取连接卷宗服务异常", uke);
                    return;
                }
                catch (Ice.Exception excp)
                {
                    ermsg = excp.Message;
                    InternalLogService.Log.Error("获取连接卷宗服务异常", excp);
                    return;
                }
                catch (Exception excp)
                {
                    ermsg = excp.Message;
                    InternalLogService.Log.Error("启动制作端异常", excp);
                    return;
                }
            }
        }
        //加密
        public static string Encrypt(string Text)
        {
            // Uses a fixed built-in key; the two-argument overload does the work.
            return Encrypt(Text, "ENCRYPTION_KEY_PLACEHOLDER");
        }
        //加密
        public static string Encrypt(string Text, string sKey)
        {
            System.Security.Cryptography.DESCryptoServiceProvider des = new System.Security.Cryptography.DESCryptoServiceProvider();
            byte[] inputByteArray;
            // Encoding.Default is the system ANSI code page, so the decrypting side must use the
            // same code page to recover the text.
            inputByteArray = System.Text.Encoding.Default.GetBytes(Text);
            // Key and IV are both the first 8 characters of the uppercase hex MD5 of sKey, taken
            // as ASCII, which gives the 8 bytes DES requires.
            des.Key = System.Text.Encoding.ASCII.GetBytes(System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile(sKey, "md5").Substring(0, 8));
            des.IV = System.Text.Encoding.ASCII.GetBytes(System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile(sKey, "md5").Substring(0, 8));
            System.IO.MemoryStream ms = new System.IO.MemoryStream();
            System.Security.Cryptography.CryptoStream cs = new System.Security.Cryptography.CryptoStream(ms, des.CreateEncryptor(), System.Security.Cryptography.CryptoStreamMode.Write);
            cs.Write(inputByteArray, 0, inputByteArray.Length);
            // FlushFinalBlock writes the last padded block; with the default PKCS7 padding, a
            // 10-byte input yields 16 bytes of ciphertext.
            cs.FlushFinalBlock();
            System.Text.StringBuilder ret = new System.Text.StringBuilder();
            byte[] b = ms.ToArray();
            // Each byte becomes two uppercase hex digits, so those 16 bytes come back as a
            // 32-character string.
            foreach (byte b1 in b)
            {
                ret.AppendFormat("{0:X2}", b1);
            }
            return ret.ToString();
        }
    }
}
