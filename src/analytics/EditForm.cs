namespace analytics {
// 設定画面の項目（sysSave_.ints の番号）.
public static class EditForm {
	public const int PAGE_SETTING_NUM_BGM = main.AppData.SYSSAVEI_BGM_LEVEL;
}
}
