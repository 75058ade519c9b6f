namespace cfg {
// アプリ固有の設定.
public static class MyConfig {
	public const string APPLICATION_NAME = "きらめきスキー白書";
	public const string SHARE_URL = "http://127.0.0.1/";
	public const bool DEPTH_TEST = false;		// 奥行き確認表示.
	public const bool GONDOLACHECK = false;		// ゴンドラ確認表示.
	public static bool noTalk_ = false;			// デバッグ：会話を飛ばす.
	public static int SCREEN_WIDTH;
	public static int SCREEN_HEIGHT;
}
}
