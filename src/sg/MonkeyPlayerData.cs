using System.Collections.Generic;
using UnityEngine;

namespace sg
{
	// The player's server-side data; what was bought is kept in PlayerPrefs too ("PayTotal", "PayGood<id>").
	public class MonkeyPlayerData
	{
		public Queue<NoticeInfo> NoticeStr = new Queue<NoticeInfo>();
		public PlayerBasicData BasicData = new PlayerBasicData();
		public ShopListManager MShopListManager = new ShopListManager();
		public long PlayerID { get; private set; }
		public int PortID { get; private set; }
		public int TotalBuyNum { get; private set; }
		public Dictionary<int, int> ShopBuyTimes = new Dictionary<int, int>();

		public void UpdateFromServerData(Player_Role role)
		{
			PlayerID = role.playerId;
			PortID = role.portId;
			BasicData.Name = role.name;
			BasicData.LevelRole = role.level;
		}

		public void LoadLocalPayData()
		{
			TotalBuyNum = PlayerPrefs.GetInt("PayTotal");
			foreach (int id in MShopListManager.shopListDictionary.Keys)
			{
				if (PlayerPrefs.HasKey("PayGood" + id))
				{
					ShopBuyTimes[id] = PlayerPrefs.GetInt("PayGood" + id);
				}
			}
		}

		public void UpdatePlayerTotalBuyNum(int totalBuyTimes)
		{
			TotalBuyNum = totalBuyTimes;
			PlayerPrefs.SetInt("PayTotal", totalBuyTimes);
		}

		public void UpdatePlayerShopState(int goodRegId, int buyTimes, int totalBuyTimes)
		{
			ShopBuyTimes[goodRegId] = buyTimes;
			PlayerPrefs.SetInt("PayGood" + goodRegId, buyTimes);
			UpdatePlayerTotalBuyNum(totalBuyTimes);
		}
	}
}
