// Stand-in for Prism.Core's Prism.Events (the package is not served here): an event aggregator with
// publisher/subscriber events, delivered on the publisher's thread or on the UI thread.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;

namespace Prism.Events;

public enum ThreadOption
{
    PublisherThread,
    UIThread,
    BackgroundThread,
}

public interface IEventAggregator
{
    TEventType GetEvent<TEventType>() where TEventType : EventBase, new();
}

public class EventAggregator : IEventAggregator
{
    private readonly Dictionary<Type, EventBase> _events = [];

    // The context of the thread that creates the aggregator (in WPF, the dispatcher's) is the UI thread.
    private readonly SynchronizationContext? _uiContext = SynchronizationContext.Current;

    public TEventType GetEvent<TEventType>() where TEventType : EventBase, new()
    {
        lock (_events)
        {
            if (!_events.TryGetValue(typeof(TEventType), out var existing))
                _events[typeof(TEventType)] = existing = new TEventType { SynchronizationContext = _uiContext };

            return (TEventType)existing;
        }
    }
}

public abstract class EventBase
{
    private readonly List<Subscription> _subscriptions = [];

    public SynchronizationContext? SynchronizationContext { get; set; }

    private protected void Add(Delegate action, ThreadOption threadOption, bool keepSubscriberReferenceAlive)
    {
        lock (_subscriptions)
            _subscriptions.Add(new Subscription(action, threadOption, keepSubscriberReferenceAlive));
    }

    private protected void Deliver(object?[] arguments)
    {
        List<Subscription> subscriptions;
        lock (_subscriptions)
        {
            _subscriptions.RemoveAll(s => !s.IsAlive);
            subscriptions = [.. _subscriptions];
        }

        foreach (var subscription in subscriptions)
        {
            var target = subscription.GetTarget();
            if (target is null && !subscription.IsStatic)
                continue;

            // MethodInfo.Invoke wraps a handler's exception in TargetInvocationException, whereas
            // Prism calls the delegate, so there the handler's own exception reaches the
            // publisher.
            void Invoke() => subscription.Method.Invoke(target, arguments);

            var context = SynchronizationContext;
            switch (subscription.ThreadOption)
            {
                // Here the handler runs at once when already on the UI thread or when there is no
                // context. Prism always posts to the context, and refuses a UIThread subscription
                // when there is none.
                case ThreadOption.UIThread when context is not null && context != SynchronizationContext.Current:
                    context.Post(_ => Invoke(), null);
                    break;
                case ThreadOption.BackgroundThread:
                    ThreadPool.QueueUserWorkItem(_ => Invoke());
                    break;
                default:
                    Invoke();
                    break;
            }
        }
    }

    // Holds the subscriber weakly unless asked to keep it alive, as a subscription must not keep a view model in memory.
    private sealed class Subscription
    {
        private readonly object? _strongTarget;
        private readonly WeakReference? _weakTarget;

        public Subscription(Delegate action, ThreadOption threadOption, bool keepSubscriberReferenceAlive)
        {
            Method = action.Method;
            ThreadOption = threadOption;
            IsStatic = action.Target is null;
            if (keepSubscriberReferenceAlive || IsStatic)
                _strongTarget = action.Target;
            else
                _weakTarget = new WeakReference(action.Target);
        }

        public MethodInfo Method { get; }

        public ThreadOption ThreadOption { get; }

        public bool IsStatic { get; }

        public bool IsAlive => IsStatic || _strongTarget is not null || _weakTarget!.IsAlive;

        public object? GetTarget() => _strongTarget ?? _weakTarget?.Target;
    }
}

public class PubSubEvent : EventBase
{
    /// <summary>
    /// Returns nothing, whereas Prism's Subscribe returns a SubscriptionToken; nothing here removes
    /// a subscription.
    /// </summary>
    public void Subscribe(Action action, ThreadOption threadOption = ThreadOption.PublisherThread, bool keepSubscriberReferenceAlive = false)
    {
        Add(action, threadOption, keepSubscriberReferenceAlive);
    }

    public void Publish()
    {
        Deliver([]);
    }
}

public class PubSubEvent<TPayload> : EventBase
{
    public void Subscribe(Action<TPayload> action, ThreadOption threadOption = ThreadOption.PublisherThread, bool keepSubscriberReferenceAlive = false)
    {
        Add(action, threadOption, keepSubscriberReferenceAlive);
    }

    public void Publish(TPayload payload)
    {
        Deliver([payload]);
    }
}
