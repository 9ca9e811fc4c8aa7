using System.Drawing;
using System.IO;
using System.Windows.Forms;
using BaseCommonElements;
using DevExpress.XtraBars;
using OpenShellInterfaces;

namespace SmartClient
{
    /// <summary>
    /// 更换字体: the user picks a font, which is kept in the user's settings and applied the way the
    /// authentication service applies the saved one.
    /// </summary>
    public class ChangeFontService : IChangeFontService
    {
        public void ChangeFont(Form owner)
        {
            using (FontDialog dialog = new FontDialog())
            {
                dialog.Font = DevExpress.Utils.AppearanceObject.DefaultFont ?? owner.Font;
                if (dialog.ShowDialog(owner) != DialogResult.OK)
                    return;
                Font font = dialog.Font;
                using (MemoryStream ms = new MemoryStream())
                {
                    new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter().Serialize(ms, font);
                    BaseUserConfig.Instance.Font = ms.ToArray();
                }
                BarAndDockingController.Default.AppearancesBar.ItemsFont = font;// 设置字体
                DevExpress.Utils.AppearanceObject.DefaultFont = font;
                owner.Font = font;
            }
        }
    }
}
