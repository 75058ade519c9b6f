using java.lang;

namespace java.util
{
	public class JDate
	{
		readonly long time_;

		public JDate() : this(JSystem.CurrentTimeMillis()) {}

		public JDate(long time)
		{
			time_ = time;
		}

		public long GetTime()
		{
			return time_;
		}
	}
}
