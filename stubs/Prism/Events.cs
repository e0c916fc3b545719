// Stand-in for Prism (Prism.Core/Prism.Wpf), which is not served here: only the members LineView calls.
using System;
using System.Collections.Generic;

namespace Prism.Events
{
    public interface IEventAggregator
    {
        TEventType GetEvent<TEventType>() where TEventType : class, new();
    }

    public class EventAggregator : IEventAggregator
    {
        private readonly Dictionary<Type, object> _events = new Dictionary<Type, object>();

        public TEventType GetEvent<TEventType>() where TEventType : class, new()
        {
            lock (_events)
            {
                if (!_events.TryGetValue(typeof(TEventType), out object ev))
                {
                    ev = new TEventType();
                    _events[typeof(TEventType)] = ev;
                }
                return (TEventType)ev;
            }
        }
    }

    /// <summary>Handlers run on the publisher's thread; subscribers are held strongly.</summary>
    public class PubSubEvent<TPayload>
    {
        private readonly List<Action<TPayload>> _handlers = new List<Action<TPayload>>();

        /// <summary>
        /// Subscribe returns nothing here, so a handler cannot be removed; Prism hands back a
        /// SubscriptionToken for Unsubscribe.
        /// </summary>
        public void Subscribe(Action<TPayload> action)
        {
            lock (_handlers)
            {
                _handlers.Add(action);
            }
        }

        public void Publish(TPayload payload)
        {
            Action<TPayload>[] handlers;
            lock (_handlers)
            {
                handlers = _handlers.ToArray();
            }
            foreach (var handler in handlers)
            {
                handler(payload);
            }
        }
    }

    public class PubSubEvent
    {
        private readonly PubSubEvent<object> _inner = new PubSubEvent<object>();

        public void Subscribe(Action action) => _inner.Subscribe(_ => action());

        public void Publish() => _inner.Publish(null);
    }
}
