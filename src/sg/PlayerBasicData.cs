namespace sg
{
	public class PlayerBasicData
	{
		public string Name = string.Empty;
		public int LevelRole = 0;
	}
}
