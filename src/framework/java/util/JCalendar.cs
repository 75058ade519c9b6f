using System;
using java.lang;

namespace java.util
{
	// Gregorian calendar in the device's time zone; field numbers are Java's.
	public class JCalendar
	{
		const int YEAR = 1;
		const int MONTH = 2;
		const int DATE = 5;
		public const int HOUR_OF_DAY = 11;
		public const int MINUTE = 12;
		public const int SECOND = 13;
		public const int MILLISECOND = 14;

		DateTime local_;

		JCalendar()
		{
			SetTimeInMillis(JSystem.CurrentTimeMillis());
		}

		public static JCalendar GetInstance()
		{
			return new JCalendar();
		}

		public void SetTime(JDate date)
		{
			SetTimeInMillis(date.GetTime());
		}

		public void SetTimeInMillis(long millis)
		{
			local_ = DateTimeOffset.FromUnixTimeMilliseconds(millis).LocalDateTime;
		}

		public int Get(int field)
		{
			switch (field) {
			case YEAR: return local_.Year;
			case MONTH: return local_.Month - 1;
			case DATE: return local_.Day;
			case HOUR_OF_DAY: return local_.Hour;
			case MINUTE: return local_.Minute;
			case SECOND: return local_.Second;
			case MILLISECOND: return local_.Millisecond;
			}
			throw new ArgumentException("field " + field);
		}
	}
}
