// Stand-in for Prism.Events (Prism's event aggregator, not served by NuGet here): real publish and subscribe.
using System;
using System.Collections.Generic;

namespace Prism.Events
{
    public interface IEventAggregator
    {
        TEventType GetEvent<TEventType>() where TEventType : EventBase, new();
    }

    public class EventAggregator : IEventAggregator
    {
        private readonly Dictionary<Type, EventBase> _events = new Dictionary<Type, EventBase>();

        public TEventType GetEvent<TEventType>() where TEventType : EventBase, new()
        {
            lock (_events)
            {
                if (!_events.TryGetValue(typeof(TEventType), out var found))
                {
                    found = new TEventType();
                    _events[typeof(TEventType)] = found;
                }
                return (TEventType)found;
            }
        }
    }

    public enum ThreadOption { PublisherThread, UIThread, BackgroundThread }

    public abstract class EventBase
    {
        protected readonly List<Delegate> Subscribers = new List<Delegate>();

        protected SubscriptionToken Add(Delegate action)
        {
            lock (Subscribers) Subscribers.Add(action);
            return new SubscriptionToken(action);
        }

        protected void Call(params object[] args)
        {
            Delegate[] all;
            lock (Subscribers) all = Subscribers.ToArray();
            foreach (var subscriber in all) subscriber.DynamicInvoke(args);
        }

        public void Unsubscribe(SubscriptionToken token)
        {
            lock (Subscribers) Subscribers.Remove(token.Action);
        }
    }

    public class SubscriptionToken
    {
        internal SubscriptionToken(Delegate action) { Action = action; }
        internal Delegate Action { get; }
    }

    public class PubSubEvent : EventBase
    {
        /// <summary>
        /// Both the thread option and the keepSubscriberReferenceAlive flag are ignored here. Every
        /// subscriber runs on the publishing thread and is held by a strong reference. Prism
        /// instead dispatches by thread option and, with the flag false, keeps only a weak
        /// reference.
        /// </summary>
        public SubscriptionToken Subscribe(Action action, ThreadOption threadOption = ThreadOption.PublisherThread, bool keepSubscriberReferenceAlive = false) => Add(action);
        public void Publish() => Call();
    }

    public class PubSubEvent<TPayload> : EventBase
    {
        public SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption = ThreadOption.PublisherThread, bool keepSubscriberReferenceAlive = false) => Add(action);
        public void Publish(TPayload payload) => Call(payload);
    }
}
