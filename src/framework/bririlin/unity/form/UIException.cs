using System;

namespace bririlin.unity.form
{
	public class UIException : Exception
	{
		int status_;

		public UIException(int status) : base("UIException:" + status)
		{
			status_ = status;
		}

		public int GetStatus() { return status_; }
	}
}
