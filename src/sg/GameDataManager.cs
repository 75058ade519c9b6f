namespace sg
{
	public class GameDataManager
	{
		public MonkeyPlayerData MActorData = new MonkeyPlayerData();
	}
}
