/*
 * Caches worker views by id, creating each through the view factory on the first Add and removing
 * them from that factory on Clear.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using SCFBaseLib.Services;
using RenleRix.TaskManage.Client.Interface;

namespace SmartClient.Backdoor
{
    class WorkerCache
    {
        private ConcurrentDictionary<string, MyTaskWorkerBase> _cache = new ConcurrentDictionary<string, MyTaskWorkerBase>();
        public MyTaskWorkerBase this[string id]
        {
            get
            {
                MyTaskWorkerBase worker;
                if (_cache.TryGetValue(id, out worker))
                    return worker;
                return null;
            }
        }
        public void Add(string id, string type, IViewLocateService viewFactory)
        {
            // Create runs before GetOrAdd, so this check is what skips creating a worker for an id
            // already cached; an existing entry is kept.
            if (!_cache.ContainsKey(id))
                _cache.GetOrAdd(id, viewFactory.Create<MyTaskWorkerBase>(type, id));
        }
        public void Clear(IViewLocateService viewFactory)
        {
            if (viewFactory != null && _cache.Count > 0)
            {
                foreach (var entry in _cache)
                {
                    viewFactory.Remove(entry.Value);
                }
            }
            // The cache is emptied even when the factory is null.
            _cache.Clear();
        }
    }
}
