// Stand-in for the Composite UI Application Block (Microsoft.Practices.CompositeUI) and ObjectBuilder:
// the work item with its services, state, items, commands and event topics, built by reflection.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Microsoft.Practices.ObjectBuilder
{
    [AttributeUsage(AttributeTargets.Constructor)]
    public class InjectionConstructorAttribute : Attribute { }
}

namespace Microsoft.Practices.CompositeUI
{
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Parameter)]
    public class ServiceDependencyAttribute : Attribute { }

    /// <summary>A controller gets the work item it is added to.</summary>
    public class Controller
    {
        [ServiceDependency]
        public WorkItem WorkItem { get; set; }
    }

    public class WorkItem
    {
        public WorkItem()
        {
            Services = new Collections.ServiceCollection(this);
            State = new Collections.State();
            Items = new Collections.ManagedObjectCollection(this);
            Commands = new Collections.CommandCollection();
            EventTopics = new Collections.EventTopicCollection();
        }

        public Collections.ServiceCollection Services { get; private set; }
        public Collections.State State { get; private set; }
        public Collections.ManagedObjectCollection Items { get; private set; }
        public Collections.CommandCollection Commands { get; private set; }
        public Collections.EventTopicCollection EventTopics { get; private set; }

        /// <summary>Creates an object: the [InjectionConstructor] (or the parameterless one) with its
        /// parameters resolved, then the [ServiceDependency] properties filled.</summary>
        internal object Build(Type type)
        {
            ConstructorInfo ctor = type.GetConstructors(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)
                .OrderByDescending(c => c.IsDefined(typeof(ObjectBuilder.InjectionConstructorAttribute), false))
                .ThenBy(c => c.GetParameters().Length).First();
            object obj = ctor.Invoke(ctor.GetParameters().Select(p => Resolve(p.ParameterType)).ToArray());
            foreach (PropertyInfo prop in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (prop.IsDefined(typeof(ServiceDependencyAttribute), true) && prop.CanWrite)
                    prop.SetValue(obj, Resolve(prop.PropertyType), null);
            }
            return obj;
        }

        private object Resolve(Type type)
        {
            if (typeof(WorkItem).IsAssignableFrom(type))
                return this;
            return Services.Get(type);
        }
    }
}

namespace Microsoft.Practices.CompositeUI.Collections
{
    using Microsoft.Practices.CompositeUI.Commands;
    using Microsoft.Practices.CompositeUI.EventBroker;

    public class ServiceCollection
    {
        private readonly WorkItem _owner;
        private readonly Dictionary<Type, object> _services = new Dictionary<Type, object>();

        internal ServiceCollection(WorkItem owner) { _owner = owner; }

        public T Get<T>() { return (T)Get(typeof(T)); }

        public T Get<T>(bool ensureExists)
        {
            object service = Get(typeof(T));
            if (service == null && ensureExists)
                throw new ServiceMissingException(typeof(T));
            return (T)service;
        }

        /// <summary>
        /// Only this work item's own services are searched. CAB's ServiceCollection also searches
        /// the parent work items.
        /// </summary>
        public object Get(Type serviceType)
        {
            object service;
            return _services.TryGetValue(serviceType, out service) ? service : null;
        }

        public void Add<TService>(TService serviceInstance) { Add(typeof(TService), serviceInstance); }

        /// <summary>
        /// Registering a type again silently replaces the earlier service here, whereas CAB's
        /// ServiceCollection throws an ArgumentException for a duplicate.
        /// </summary>
        public void Add(Type serviceType, object serviceInstance) { _services[serviceType] = serviceInstance; }

        public TService AddNew<TService, TRegisterAs>() where TService : TRegisterAs
        {
            TService service = (TService)_owner.Build(typeof(TService));
            Add(typeof(TRegisterAs), service);
            return service;
        }

        public void Remove<TService>() { _services.Remove(typeof(TService)); }
    }

    public class ServiceMissingException : Exception
    {
        public ServiceMissingException(Type serviceType) : base("Service " + serviceType.FullName + " is not registered.") { }
    }

    /// <summary>Named values; a missing name reads as null.</summary>
    public class State
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public object this[string key]
        {
            get { object v; return _values.TryGetValue(key, out v) ? v : null; }
            set { _values[key] = value; }
        }
    }

    /// <summary>The work item's objects by id. Adding one wires its [CommandHandler] and
    /// [EventSubscription] methods.</summary>
    public class ManagedObjectCollection
    {
        private readonly WorkItem _owner;
        private readonly Dictionary<string, object> _items = new Dictionary<string, object>();

        internal ManagedObjectCollection(WorkItem owner) { _owner = owner; }

        public bool Contains(string id) { return id != null && _items.ContainsKey(id); }

        public object this[string id] { get { object v; return _items.TryGetValue(id, out v) ? v : null; } }

        public int Count { get { return _items.Count; } }

        public TItem AddNew<TItem>() { return AddNew<TItem>(Guid.NewGuid().ToString()); }

        public TItem AddNew<TItem>(string id) { return (TItem)Add(_owner.Build(typeof(TItem)), id); }

        /// <summary>
        /// CAB runs an object added to Items through ObjectBuilder. This stub fills no
        /// [ServiceDependency] property of an object added directly and only wires its command
        /// handlers and subscriptions. Only AddNew builds the object.
        /// </summary>
        public object Add(object item, string id)
        {
            _items[id ?? Guid.NewGuid().ToString()] = item;
            foreach (MethodInfo m in item.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance))
            {
                foreach (CommandHandlerAttribute a in m.GetCustomAttributes(typeof(CommandHandlerAttribute), true))
                    _owner.Commands[a.CommandName].AddHandler(item, m);
                foreach (EventSubscriptionAttribute a in m.GetCustomAttributes(typeof(EventSubscriptionAttribute), true))
                    _owner.EventTopics[a.Topic].AddSubscription(item, m);
            }
            return item;
        }

        public void Remove(object item)
        {
            foreach (var key in _items.Where(p => ReferenceEquals(p.Value, item)).Select(p => p.Key).ToList())
                _items.Remove(key);
            _owner.Commands.RemoveHandlers(item);
            _owner.EventTopics.RemoveSubscriptions(item);
        }
    }

    public class CommandCollection
    {
        private readonly Dictionary<string, Command> _commands = new Dictionary<string, Command>();

        public Command this[string name]
        {
            get
            {
                Command c;
                if (!_commands.TryGetValue(name, out c))
                    _commands[name] = c = new Command(name);
                return c;
            }
        }

        internal void RemoveHandlers(object owner)
        {
            foreach (Command c in _commands.Values) c.RemoveHandlers(owner);
        }
    }

    public class EventTopicCollection
    {
        private readonly Dictionary<string, EventTopic> _topics = new Dictionary<string, EventTopic>();

        public EventTopic this[string name]
        {
            get
            {
                EventTopic t;
                if (!_topics.TryGetValue(name, out t))
                    _topics[name] = t = new EventTopic(name);
                return t;
            }
        }

        internal void RemoveSubscriptions(object owner)
        {
            foreach (EventTopic t in _topics.Values) t.RemoveSubscriptions(owner);
        }
    }
}

namespace Microsoft.Practices.CompositeUI.Commands
{
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public class CommandHandlerAttribute : Attribute
    {
        public CommandHandlerAttribute(string commandName) { CommandName = commandName; }
        public string CommandName { get; private set; }
    }

    /// <summary>A named command: its handlers run when it is executed or one of its invokers fires.</summary>
    public class Command
    {
        private readonly List<KeyValuePair<object, MethodInfo>> _handlers = new List<KeyValuePair<object, MethodInfo>>();

        public Command(string name) { Name = name; }

        public string Name { get; private set; }

        internal void AddHandler(object owner, MethodInfo method) { _handlers.Add(new KeyValuePair<object, MethodInfo>(owner, method)); }

        internal void RemoveHandlers(object owner) { _handlers.RemoveAll(p => ReferenceEquals(p.Key, owner)); }

        public void Execute() { Execute(this, EventArgs.Empty); }

        /// <summary>
        /// Handlers run whatever the command's state. CAB's Command has a Status and executes only
        /// while it is Enabled.
        /// </summary>
        private void Execute(object sender, EventArgs e)
        {
            foreach (var h in _handlers.ToList())
            {
                try
                {
                    h.Value.Invoke(h.Key, new object[] { sender, e });
                }
                catch (TargetInvocationException ex)
                {
                    throw ex.InnerException;
                }
            }
        }

        /// <summary>Executes the command whenever the invoker raises the named event (a menu item's Click).</summary>
        public void AddInvoker(object invoker, string eventName)
        {
            EventInfo ev = invoker.GetType().GetEvent(eventName);
            ev.AddEventHandler(invoker, new EventHandler(Execute));
        }
    }
}

namespace Microsoft.Practices.CompositeUI.EventBroker
{
    public enum PublicationScope { Global, WorkItem, Descendants }

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public class EventSubscriptionAttribute : Attribute
    {
        public EventSubscriptionAttribute(string topic) { Topic = topic; }
        public string Topic { get; private set; }
    }

    public class EventTopic
    {
        private readonly List<KeyValuePair<object, MethodInfo>> _subscribers = new List<KeyValuePair<object, MethodInfo>>();

        public EventTopic(string name) { Name = name; }

        public string Name { get; private set; }

        public int SubscriptionCount { get { return _subscribers.Count; } }

        internal void AddSubscription(object subscriber, MethodInfo handler) { _subscribers.Add(new KeyValuePair<object, MethodInfo>(subscriber, handler)); }

        internal void RemoveSubscriptions(object owner) { _subscribers.RemoveAll(p => ReferenceEquals(p.Key, owner)); }

        /// <summary>Calls every subscriber; their failures come back together in one EventTopicException.</summary>
        public void Fire(object sender, EventArgs e, WorkItem workItem, PublicationScope scope)
        {
            // This stub ignores workItem and scope and calls every subscriber it holds, while CAB
            // limits delivery by the publication scope. The debug log line with the
            // JSON-serialized arguments is the stub's own.
            SCFBaseLib.Services.InternalLogService.Log.Debug(string.Format("EventTopic {0} fired by {1} with {2} to {3} subscriber(s)",
                Name, sender, Newtonsoft.Json.JsonConvert.SerializeObject(e), _subscribers.Count));
            var errors = new List<Exception>();
            foreach (var s in _subscribers.ToList())
            {
                try
                {
                    s.Value.Invoke(s.Key, new object[] { sender, e });
                }
                catch (TargetInvocationException ex)
                {
                    errors.Add(ex.InnerException);
                }
            }
            if (errors.Count > 0)
                throw new EventTopicException(this, errors.AsReadOnly());
        }
    }

    public class EventTopicException : Exception
    {
        public EventTopicException(EventTopic topic, System.Collections.ObjectModel.ReadOnlyCollection<Exception> exceptions)
            : base(string.Format("One or more exceptions occurred while firing the topic '{0}'.", topic.Name))
        {
            Topic = topic;
            Exceptions = exceptions;
        }

        public EventTopic Topic { get; private set; }
        public System.Collections.ObjectModel.ReadOnlyCollection<Exception> Exceptions { get; private set; }
    }
}

namespace Microsoft.Practices.CompositeUI.Services
{
    public interface IAuthenticationService
    {
        void Authenticate();
    }
}
