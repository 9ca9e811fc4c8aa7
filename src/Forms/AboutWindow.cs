/*
 * Builds a new about dialog each time it is called: a fixed-size window with a centred label
 * showing the version from LoginForm.GetAppVerConfig above an OK button, returned for the caller
 * to show and dispose.
 */
using System.Drawing;
using System.Windows.Forms;
using OpenShellInterfaces;
using SmartClient.Login;

namespace SmartClient.Forms
{
    /// <summary>
    /// 关于窗体, named by ShellExtendConfig.xml's AboutWindow entry.
    /// </summary>
    public class AboutWindow : IAboutWindow
    {
        public Form GetAboutForm()
        {
            Form form = new Form
            {
                Text = "关于",
                FormBorderStyle = FormBorderStyle.FixedDialog,
                StartPosition = FormStartPosition.CenterParent,
                MaximizeBox = false,
                MinimizeBox = false,
                ClientSize = new Size(320, 120)
            };
            form.Controls.Add(new Label
            {
                Name = "labelVersion",
                Dock = DockStyle.Fill,
                TextAlign = ContentAlignment.MiddleCenter,
                Text = string.Format("统一业务应用系统 客户端\r\n版本 {0}", LoginForm.GetAppVerConfig())
            });
            // Because it is added after the Fill label, the button is docked first and keeps the
            // bottom strip, and the label fills the rest. As AcceptButton with DialogResult OK,
            // Enter or a click closes a modally shown form.
            Button ok = new Button { Text = "确定", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
            form.Controls.Add(ok);
            form.AcceptButton = ok;
            return form;
        }
    }
}
