// Stand-in for the event aggregator of Microsoft.Practices.Prism (the Prism library): one event object per event
// type, whose subscribers get each published payload.
using System;
using System.Collections.Generic;

namespace Microsoft.Practices.Prism.Events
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
				EventBase existing;
				if (!_events.TryGetValue(typeof(TEventType), out existing))
					_events.Add(typeof(TEventType), existing = new TEventType());
				return (TEventType)existing;
			}
		}
	}

	public abstract class EventBase
	{
	}

	public class CompositePresentationEvent<TPayload> : EventBase
	{
		private readonly List<Action<TPayload>> _subscribers = new List<Action<TPayload>>();

		public void Subscribe(Action<TPayload> action)
		{
			lock (_subscribers) _subscribers.Add(action);
		}

		public void Unsubscribe(Action<TPayload> action)
		{
			lock (_subscribers) _subscribers.Remove(action);
		}

		public void Publish(TPayload payload)
		{
			Action<TPayload>[] subscribers;
			lock (_subscribers) subscribers = _subscribers.ToArray();
			foreach (Action<TPayload> subscriber in subscribers) subscriber(payload);
		}
	}
}

namespace Microsoft.Practices.Prism
{
	// The shell names this namespace without using a type of it.
	internal static class NamespaceMarker
	{
	}
}
