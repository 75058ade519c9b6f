using System.Threading;

namespace java.lang
{
	public class JThread
	{
		readonly Thread thread_;

		public JThread(JRunnable target) : this(new ThreadStart(target.Run)) {}

		public JThread(ThreadStart target)
		{
			thread_ = new Thread(target);
			thread_.IsBackground = true;
		}

		public void Start()
		{
			thread_.Start();
		}

		public static void Sleep(long millis)
		{
			Thread.Sleep((int)millis);
		}

		public static void Yield()
		{
			Thread.Yield();
		}
	}
}
