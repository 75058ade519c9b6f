// Named publishers send named events; nothing in the game subscribes to one, so they reach no one.
public class EventManager
{
	public abstract class Publisher
	{
		public abstract string Name { get; }

		public void Notify(string eventName, params object[] args)
		{
		}
	}
}
