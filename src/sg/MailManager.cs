using System.Collections.Generic;

namespace sg
{
	public class MailManager
	{
		public class PlayerMailGoods
		{
			public int goodsID;
			public int goodsNum;
		}

		public static List<PlayerMailGoods> MailsData = new List<PlayerMailGoods>();
		public static int MailsDataGet = 0;
		public static long GetMailID = 0;

		public int NewMailCount { get; set; }
		public List<Mail> InBoxMailList { get; private set; } = new List<Mail>();

		public void ClearBoxMail()
		{
			InBoxMailList.Clear();
		}

		// A newly arrived mail goes first; a listed one after those already there. A mail already held is replaced.
		public void AddInBoxMail(Mail mail, bool isNew)
		{
			Debug.Log("[MailManager]: mail " + mail.MailId + " \"" + mail.Name + "\": " + mail.Text);
			int i = InBoxMailList.FindIndex(m => m.MailId == mail.MailId);
			if (i >= 0)
			{
				InBoxMailList[i] = mail;
			}
			else if (isNew)
			{
				InBoxMailList.Insert(0, mail);
			}
			else
			{
				InBoxMailList.Add(mail);
			}
		}

		public void RemoveInBoxMail(long mailId)
		{
			InBoxMailList.RemoveAll(m => m.MailId == mailId);
		}
	}
}
