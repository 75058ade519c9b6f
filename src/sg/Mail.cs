using System.Collections.Generic;

namespace sg
{
	public class Mail
	{
		public class MailAwardItem
		{
			public int nLogicID;
			public int nItemAmount;
		}

		public long MailId { get; private set; }
		public int MailType;
		public string Name;
		public int Avatar;
		public string Text;
		public long SendTime;
		public bool IsHaveItem;
		public bool IsRead;
		public List<MailAwardItem> MailItemList = new List<MailAwardItem>();

		public Mail(long mailId)
		{
			MailId = mailId;
		}
	}
}
