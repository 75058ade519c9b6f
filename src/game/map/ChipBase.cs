namespace game.map
{
	public abstract class ChipBase
	{
		public int ax_;
		public int ay_;
		// [0] 通常移動, [1] 強制移動 のコスト（方向別、負は移動不可）
		public short[][] neighborRouteCost_;

		public ChipBase(int ax, int ay)
		{
			ax_ = ax;
			ay_ = ay;
			neighborRouteCost_ = new short[][] { new short[4], new short[4] };
		}

		public abstract int x_ { get; }
		public abstract int y_ { get; }

		public abstract int[] GetBBox();

		public virtual bool IsShow()
		{
			return true;
		}

		public abstract void UpdateNeighborRouteCost(MapBase map);
	}
}
