/*
 * Gets the user info and user configuration from LoginService in one call, stores them in the
 * shared InternalAppContext.userInfo and BaseUserConfig.Instance, and then applies the user's
 * stored font to DevExpress bars and default appearances.
 */
using System.Drawing;
using System.IO;
using BaseCommonElements;
using DevExpress.XtraBars;
using DevExpress.XtraSplashScreen;
using OpenShellInterfaces;
using SmartClient.Login;
using RenleRix.Common.Serialize;

namespace SmartClient.CustomCABServices
{
    public class CustomAuthenticationService_V2 : Microsoft.Practices.CompositeUI.Services.IAuthenticationService
    {
        public void Authenticate()
        {
            BaseUserInfo baseUserInfo;
            BaseUserConfig baseUserConfig;
            // Both objects come back through out parameters and are stored without a null check.
            LoginService.GetUserInfo(out baseUserInfo, out baseUserConfig);

            BaseUserConfig.Instance = baseUserConfig;
            InternalAppContext.userInfo = baseUserInfo;
            // The font is applied only when serialized bytes are present. Otherwise the DevExpress
            // defaults stay.
            if (BaseUserConfig.Instance.Font != null && BaseUserConfig.Instance.Font.Length > 0)
            {
                ISerializeObject oSerializeObject = SerializerCreator.CreateSerializer(SerializeType.Binary);
                MemoryStream ms = new MemoryStream(BaseUserConfig.Instance.Font);
                var font = oSerializeObject.DeserializeObject<Font>(ms);
                BarAndDockingController.Default.AppearancesBar.ItemsFont = font;// 设置字体
                DevExpress.Utils.AppearanceObject.DefaultFont = font;
            }
        }
    }
}
