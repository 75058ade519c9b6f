using System.Collections.Generic;

namespace bririlin.unity.system.notification.ui
{
	// Push notifications: whether the device takes them, and the values they brought, oldest first.
	public abstract class NotifyManager
	{
		protected static NotifyManager instance_;

		readonly List<string> values_ = new List<string>();
		bool pushEnable_;

		public void SetPushEnable(bool enable) { pushEnable_ = enable; }

		public int GetValuesNum() { return values_.Count; }

		public string GetValue(int index) { return values_[index]; }

		public void RemoveValues(int[] indexes)
		{
			List<int> sorted = new List<int>(indexes);
			sorted.Sort();
			for (int i = sorted.Count - 1; i >= 0; i--) values_.RemoveAt(sorted[i]);
		}

		public abstract void OnNotify();

		public abstract void OnReceiveValue();
	}
}
