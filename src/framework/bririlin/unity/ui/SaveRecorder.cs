namespace bririlin.unity.ui
{
	// The save and load base of the application's data: where things are recorded, and the
	// save of a game, which the application's data class carries out in OnSaveGame.
	public class SaveRecorder
	{
		// The store of the save data (record 0 the system data, then the games) and the resource store.
		public const int SAVE = 0;
		public const int RECORD = 1;

		// Records of the resource store.
		public const int REC_SYSTEM = 0;
		public const int REC_COM_RES = 1;
		public const int REC_GAME_RES = 4;
		public const int REC_WINDOW_RES = 6;
		public const int REC_EFFECT_RES = 7;

		public void SaveGame(bool auto)
		{
			OnSaveGame(auto);
		}

		public virtual void OnSaveGame(bool auto) { }
	}
}
