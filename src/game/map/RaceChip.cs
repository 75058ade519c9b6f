using bririlin.unity.ui;
using data;
using main;

namespace game.map
{
	// レースコースの1マス
	public class RaceChip : ChipBase
	{
		public RaceMap map_;
		public int modelID_ = -1;

		public RaceChip(RaceMap map, int ax, int ay) : base(ax, ay)
		{
			map_ = map;
		}

		public override int x_
		{
			get { return ax_ * RaceMap.STEP_X - ay_ * RaceMap.STEP_X; }
		}

		public override int y_
		{
			get { return ay_ * RaceMap.STEP_Y + ax_ * RaceMap.STEP_Y; }
		}

		public RaceChipModel GetModel()
		{
			return modelID_ < 0 ? null : AppData.GetInstance().raceChipList_[modelID_];
		}

		private static int[] bboxTmp_ = new int[4];
		public override int[] GetBBox()
		{
			bboxTmp_[0] = x_;
			bboxTmp_[1] = y_ - RaceMap.CHIP_H;
			bboxTmp_[2] = RaceMap.CHIP_W;
			bboxTmp_[3] = RaceMap.CHIP_H * 2;
			return bboxTmp_;
		}

		// コース上はどこへでも滑れる
		public override void UpdateNeighborRouteCost(MapBase map)
		{
			for (int dir = 0; dir < ext.util.Lib.DIR_LIST.Length; dir++)
			{
				bool ok = map.CheckRange(ax_ + ext.util.Lib.DIR_LIST[dir][0], ay_ + ext.util.Lib.DIR_LIST[dir][1]);
				neighborRouteCost_[0][dir] = (short)(ok ? map.ONE_STEP_COST : -2);
				neighborRouteCost_[1][dir] = (short)(ok ? map.ONE_STEP_COST : -2);
			}
		}
	}
}
