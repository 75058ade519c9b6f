namespace analytics {
// SoundPlayer のチャンネル.
public static class Sound {
	public const int CH_BGM = 0;
}
}
