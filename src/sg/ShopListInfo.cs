namespace sg
{
	public class ShopListInfo
	{
		public string game_firstPayReward;
		public string game_firstPayDesc;
	}
}
