namespace game {
// 共通の向き（マップと同じ）.
public static class cmn {
	public const int DIR_UP = game.map.Map.DIR_UP;
	public const int DIR_RIGHT = game.map.Map.DIR_RIGHT;
	public const int DIR_DOWN = game.map.Map.DIR_DOWN;
	public const int DIR_LEFT = game.map.Map.DIR_LEFT;
}
}
