namespace bririlin
{
	public class HumanManagerBase
	{
		// AppData.humans_ の分類
		public enum CATEGORY
		{
			CUSTOMER = 0,
			VEHICLE = 1,
		}
	}
}
