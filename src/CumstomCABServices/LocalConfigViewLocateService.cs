/*
 * Resolves view requests to concrete views. The constructor builds a list of
 * interface-to-implementation type name pairs from Config/ViewConfig.xml, when that file exists,
 * plus each plugin's ViewConfigs. Every Create overload funnels into the non-generic Create, which
 * maps an interface type to its implementation name and hands that name to ViewFactory with the
 * root WorkItem. Overloads without newInstance pass true. Remove delegates to ViewFactory by id or
 * by instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.Collections;
using Microsoft.Practices.ObjectBuilder;
using SCFBaseLib.Services;
using ShellUtility;
using RenleRix.SppConfig;

namespace SmartClient.CumstomCABServices {
    public class LocalConfigViewLocateService : IViewLocateService {
        private List<ViewConfig> _viewConfigList;
        private WorkItem _rootWorkItem;
        /// <summary>
        /// Maps an interface Type to the implementation name first resolved for it; an entry, once
        /// added, is not replaced.
        /// </summary>
        private System.Collections.Concurrent.ConcurrentDictionary<Type, string> _cache;

        [InjectionConstructor()]
        public LocalConfigViewLocateService([ServiceDependency()] WorkItem rootWorkItem, List<Plugin> plugins) {
            _rootWorkItem = rootWorkItem;
            _cache = new System.Collections.Concurrent.ConcurrentDictionary<Type, string>();
            // The relative path resolves against the process's current directory; a missing file
            // or a null result leaves an empty list.
            if (System.IO.File.Exists(System.IO.Path.Combine("Config", "ViewConfig.xml")))
                _viewConfigList = ShellUtility.ShellUtility.Deserialize<List<ViewConfig>>(System.IO.Path.Combine("Config", "ViewConfig.xml"));
            if (_viewConfigList == null)
                _viewConfigList = new List<ViewConfig>();

            // Plugin entries are appended after the file's, and Create takes the first match, so a
            // file entry wins over a plugin entry for the same interface.
            foreach (Plugin p in plugins)
            {
                foreach (var vc in p.ViewConfigs)
                {
                    _viewConfigList.Add(new ViewConfig() { InterfaceType = vc.InterfaceType, ImplementType = vc.ImplementType});
                }
            }
        }

        #region IViewLocateService 成员

        public TViewInterface Create<TViewInterface>(string viewId, bool newInstance) {
            Type viewInterfaceType = typeof(TViewInterface);
            // Uses the assembly-qualified name so that Type.GetType in Create can resolve the
            // interface from any loaded assembly.
            return Create<TViewInterface>(viewInterfaceType.AssemblyQualifiedName, viewId, newInstance);
        }

        public TViewInterface Create<TViewInterface>(string viewId) {
            return Create<TViewInterface>(viewId, true);
        }

        public TViewInterface Create<TViewInterface>(string viewInterfaceType, string viewId, bool newInstance) {
            // The cast throws InvalidCastException when the factory's object does not implement
            // TViewInterface.
            return (TViewInterface)Create(viewInterfaceType, viewId, newInstance);
        }

        public TViewInterface Create<TViewInterface>(string viewInterfaceType, string viewId) {
            return Create<TViewInterface>(viewInterfaceType, viewId, true);
        }

        public object Create(string viewInterfaceType, string viewId, bool newInstance) {
            // The name must resolve to a loadable type, since its IsInterface is read right after.
            Type t = Type.GetType(viewInterfaceType);
            if (t.IsInterface) {
                // Every entry's InterfaceType is resolved again on each lookup; entries whose
                // names resolve to null never match.
                ViewConfig vc = _viewConfigList.FirstOrDefault(p => Type.GetType(p.InterfaceType) == t);
                if (vc == null)
                    throw new NullReferenceException(string.Format("未找到接口类型{0}的实现类型注册信息！", t.FullName));
                String implementType = vc.ImplementType;
                if (string.IsNullOrWhiteSpace(implementType))
                    throw new NullReferenceException(string.Format("未找到接口类型{0}的实现类型注册信息！", t.FullName));
                string configed = _cache.GetOrAdd(t, implementType);
                return ViewFactory.Create(_rootWorkItem, configed, viewId, newInstance);
            }
            // A non-interface type skips the list, and its own name goes straight to the factory.
            return ViewFactory.Create(_rootWorkItem, viewInterfaceType, viewId, newInstance);
        }

        public object Create(string viewInterfaceType, string viewId) {
            return Create(viewInterfaceType, viewId, true);
        }

        public void Remove(string viewId) {
            // An unknown id does nothing.
            if (_rootWorkItem.Items.Contains(viewId))
                ViewFactory.Remove(_rootWorkItem, _rootWorkItem.Items[viewId]);
        }

        public void Remove(object view) {
            ViewFactory.Remove(_rootWorkItem, view);
        }
        #endregion
    }
}
