using System.Collections.Generic;
using bririlin.unity.ui;
using data;
using ext.util;
using main;

namespace game.map
{
	// レース用のコース（スタートから右下へ一直線、5レーン）
	public class RaceMap : MapBase
	{
		public new const int CHIP_W = Map.CHIP_W;
		public new const int CHIP_H = Map.CHIP_H;
		public new const int STEP_X = Map.STEP_X;
		public new const int STEP_Y = Map.STEP_Y;

		public const int LANE_NUM = 5;
		public const int GOAL_MODEL_ID = 11;
		public const int FLAG_MODEL_ID = 5;
		public const int SIGNBOARD_MODEL_ID = 6;
		public const int NET_MODEL_ID = 7;

		public int id_;
		public RaceChip[][] mapchips_;
		// [0] はコース中央レーンのチップ列
		public List<RaceChip>[] courseList_;
		public int startAX_;
		public int startAY_;
		public int goalAX_;
		public int goalAY_;

		public RaceMap(int id) : base(CHIP_W, CHIP_H, STEP_X, STEP_Y)
		{
			id_ = id;
		}

		public void CreateCourse(RallyData rally)
		{
			// コースの長さはチップ数 (RallyData.GetMeterLength)
			int len = rally.length_;
			int w = len + 8;
			int h = LANE_NUM + 4;
			mapchips_ = new RaceChip[h][];
			for (int y = 0; y < h; y++)
			{
				mapchips_[y] = new RaceChip[w];
				for (int x = 0; x < w; x++)
				{
					mapchips_[y][x] = new RaceChip(this, x, y);
				}
			}
			startAX_ = 4;
			startAY_ = 2;
			goalAX_ = startAX_ + len - 2;
			goalAY_ = startAY_;

			// 障害の種類ごとのモデル（ジャンプ台は小さい順）
			RaceChipModel[] models = AppData.GetInstance().raceChipList_;
			List<int> jumps = new List<int>();
			int rough = -1;
			for (int i = 0; i < models.Length; i++)
			{
				if (models[i] == null || models[i].id_ == GOAL_MODEL_ID)
				{
					continue;
				}
				if (models[i].IsJump())
				{
					jumps.Add(i);
				}
				else if (rough == -1 && models[i].id_ != 0)	// 0 is the plain course itself
				{
					rough = i;
				}
			}
			List<int> obstacles = new List<int>();
			for (int i = 0; i < rally.courseRough_ && rough != -1; i++)
			{
				obstacles.Add(rough);
			}
			for (int i = 0; i < rally.courseMiniJump_ && 0 < jumps.Count; i++)
			{
				obstacles.Add(jumps[0]);
			}
			for (int i = 0; i < rally.courseBigJump_ && 0 < jumps.Count; i++)
			{
				obstacles.Add(jumps[jumps.Count - 1]);
			}
			int[] order = Lib.GetRandTable(obstacles.Count);
			int step = (len - 8) / (obstacles.Count + 1);
			for (int i = 0; i < order.Length; i++)
			{
				int ax = startAX_ + 4 + step * (i + 1);
				for (int lane = 0; lane < LANE_NUM; lane++)
				{
					mapchips_[startAY_ + lane][ax].modelID_ = obstacles[order[i]];
				}
			}
			// 大会のレイアウト (RallyData.layout*): スタートのゲート、コース脇のネットと旗門、その外の看板
			for (int x = startAX_ + 1; x < goalAX_; x++)
			{
				int side = rally.layoutFlag_ != 0 && x % 6 == 0 ? FLAG_MODEL_ID : rally.layoutNet_ != 0 ? NET_MODEL_ID : -1;
				mapchips_[startAY_ - 1][x].modelID_ = side;
				mapchips_[startAY_ + LANE_NUM][x].modelID_ = side;
				if (rally.layoutSignboard_ != 0 && x % 4 == 0)
				{
					mapchips_[startAY_ - 2][x].modelID_ = SIGNBOARD_MODEL_ID;
					mapchips_[startAY_ + LANE_NUM + 1][x].modelID_ = SIGNBOARD_MODEL_ID;
				}
			}
			for (int lane = 0; lane < LANE_NUM; lane++)
			{
				mapchips_[startAY_ + lane][startAX_].modelID_ = rally.layoutStart_;
			}
			for (int i = 0; i < models.Length; i++)
			{
				if (models[i] != null && models[i].id_ == GOAL_MODEL_ID)
				{
					mapchips_[goalAY_ + LANE_NUM / 2][goalAX_].modelID_ = i;
				}
			}
			courseList_ = new List<RaceChip>[] { new List<RaceChip>(mapchips_[startAY_ + LANE_NUM / 2]) };
			UpdataMapInfo();
		}

		public override ChipBase[][] GetMapChips()
		{
			return mapchips_;
		}

		public RaceChip GetMapChip(int x, int y)
		{
			if (Lib.CheckLength(mapchips_, x, y))
			{
				return mapchips_[y][x];
			}
			return null;
		}

		public override void Frame(int frameCount)
		{
		}

		public override int CheckRoute(ChipBase chip, int angle, int c3Type)
		{
			return ROUTE_CHECK_OK;
		}

		public override int AddRouteCost(ChipBase chip, int angle)
		{
			return ((RaceChip)chip).modelID_ < 0 ? 0 : ONE_STEP_COST;
		}

		public override int AddExRouteCost(ChipBase chip, int angle)
		{
			return AddRouteCost(chip, angle);
		}

		// コースの地面と障害（モデルの無いマスはコース）
		public override void DrawOffScreen(Graphics g, int viewX, int viewY, int viewW, int viewH, int ofX, int ofY)
		{
			AppData ap = AppData.GetInstance();
			foreach (RaceChip[] line in mapchips_)
			{
				foreach (RaceChip chip in line)
				{
					ap.resRace_.DrawSeb(g, chip.x_ + ofX, chip.y_ + ofY, (chip.GetModel() ?? ap.raceChipList_[0]).seb_, 0);
				}
			}
		}

		public override void RegistZSort(int ofX, int ofY)
		{
		}
	}
}
