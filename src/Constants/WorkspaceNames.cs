/*
 * String keys for the shell's three workspaces: navigation bar, content area and dock manager,
 * each constant's value equal to its own name.
 */
namespace SmartClient.Constants
{
    public class WorkspaceNames
    {
        /// <summary>左导航区域</summary>
        public const string ShellNavBarWorkspace = "ShellNavBarWorkspace";

        /// <summary>工作区域</summary>
        public const string ShellContentWorkspace = "ShellContentWorkspace";

        /// <summary>停靠管理器工作区</summary>
        public const string DockManagerWorkspace = "DockManagerWorkspace";
    }
}
