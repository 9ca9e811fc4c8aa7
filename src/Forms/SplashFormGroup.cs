using System.Drawing;
using System.Windows.Forms;

namespace SmartClient.Forms
{
    /// <summary>
    /// 等待窗体: the wait window shown while the shell exits.
    /// </summary>
    public class SplashFormGroup
    {
        private static SplashFormGroup instance;
        private Form waitForm;
        private Label labelCaption;

        public static SplashFormGroup Instance
        {
            get { return instance ?? (instance = new SplashFormGroup()); }
        }

        /// <summary>
        /// The caption shown, or null while the window is hidden.
        /// </summary>
        public string Caption
        {
            get { return waitForm != null && waitForm.Visible ? labelCaption.Text : null; }
        }

        /// <summary>
        /// Shows the wait window with the caption.
        /// </summary>
        public void SetCaption(string caption)
        {
            if (waitForm == null || waitForm.IsDisposed)
            {
                waitForm = new Form
                {
                    FormBorderStyle = FormBorderStyle.None,
                    StartPosition = FormStartPosition.CenterScreen,
                    ShowInTaskbar = false,
                    TopMost = true,
                    ClientSize = new Size(260, 60)
                };
                labelCaption = new Label { Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter };
                waitForm.Controls.Add(labelCaption);
            }
            labelCaption.Text = caption;
            waitForm.Show();
            waitForm.Refresh();
        }

        public void Hide()
        {
            if (waitForm != null && !waitForm.IsDisposed)
                waitForm.Hide();
        }
    }
}
