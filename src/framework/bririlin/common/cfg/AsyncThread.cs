using System.Threading.Tasks;
using UnityEngine;

namespace bririlin.common.cfg
{
	// A call of a native plugin's static method that may take long (it opens another application):
	// it runs on a worker thread and the caller waits for its answer.
	public static class AsyncThread
	{
		public static string CallStatic(AndroidJavaClass cls, string method, params object[] args)
		{
			return Task.Run(() => cls.CallStatic<string>(method, args)).GetAwaiter().GetResult();
		}
	}
}
