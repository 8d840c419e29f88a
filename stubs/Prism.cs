// Stand-in for the Prism library (not served by the registry here): the members the module
// calls, doing their plain real work.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Input;

namespace Prism.Ioc
{
    public interface IContainerProvider
    {
        T Resolve<T>();
    }

    public interface IContainerRegistry
    {
    }

    /// <summary>
    /// Resolve returns what was registered for the type, else makes it once and keeps it.
    /// </summary>
    public class Container : IContainerProvider, IContainerRegistry
    {
        private readonly Dictionary<Type, object> instances = new Dictionary<Type, object>();

        public void RegisterInstance<T>(T instance)
        {
            instances[typeof(T)] = instance;
        }

        /// <summary>
        /// Unregistered types are made with their parameterless constructor and kept, so later
        /// calls return the same object. Prism's own containers fill constructor parameters and by
        /// default make a new object on each resolve of an unregistered type.
        /// </summary>
        public T Resolve<T>()
        {
            lock (instances)
            {
                if (!instances.TryGetValue(typeof(T), out object instance))
                {
                    instances[typeof(T)] = instance = Activator.CreateInstance<T>();
                }
                return (T)instance;
            }
        }
    }
}

namespace Prism.Modularity
{
    public interface IModule
    {
        void RegisterTypes(Ioc.IContainerRegistry containerRegistry);

        void OnInitialized(Ioc.IContainerProvider containerProvider);
    }
}

namespace Prism.Regions
{
    public interface IRegionManager
    {
        IRegionManager RegisterViewWithRegion(string regionName, Type viewType);
    }

    /// <summary>
    /// Keeps the view types registered per region; the host makes the views.
    /// </summary>
    public class RegionManager : IRegionManager
    {
        public Dictionary<string, List<Type>> Views { get; } = new Dictionary<string, List<Type>>();

        public IRegionManager RegisterViewWithRegion(string regionName, Type viewType)
        {
            if (!Views.TryGetValue(regionName, out List<Type> views))
            {
                Views[regionName] = views = new List<Type>();
            }
            views.Add(viewType);
            return this;
        }
    }
}

namespace Prism.Events
{
    public interface IEventAggregator
    {
        TEvent GetEvent<TEvent>() where TEvent : EventBase, new();
    }

    public enum ThreadOption
    {
        PublisherThread,
        UIThread,
    }

    public class SubscriptionToken
    {
    }

    /// <summary>
    /// One event per type; UIThread handlers are posted to the SynchronizationContext the
    /// aggregator was made on, and run inline where there was none.
    /// </summary>
    public class EventAggregator : IEventAggregator
    {
        private readonly Dictionary<Type, EventBase> events = new Dictionary<Type, EventBase>();
        private readonly SynchronizationContext context = SynchronizationContext.Current;

        public TEvent GetEvent<TEvent>() where TEvent : EventBase, new()
        {
            lock (events)
            {
                if (!events.TryGetValue(typeof(TEvent), out EventBase e))
                {
                    events[typeof(TEvent)] = e = new TEvent { SynchronizationContext = context };
                }
                return (TEvent)e;
            }
        }
    }

    public abstract class EventBase
    {
        private readonly List<(SubscriptionToken Token, Action<object> Action, ThreadOption Option)> subscriptions =
            new List<(SubscriptionToken, Action<object>, ThreadOption)>();

        public SynchronizationContext SynchronizationContext { get; set; }

        protected SubscriptionToken Add(Action<object> action, ThreadOption option)
        {
            SubscriptionToken token = new SubscriptionToken();
            lock (subscriptions)
            {
                // The action is held strongly. Prism's default Subscribe keeps only a weak
                // reference to the subscriber.
                subscriptions.Add((token, action, option));
            }
            return token;
        }

        public void Unsubscribe(SubscriptionToken token)
        {
            lock (subscriptions)
            {
                subscriptions.RemoveAll(s => s.Token == token);
            }
        }

        protected void PublishCore(object payload)
        {
            List<(SubscriptionToken Token, Action<object> Action, ThreadOption Option)> current;
            lock (subscriptions)
            {
                current = subscriptions.ToList();
            }
            foreach (var s in current)
            {
                // A UIThread handler runs inline when the aggregator had no context. Prism instead
                // throws when a UIThread subscription is made without one.
                if (s.Option == ThreadOption.UIThread && SynchronizationContext != null)
                    SynchronizationContext.Post(_ => s.Action(payload), null);
                else
                    s.Action(payload);
            }
        }
    }

    public class PubSubEvent : EventBase
    {
        public SubscriptionToken Subscribe(Action action, ThreadOption threadOption = ThreadOption.PublisherThread)
        {
            return Add(_ => action(), threadOption);
        }

        public void Publish()
        {
            PublishCore(null);
        }
    }

    public class PubSubEvent<TPayload> : EventBase
    {
        public SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption = ThreadOption.PublisherThread)
        {
            return Add(p => action((TPayload)p), threadOption);
        }

        public void Publish(TPayload payload)
        {
            PublishCore(payload);
        }
    }
}

namespace Prism.Mvvm
{
    public abstract class BindableBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(storage, value))
                return false;
            storage = value;
            RaisePropertyChanged(propertyName);
            return true;
        }
    }
}

namespace Prism.Commands
{
    public class DelegateCommand<T> : ICommand
    {
        private readonly Action<T> execute;

        public DelegateCommand(Action<T> execute)
        {
            this.execute = execute;
        }

        /// <summary>
        /// Handlers are dropped, so CanExecuteChanged never reaches anyone. Prism's DelegateCommand
        /// keeps them and raises the event from RaiseCanExecuteChanged.
        /// </summary>
        public event EventHandler CanExecuteChanged { add { } remove { } }

        public bool CanExecute(object parameter) => true;

        public void Execute(object parameter) => execute((T)parameter);
    }

    public class DelegateCommand : DelegateCommand<object>
    {
        public DelegateCommand(Action execute) : base(_ => execute())
        {
        }
    }
}
