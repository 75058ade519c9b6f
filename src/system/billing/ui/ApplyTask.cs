using System;
using bririlin.unity.util;

namespace system.billing.ui
{
	// A task the server hands over: provide (TYPE_PROVIDE) or take back (TYPE_CANCEL) provisionValueI_ of
	// provisionType_, for a purchase of item_ or as a gift. One line of the server, tab separated: id, type, gift,
	// product id, provision type, value, notice, talk character, talk text, name ("before|after" the value).
	public class ApplyTask
	{
		public const int TYPE_PROVIDE = 0;
		public const int TYPE_CANCEL = 1;

		internal readonly string line_;
		internal readonly string id_;
		public int type_ = -1;
		readonly bool gift_;
		public SecureString provisionType_;
		public SecureInt provisionValueI_;
		public bool notice_;
		public int talkCharaId_;
		public SecureString talkText_;
		public SecureString name_;
		public BillingItem item_;
		internal bool started_;

		public ApplyTask(string line)
		{
			line_ = line;
			string[] f = line.Split('\t');
			if (f.Length != 10) return;
			try {
				provisionValueI_ = new SecureInt(java.lang.JInteger.ParseInt(f[5]));
				talkCharaId_ = java.lang.JInteger.ParseInt(f[7]);
				type_ = java.lang.JInteger.ParseInt(f[1]);
			} catch (FormatException) {
				return;
			}
			id_ = f[0];
			gift_ = f[2] == "1";
			provisionType_ = new SecureString(f[4]);
			notice_ = f[6] == "1";
			talkText_ = SecureString.ValueOf(f[8].Length == 0 ? null : f[8]);
			BillingManager billing = BillingManager.GetInstance();
			item_ = billing == null ? null : billing.FindItem(f[3]);
			name_ = new SecureString(f[9].Length == 0 && item_ != null ? item_.name_ : f[9]);
		}

		public bool Enable() { return type_ == TYPE_PROVIDE || type_ == TYPE_CANCEL; }

		public bool IsGift() { return gift_; }
	}
}
