/*
 * Holds process-wide client state as static fields of one internal class. The fields cover service
 * and IM configuration, extension menus and settings, the form shown on each screen, modules that
 * failed to load, the current user and the root WorkItem. Reference fields start null, the
 * dictionaries start empty and customization support starts enabled.
 */
using BaseCommonElements;
using OpenShellInterfaces;
using SmartClient.Config;
using SmartClient.CumstomCABServices.CusModuleLoader;
using System.Collections.Generic;
using System.Windows.Forms;

namespace SmartClient
{
    static class InternalAppContext
    {
        internal static bool isSupportCustomization = true;
        internal static ServiceConfig serviceConfig = null;//保存服务IP配置信息对象

        internal static List<ExpandMenu> extendMenuList = null;//扩展菜单项

        internal static Dictionary<string, string> ExtendConfigDict = new Dictionary<string,string>();

        internal static Dictionary<Screen, Form> shellFormDict = new Dictionary<Screen, Form>();//每个屏幕上显示的Form对象

        internal static Dictionary<string, List<string>> fileNotFoundErrorModules = new Dictionary<string, List<string>>();//dll中包含了不存在的类型，包括引用的

        //模块加载时抛出异常的模块，键值为模块名
        internal static Dictionary<string, ModuleMetadata> loadExceptionErrorModules = new Dictionary<string, ModuleMetadata>();

        internal static IMConfig imCongfig = null;

        internal static BaseUserInfo userInfo = null;

        internal static Microsoft.Practices.CompositeUI.WorkItem RootWorkItem = null;//容器的根工作项
    }
}
