namespace game.map
{
	public class RouteNode
	{
		public const int FLAG_FIX = 1;
		public const int FLAG_GOAL = 2;
		public const int FLAG_QUEUE = 4;
		public const int FLAG_LAST_GOAL = 8;

		public int x_;
		public int y_;
		public int fromX_ = -1;
		public int fromY_ = -1;
		public int cost_ = int.MaxValue;
		public int hcost_ = int.MaxValue;
		public int flag_;

		public RouteNode(int x, int y)
		{
			x_ = x;
			y_ = y;
		}
	}
}
