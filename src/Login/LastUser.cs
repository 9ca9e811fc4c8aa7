/*
 * Serializable record of a logged-in user that adds unit name and ID, login ID, a default-function
 * flag and a login count to BaseLastUser.
 */
using BaseCommonElements;
using BaseCommonElements.UnitLogin;
using System;

namespace SmartClient.Login
{
    /// <summary>
    /// 登录用户
    /// </summary>
    [Serializable]
    public class LastUser : BaseLastUser
    {
        public string UnitName { get; set; }
        public string UnitId { get; set; }
        public string LoginID { get; set; }
        public bool IsOpenDefaultFunc { get; set; }


        public int LoginCount { get; set; }
    }
}
