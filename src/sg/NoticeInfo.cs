namespace sg
{
	public class NoticeInfo
	{
		public enum ELinkType { NONE = 0, URL = 1, SHOP = 2 }

		public string title;
		public string content;
		public string strLink;
		public ELinkType eType;
	}
}
