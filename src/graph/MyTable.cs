namespace graph {
// 建設画面で使う番号.
public static class MyTable {
	public const int SOFT_TO_BUILD_MENU = main.AppData.SOFT_MODORU;
	public const int SOFT_TO_CANCEL = main.AppData.SOFT_TOJIRU;
	public const int SE_APART_BUILD = main.AppData.RESSND_SE_SECCHI;
	public const int MONEY_HIST_BUILD = game.Player.MONEY_TYPE_BUILD;
}
}
