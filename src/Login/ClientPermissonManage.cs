/*
 * Routes a permission check by login type to the rights service. Type "01" asks for the AutoLogin
 * function and "02" for OpenCaseCard, both under the same service name with the caller's token and
 * unit. Any other value, including null, fails with a message naming the type.
 */
using RenleRix.RightManage.ICInterface;

namespace SmartClient.Login
{
    static class ClientPermissonManage
    {
        public static bool CheckPermission(IRightManagePrx RightServices,ArgsModel model, out string ermsg)
        {
            ermsg = "";
            // The comparison is exact and case-sensitive; a null LoginType matches neither branch,
            // and string.Format prints it as empty in the message.
            if(model.LoginType=="01")
                return CheckLogin(RightServices, model, out ermsg);
            else if(model.LoginType=="02")
                return CheckOpenCard(RightServices, model, out ermsg);
            else
            {
                ermsg = string.Format("功能操作类型 {0} 有误，请传入有效的类型参数！",model.LoginType);
                return false;
            }
        }
        /// <summary>
        /// 检查超链接登录下的功能权限
        /// </summary>
        /// <param name="model"></param>
        /// <param name="ermsg"></param>
        /// <returns></returns>
        private static  bool CheckLogin(IRightManagePrx RightServices, ArgsModel model, out string ermsg)
        {
            // Must be assigned before being passed by ref, after which CheckQX can overwrite it
            // with its own message.
            ermsg = "";

            return RightServices.CheckQX(
                model.Token,
                "RenleRix.LoginAuthenticationService.OpenFuncManage",
                "AutoLogin",
                model.LoginUnit,
                ref ermsg);
        }

        /// <summary>
        /// 打开卡片时权限检测
        /// </summary>
        /// <param name="model"></param>
        /// <param name="ermsg"></param>
        /// <returns></returns>
        private static bool CheckOpenCard(IRightManagePrx RightServices, ArgsModel model, out string ermsg)
        {
            ermsg = "";

            // Differs from CheckLogin only in the function code, so supporting a new login type
            // means a new branch in CheckPermission plus one method of this shape.
            return RightServices.CheckQX(
                model.Token,
                "RenleRix.LoginAuthenticationService.OpenFuncManage",
                "OpenCaseCard",
                model.LoginUnit,
                ref ermsg);
        }

        /// <summary>
        /// 打开电子卷宗权限验证
        /// </summary>
        /// <param name="model"></param>
        /// <param name="ermsg"></param>
        /// <returns></returns>
        private static bool CheckDossier(IRightManagePrx RightServices, ArgsModel model, out string ermsg)
        {
            ermsg = "";

            return RightServices.CheckQX(
                model.Token,
                "RenleRix.LoginAuthenticationService.OpenFuncManage",
                "OpenDosier",
                model.LoginUnit,
                ref ermsg);
        }
    }
}
