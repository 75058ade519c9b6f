using System.Collections.Generic;
using main;

namespace form
{
	// A news item as the event script shows it: SaveLog keeps the text it was shown with, newest first.
	public class NewsData
	{
		public const int LOG_MAX = 30;
		public static readonly List<string> log_ = new List<string>();

		private readonly data.News news_;

		public NewsData(data.News news)
		{
			news_ = news;
		}

		public static implicit operator NewsData(data.News news)
		{
			return news == null ? null : new NewsData(news);
		}

		public void SaveLog(string arg)
		{
			log_.Insert(0, news_.headLine_ + "\t" + AppData.GetInstance().Replace(news_.text_, arg));
			if (log_.Count > LOG_MAX) log_.RemoveAt(log_.Count - 1);
		}
	}
}
