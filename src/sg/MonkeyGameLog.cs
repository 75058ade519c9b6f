using System.Collections.Generic;

namespace sg
{
	public static class MonkeyGameLog
	{
		public class PlayerDuihuanmaGoods
		{
			public int goodsID;
			public int goodsNum;
		}

		public static List<PlayerDuihuanmaGoods> DuihuamaData = new List<PlayerDuihuanmaGoods>();
		public static int DuihuanmaGet = 0;
		public static int OfflineDiscountPrice = 0;

		public static void SetofflineDiscountPrice(int price)
		{
			OfflineDiscountPrice = price;
		}
	}
}
