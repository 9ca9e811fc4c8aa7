/*
 * Passes certificate-device checks straight through to an ICAOperation supplied at construction:
 * device presence, login status with the ID number, and password verification each return that
 * operation's result and out values unchanged.
 */
using BaseCommonElements;
using System.Windows.Forms;
using SCFBaseLib.Services;
using SCFBaseLib;

namespace SmartClient.Login
{
    public class CALoginCheck
    {
        /// <summary>
        /// Static, so all instances share the operation from the most recent constructor call; it
        /// stays null until some instance is constructed, and every method depends on it.
        /// </summary>
        private static ICAOperation _cap = null;

        public CALoginCheck(ICAOperation cap)
        {
            _cap = cap;
        }

        /// <summary>
        /// 验证是否存在CA设备,即 kit 是否已插入
        /// </summary>
        /// <param name="strErro"></param>
        /// <returns></returns>
        public bool ExistCADevice(out string strErro)
        {
            return _cap.ExistCADevice(out strErro);
        }
        /// <summary>
        /// UK设备是否已插入，身份证原文是否存在（CA服务器是否已登陆）
        /// </summary>
        /// <param name="strSfzh">身份证号码</param>
        public bool GetCAStatus(out string strSfzh)
        {
            return _cap.GetCAStatus(out strSfzh);
        }
        /// <summary>
        /// 验证身份证和密码是否正确
        /// </summary>
        /// <param name="strPwd"></param>
        /// <param name="strSfzh"></param>
        /// <param name="strErro"></param>
        /// <returns></returns>
        public bool UserClientVerify(string strPwd, out string strSfzh, out string strErro)
        {
            return _cap.UserClientVerify(strPwd, out strSfzh, out strErro);
            
        }

    }
}
