using System;
using System.Collections.Generic;

// Named publishers send named events to whoever subscribed to "publisher.event".
public class EventManager
{
	public abstract class Publisher
	{
		public abstract string Name { get; }

		public void Notify(string eventName, params object[] args)
		{
			List<Subscriber> list;
			if (subscribers_.TryGetValue(Name + "." + eventName, out list))
			{
				foreach (Subscriber s in list.ToArray())
				{
					if (s.handler_ != null)
					{
						s.handler_(args);
					}
				}
			}
		}
	}

	private class Subscriber : ISubscriber
	{
		internal Action<object[]> handler_;
		internal string key_;

		public Action<object[]> Handler
		{
			set { handler_ = value; }
		}

		public void Unsubscribe()
		{
			subscribers_[key_].Remove(this);
		}
	}

	private static Dictionary<string, List<Subscriber>> subscribers_ = new Dictionary<string, List<Subscriber>>();

	public static ISubscriber Subscribe(string publisherName, string eventName)
	{
		Subscriber s = new Subscriber();
		s.key_ = publisherName + "." + eventName;
		if (!subscribers_.ContainsKey(s.key_))
		{
			subscribers_[s.key_] = new List<Subscriber>();
		}
		subscribers_[s.key_].Add(s);
		return s;
	}
}
