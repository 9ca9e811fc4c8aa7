/*
 * Start-up splash screen run by DevExpress's splash screen manager. It shows a stretched
 * background image with a label along the bottom. Start-up code sends ShowInfo with the text of
 * each step, and the label shows the latest one, beginning with "正在启动...".
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraSplashScreen;

namespace SmartClient.Forms
{
    /// <summary>
    /// 启动画面: shows the start-up step that ShowInfo sends.
    /// </summary>
    public class ShellSplashScreen : SplashScreen
    {
        /// <summary>
        /// The only command this screen handles in ProcessCommand. Its argument is the text to
        /// show.
        /// </summary>
        public enum SplashScreenCommand
        {
            ShowInfo
        }

        private readonly Label labelInfo;

        public ShellSplashScreen()
        {
            BackgroundImage = Properties.Resources.splash_sg;
            BackgroundImageLayout = ImageLayout.Stretch;
            BackColor = Color.White;
            ClientSize = new Size(480, 270);
            labelInfo = new Label
            {
                Name = "labelInfo",
                Dock = DockStyle.Bottom,
                Height = 30,
                BackColor = Color.Transparent,
                Text = "正在启动..."
            };
            Controls.Add(labelInfo);
        }

        /// <summary>
        /// The text now shown.
        /// </summary>
        public string Info
        {
            get { return labelInfo.Text; }
        }

        public override void ProcessCommand(Enum cmd, object arg)
        {
            // The base class handles its own commands first. Any command other than this ShowInfo
            // leaves the label as it is.
            base.ProcessCommand(cmd, arg);
            // Convert.ToString turns a null argument into an empty string, so a null argument
            // blanks the label instead of failing.
            if (cmd is SplashScreenCommand && (SplashScreenCommand)cmd == SplashScreenCommand.ShowInfo)
                labelInfo.Text = Convert.ToString(arg);
        }
    }
}
