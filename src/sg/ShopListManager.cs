using System.Collections.Generic;

namespace sg
{
	public class ShopListManager
	{
		public Dictionary<int, ShopListInfo> shopListDictionary = new Dictionary<int, ShopListInfo>();
	}
}
