using System;

namespace java.lang
{
	public class JRuntime
	{
		static readonly JRuntime runtime_ = new JRuntime();

		public static JRuntime GetRuntime()
		{
			return runtime_;
		}

		// Free bytes in the heap the runtime holds now, as Java's Runtime.freeMemory().
		public long FreeMemory()
		{
			return Math.Max(0L, GC.GetGCMemoryInfo().TotalCommittedBytes - GC.GetTotalMemory(false));
		}
	}
}
