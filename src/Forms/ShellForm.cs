using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using Microsoft.Practices.CompositeUI;
using SCFBaseLib.Workspaces;
using SmartClient.Commands;
using SmartClient.Constants;

namespace SmartClient.Forms
{
    /// <summary>
    /// 主窗体: an MDI parent whose children are shown in the tabbed content workspace, with the shell's
    /// menu bound to the root WorkItem's commands.
    /// </summary>
    public class ShellForm : XtraForm
    {
        private readonly WorkItem rootWorkItem;

        public ShellForm(WorkItem rootWorkItem)
        {
            this.rootWorkItem = rootWorkItem;
            Text = "统一业务应用系统";
            WindowState = FormWindowState.Maximized;
            ClientSize = new Size(1024, 700);

            ContentWorkspace = new XtraTabbedMdiWorkspace(this);
            rootWorkItem.Items.Add(ContentWorkspace, WorkspaceNames.ShellContentWorkspace);

            MainMenu = new MenuStrip { Name = "mainMenu" };
            MainMenu.Items.Add(CreateMenu("系统", new[] { "ChangeFont|字体设置", "Restart|重新启动", "Exit|退出系统" }));
            MainMenu.Items.Add(CreateMenu("窗口", new[] { "Close|关闭当前页", "CloseAll|关闭所有页" }));
            MainMenu.Items.Add(CreateMenu("帮助", new[] { "Helper|帮助", "About|关于" }));
            MainMenuStrip = MainMenu;
            Controls.Add(MainMenu);

            FormClosing += ShellForm_FormClosing;
        }

        public MenuStrip MainMenu { get; private set; }

        public XtraTabbedMdiWorkspace ContentWorkspace { get; private set; }

        /// <summary>
        /// A menu whose items ("Command|text") invoke the named commands.
        /// </summary>
        private ToolStripMenuItem CreateMenu(string text, string[] items)
        {
            ToolStripMenuItem menu = new ToolStripMenuItem(text);
            foreach (string item in items)
            {
                string[] parts = item.Split('|');
                ToolStripMenuItem menuItem = new ToolStripMenuItem(parts[1]) { Name = parts[0] };
                rootWorkItem.Commands[parts[0]].AddInvoker(menuItem, "Click");
                menu.DropDownItems.Add(menuItem);
            }
            return menu;
        }

        /// <summary>
        /// Closing the shell runs the Exit command, unless that command is what is closing it.
        /// </summary>
        private void ShellForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (ShellCommands.executeExitCommand)
                return;
            e.Cancel = true;
            rootWorkItem.Commands["Exit"].Execute();
        }
    }
}
