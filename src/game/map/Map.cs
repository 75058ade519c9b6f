using System;
using System.Collections.Generic;
using System.Text;
using bririlin.unity.io;
using bririlin.unity.ui;
using bririlin.unity.util;
using ext.util;
using data;
using main;

namespace game.map
{
	public class Map : MapBase
	{
		public new const int CHIP_W = 60;
		public new const int CHIP_H = 30;
		public new const int STEP_X = 30;
		public new const int STEP_Y = 15;

		public const int DIR_UP = 0;
		public const int DIR_RIGHT = 1;
		public const int DIR_DOWN = 2;
		public const int DIR_LEFT = 3;

		public const int TYPE_HOTEL = ChipModel.TYPE_HOTEL_BUILD;
		public const int STAT_ENTRANCE = 5;
		public static string[] ELEVATION_LIST = { "初心者", "初級", "中級", "上級" };

		private const int SCORE_EFFECT_TIME = 60;
		private const int HOTEL_BUILD_TYPE_NUM = 19;

		public class DevelopData
		{
			public int ax_;
			public int ay_;

			public DevelopData(int ax, int ay)
			{
				ax_ = ax;
				ay_ = ay;
			}
		}

		public MapChip[][] mapchips_;
		public List<Building> buildAll_ = new List<Building>();
		public List<Building> hotelBuild_ = new List<Building>();
		public List<Building> pisteBuild_ = new List<Building>();
		public List<Building> entrance_ = new List<Building>();
		public List<Building> buildPos_ = new List<Building>();
		public List<Building>[] hotelBuildTypes_;
		public List<Building>[] hotelHealTypes_;
		public List<LiftSet> liftSet_ = new List<LiftSet>();
		public List<List<MapChip>> appearPos_ = new List<List<MapChip>>();
		public List<MapChip> buildOkPos_ = new List<MapChip>();
		public List<DevelopData> developData_ = new List<DevelopData>();
		public int developMaxNum_;
		public int developRatio_ = 100;
		public int[][] enableIndexs_ = new int[0][];
		// [0]=左向き, [1]=右向き : {停留所x, 停留所y, 出現x, 出現y, 退場x, 退場y}
		public int[][] busStop_ = { new int[6], new int[6] };
		public int pisteEndX_;
		public int pisteEndY_;
		public int popular_;
		public int mood_;
		public int liftRunningCost_;
		public UnityEngine.Color[][] lightMap_;

		private int oldPopular_;
		private int oldMood_;
		private List<int[]> scoreEffect_ = new List<int[]>();

		public Map() : base(CHIP_W, CHIP_H, STEP_X, STEP_Y)
		{
		}

		// マップファイル（テキスト）から作成
		public static Map CreateMap(string name)
		{
			Map map = new Map();
			map.UnPack(Encoding.UTF8.GetString((byte[])(Array)Storage.Read(3, false, name)));
			map.UpdataMapInfo();
			return map;
		}

		// 1行目 "幅\t高さ"、続く高さ分の行が 1チップ3値(baseType, groundID, groundFrame)。以降はタグ付きの行。
		public void UnPack(string text)
		{
			string[] lines = text.Replace("\r", "").Split('\n');
			string[] size = lines[0].Split('\t');
			int w = java.lang.JInteger.ParseInt(size[0]);
			int h = java.lang.JInteger.ParseInt(size[1]);
			mapchips_ = new MapChip[h][];
			for (int y = 0; y < h; y++)
			{
				string[] t = lines[1 + y].Split('\t');
				mapchips_[y] = new MapChip[w];
				for (int x = 0; x < w; x++)
				{
					mapchips_[y][x] = new MapChip(this, x, y);
					mapchips_[y][x].UnPack(t[x * 3] + "\t" + t[x * 3 + 1] + "\t" + t[x * 3 + 2]);
				}
			}
			for (int i = 1 + h; i < lines.Length; i++)
			{
				string line = lines[i];
				if (line.Length < 2)
				{
					continue;
				}
				string rest = line.Substring(2);
				int[] v = null;
				if (line[0] != 'B' && line[0] != 'L')
				{
					v = Array.ConvertAll(rest.Split('\t'), java.lang.JInteger.ParseInt);
				}
				switch (line[0])
				{
					case 'B':
						{
							int tab = rest.IndexOf('\t');
							Building.UnPack(this, rest.Substring(tab + 1), java.lang.JInteger.ParseInt(rest.Substring(0, tab)));
						}
						break;
					case 'L':
						{
							LiftSet set = LiftSet.UnPack(this, rest);
							set.AdjustShaftHead();
							set.UpdateLiftRoot();
							liftSet_.Add(set);
						}
						break;
					case 'A':
						{
							List<MapChip> list = new List<MapChip>();
							for (int j = 0; j + 1 < v.Length; j += 2)
							{
								list.Add(mapchips_[v[j + 1]][v[j]]);
							}
							appearPos_.Add(list);
						}
						break;
					case 'S':
						Array.Copy(v, 1, busStop_[v[0]], 0, 6);
						break;
					case 'D':
						mapchips_[v[1]][v[0]].develop_ = new int[] { v[2], v[3] };
						if (!developData_.Exists(d => d.ax_ / 3 == v[0] / 3 && d.ay_ / 3 == v[1] / 3)) developData_.Add(new DevelopData(v[0], v[1]));
						break;
					case 'H':
						mapchips_[v[1]][v[0]].hideID_ = v[2];
						break;
					case 'P':
						pisteEndX_ = v[0];
						pisteEndY_ = v[1];
						break;
				}
			}
			developMaxNum_ = developData_.Count;
		}

		public override ChipBase[][] GetMapChips()
		{
			return mapchips_;
		}

		public MapChip GetMapChip(int x, int y)
		{
			if (Lib.CheckLength(mapchips_, x, y))
			{
				return mapchips_[y][x];
			}
			return null;
		}

		public override void Frame(int frameCount)
		{
			for (int i = 0; i < buildAll_.Count; i++)
			{
				buildAll_[i].Update();
			}
			for (int i = 0; i < liftSet_.Count; i++)
			{
				liftSet_[i].Update();
			}
		}

		// 車は車道のみ、人は車道以外を優先
		public override int CheckRoute(ChipBase chip, int angle, int c3Type)
		{
			if (c3Type != C3TYPE_ROAD)
			{
				return ROUTE_CHECK_OK;
			}
			MapChip mc = (MapChip)chip;
			MapChip next = GetMapChip(mc.ax_ + Lib.DIR_LIST[angle][0], mc.ay_ + Lib.DIR_LIST[angle][1]);
			if (next == null || next.baseType_ != MapChip.BASE_TYPE_ROADWAY)
			{
				return ROUTE_CHECK_CONTINUE;
			}
			return ROUTE_CHECK_OK;
		}

		public override int AddRouteCost(ChipBase chip, int angle)
		{
			MapChip mc = (MapChip)chip;
			MapChip next = GetMapChip(mc.ax_ + Lib.DIR_LIST[angle][0], mc.ay_ + Lib.DIR_LIST[angle][1]);
			if (c3Type_ != C3TYPE_ROAD && next != null && next.baseType_ == MapChip.BASE_TYPE_ROADWAY)
			{
				return ONE_STEP_COST * 5;
			}
			return 0;
		}

		public override int AddExRouteCost(ChipBase chip, int angle)
		{
			return AddRouteCost(chip, angle);
		}

		// The static layer: the whole map (its caller passes no view; the offscreen's statics transform moves it).
		public override void DrawOffScreen(Graphics g, int viewX, int viewY, int viewW, int viewH, int ofX, int ofY)
		{
			foreach (MapChip[] row in mapchips_)
			{
				foreach (MapChip chip in row)
				{
					if (chip.groundID_ < 0) continue;
					chip.DrawOffScreen(g, ofX, ofY);
					chip.DrawUnder(g, ofX, ofY);
				}
			}
		}

		public override void RegistZSort(int ofX, int ofY)
		{
			RegistZSort(ofX, ofY, null, null, null);
		}

		// 表示範囲の建物を Z ソートに登録する
		public void RegistZSort(int ofX, int ofY, MapChip cursor, object command, object option)
		{
			for (int i = 0; i < drawChipCount_; i++)
			{
				MapChip chip = mapchips_[drawChips_[i][1]][drawChips_[i][0]];
				if (!chip.IsBuildParent())
				{
					continue;
				}
				int depth = GetDepth(chip.x_ + STEP_X, chip.y_ + STEP_Y);
				apdat_.InsertGameObject(0, 0, depth, chip.x_ + ofX, chip.y_ + ofY, chip.building_, chip);
				if (chip.building_ is Building)
				{
					((Building)chip.building_).RegistZSortObject(this, chip.x_, chip.y_, chip.x_ + ofX, chip.y_ + ofY, depth - chip.y_);	// its objects add their own y
				}
			}
			// リフトの搬器（乗っている客は搬器が描く）。編集中のリフトは隠れている
			form.GameForm game = apdat_.frmGame_;
			foreach (LiftSet set in liftSet_)
			{
				if (game != null && game.state_ == form.GameForm.STATE_BUILD_LIFT && set == game.liftEdit_) continue;
				foreach (LiftSet.Lift lift in set.lift_) apdat_.InsertGameObject(0, AppData.GOBJTYPE_LIFT, GetDepth(lift.x_, lift.GetDepthY(false)), ofX, ofY, lift, null);
			}
		}

		public override void UpdataMapInfo()
		{
			base.UpdataMapInfo();
			buildAll_.Clear();
			hotelBuild_.Clear();
			pisteBuild_.Clear();
			entrance_.Clear();
			buildPos_.Clear();
			hotelBuildTypes_ = new List<Building>[HOTEL_BUILD_TYPE_NUM];
			for (int i = 0; i < hotelBuildTypes_.Length; i++)
			{
				hotelBuildTypes_[i] = new List<Building>();
			}
			hotelHealTypes_ = new List<Building>[ChipModel.HEAL_TYPES.Length];
			for (int i = 0; i < hotelHealTypes_.Length; i++)
			{
				hotelHealTypes_[i] = new List<Building>();
			}
			List<int[]> enable = new List<int[]>();
			for (int y = 0; y < mapchips_.Length; y++)
			{
				for (int x = 0; x < mapchips_[y].Length; x++)
				{
					MapChip chip = mapchips_[y][x];
					if (!chip.IsBuildParent() || !(chip.building_ is Building))
					{
						continue;
					}
					Building b = (Building)chip.building_;
					ChipModel cm = b.GetModel();
					enable.Add(new int[] { x, y });
					buildAll_.Add(b);
					if (b.build_ == 0)
					{
						buildPos_.Add(b);
					}
					if (cm.type_ == ChipModel.TYPE_ENTRANCE)
					{
						entrance_.Add(b);
					}
					else if (cm.type_ == ChipModel.TYPE_HOTEL_BUILD)
					{
						hotelBuild_.Add(b);
						hotelBuildTypes_[cm.buildHotelType_].Add(b);
						for (int i = 0; i < hotelHealTypes_.Length; i++)
						{
							if (cm.CheckHealType(ChipModel.HEAL_TYPES[i]))
							{
								hotelHealTypes_[i].Add(b);
							}
						}
					}
					else if (cm.type_ == ChipModel.TYPE_PISTE_BUILD)
					{
						pisteBuild_.Add(b);
					}
				}
			}
			enableIndexs_ = enable.ToArray();
			UpdateNoWay();
			UpdateBuildCombo();
			UpdateLiftLink();
			UpdateScore();
			UpdateLightMap();
		}

		// 行き止まり: 入口から、またはゲレンデの終わりから歩いて行けないホテルの施設と、入口から行けないリフト
		private void UpdateNoWay()
		{
			if (entrance_.Count == 0) return;
			bool[][] entrance = Reachable(entrance_[0].parent_, null);
			bool[][] piste = Reachable(mapchips_[pisteEndY_][pisteEndX_], null);
			foreach (Building b in hotelBuild_)
			{
				b.noWayEntrance_ = !ReachedAny(b, entrance);
				b.noWayPiste_ = !ReachedAny(b, piste);
			}
			foreach (LiftSet l in liftSet_)
			{
				l.noWay_ = 0 < l.node_.Count && !ReachedAny(l.GetGetOnNode(), entrance);
			}
		}

		private static bool ReachedAny(BuildBase b, bool[][] reached)
		{
			foreach (MapChip[] line in b.areaChips_)
			{
				if (Array.Exists(line, c => reached[c.ay_][c.ax_])) return true;
			}
			return false;
		}

		// 建設コンボとスポット: 施設の周り2マス（暖房は4マス、建設時の範囲表示と同じ）にある施設と組む
		private void UpdateBuildCombo()
		{
			foreach (Spot s in apdat_.spotList_) s.active_ = false;
			foreach (Building b in buildAll_)
			{
				List<MapChip> area = new List<MapChip>();
				foreach (Building o in buildAll_)
				{
					ChipModel om = o.GetModel();
					int r = om.type_ == TYPE_HOTEL && om.buildHotelType_ == ChipModel.HOTEL_BUILD_TYPE_HEATING ? 4 : 2;
					int[] ba = b.GetAryArea(), oa = o.GetAryArea();
					if (o != b && o.build_ != 0 && bririlin.unity.math.BririlinMath.CheckHitRect(ba[0], ba[1], ba[2], ba[3], oa[0] - r, oa[1] - r, oa[2] + r * 2, oa[3] + r * 2)) area.Add(o.parent_);
				}
				ChipModel cm = b.GetModel();
				List<object[]> list = new List<object[]>();
				foreach (BuildCombo c in apdat_.buildComboList_)
				{
					foreach (MapChip m in area)
					{
						if (m.building_.GetModel().GiveBuildComboChip() && c.Check(cm, m.building_.GetModel())) list.Add(new object[] { c, m.building_.GetModel() });
					}
					ChipModel am = Array.IndexOf(c.targetA_, cm.id_) < 0 ? null : c.CheckArea(area);
					if (am != null) list.Add(new object[] { c, am });
				}
				b.SetBuildCombo(list, area);
				b.buildSpot_ = new List<Spot>();
				foreach (Spot s in apdat_.spotList_)
				{
					if (s.find_ != 0 || b.build_ == 0 || !Array.Exists(s.chips_, c => c[0] == cm.id_)) continue;
					if (Array.TrueForAll(s.chips_, c => (c[0] == cm.id_ ? 1 : 0) + area.FindAll(m => m.building_.GetModel().id_ == c[0]).Count >= c[1]))
					{
						b.buildSpot_.Add(s);
						s.active_ = true;
					}
				}
			}
		}

		// リフトのつながり: [0]=降り場の近くに乗り場があるリフト（上り）, [1]=乗り場の近くに降り場があるリフト（下り）
		private void UpdateLiftLink()
		{
			foreach (LiftSet l in liftSet_)
			{
				l.liftLink_ = new List<LiftSet>[] { new List<LiftSet>(), new List<LiftSet>() };
				if (l.node_.Count <= 0) continue;
				l.liftLink_[0] = GetLiftLinkArea(l.GetGetOffNode().parent_, false, l);
				l.liftLink_[1] = GetLiftLinkArea(l.GetGetOnNode().parent_, true, l);
			}
		}

		// 乗り場(降り場)の周囲5マスにある、降り場(start のとき)か乗り場のリフト
		private List<LiftSet> GetLiftLinkArea(MapChip chip, bool start, LiftSet lift)
		{
			List<LiftSet> list = new List<LiftSet>();
			ChipModel model = apdat_.chipModelList_[4];
			int left = chip.ax_ - (model.width_ - 1);
			int top = chip.ay_ - (model.height_ - 1);
			for (int y = top - 5; y < top + model.height_ + 5; y++)
			{
				for (int x = left - 5; x < left + model.width_ + 5; x++)
				{
					LiftSet.Node node = GetMapChip(x, y) == null ? null : GetMapChip(x, y).building_ as LiftSet.Node;
					if (node == null || node.liftSet_ == lift || list.Contains(node.liftSet_) || (start ? !node.IsTypeEnd() : node.type_ != LiftSet.Node.TYPE_START))
					{
						continue;
					}
					// 上りは降り場がこのリフトより高いもの、下りは低いものだけ（LiftSet はつながりを戻らずにたどる）
					int mine = lift.GetGetOffNode().parent_.GetElevation(), other = node.liftSet_.GetGetOffNode().parent_.GetElevation();
					if (start ? mine <= other : other <= mine)
					{
						continue;
					}
					list.Add(node.liftSet_);
				}
			}
			return list;
		}

		private void UpdateScore()
		{
			popular_ = 0;
			mood_ = GetLiftMood();
			for (int i = 0; i < buildAll_.Count; i++)
			{
				popular_ += buildAll_[i].GetPopular();
				mood_ += buildAll_[i].GetPisteMood();
			}
		}

		// 夜は暗い青（DebugForm の照明ページの R0 G17 B126）、照明の周りはそれに照明の色を足す
		private static readonly int[] NIGHT_COLOR = { 0, 17, 126 };

		private void UpdateLightMap()
		{
			bool night = apdat_.GetTimeZone() == 3;
			UnityEngine.Color def = night ? new UnityEngine.Color(NIGHT_COLOR[0] / 255f, NIGHT_COLOR[1] / 255f, NIGHT_COLOR[2] / 255f, 1f) : new UnityEngine.Color(1f, 1f, 1f, 1f);
			lightMap_ = new UnityEngine.Color[mapchips_.Length][];
			for (int y = 0; y < mapchips_.Length; y++)
			{
				lightMap_[y] = new UnityEngine.Color[mapchips_[y].Length];
				for (int x = 0; x < lightMap_[y].Length; x++)
				{
					lightMap_[y][x] = def;
					mapchips_[y][x].lightArea_ = 0;
				}
			}
			if (!night)
			{
				return;
			}
			for (int i = 0; i < buildAll_.Count; i++)
			{
				ChipModel cm = buildAll_[i].GetModel();
				if (!cm.IsLighting())
				{
					continue;
				}
				int[] rgb = cm.GetLightColor();
				MapChip p = buildAll_[i].parent_;
				for (int y = p.ay_ - 2; y <= p.ay_ + 2; y++)
				{
					for (int x = p.ax_ - 2; x <= p.ax_ + 2; x++)
					{
						if (Lib.CheckLength(lightMap_, x, y))
						{
							mapchips_[y][x].lightArea_ = 1;	// the mini map's lit cells
							lightMap_[y][x] = new UnityEngine.Color(AppData.Clamp(NIGHT_COLOR[0] + rgb[0], 0, 255) / 255f, AppData.Clamp(NIGHT_COLOR[1] + rgb[1], 0, 255) / 255f, AppData.Clamp(NIGHT_COLOR[2] + rgb[2], 0, 255) / 255f, 1f);
						}
					}
				}
			}
		}

		public int GetLiftMood()
		{
			int mood = 0;
			for (int i = 0; i < liftSet_.Count; i++)
			{
				mood += liftSet_[i].GetMood();
			}
			return mood;
		}

		public void SaveOldScore()
		{
			oldPopular_ = popular_;
			oldMood_ = mood_;
		}

		// 変化した人気・ムードを表示する {種類, 差分, 残りフレーム}
		public void CreateScoreEffect()
		{
			UpdateScore();
			if (popular_ != oldPopular_)
			{
				scoreEffect_.Add(new int[] { 0, popular_ - oldPopular_, SCORE_EFFECT_TIME });
			}
			if (mood_ != oldMood_)
			{
				scoreEffect_.Add(new int[] { 1, mood_ - oldMood_, SCORE_EFFECT_TIME });
			}
			if (popular_ != oldPopular_ || mood_ != oldMood_)	// the score panel's count-up (GameForm.DrawPisteScore)
			{
				apdat_.frmGame_.pisteScoreEffect_ = new int[] { 0, 0, oldPopular_, popular_ - oldPopular_, oldMood_, mood_ - oldMood_ };
			}
		}

		public void ProScoreEffect()
		{
			for (int i = scoreEffect_.Count - 1; 0 <= i; i--)
			{
				if (--scoreEffect_[i][2] <= 0)
				{
					scoreEffect_.RemoveAt(i);
				}
			}
		}

		public void DrawBackScoreEffect(Graphics g, int ofsX, int ofsY)
		{
			for (int i = 0; i < scoreEffect_.Count; i++)
			{
				int[] e = scoreEffect_[i];
				int x = curX_ + ofsX;
				int y = curY_ + ofsY - (SCORE_EFFECT_TIME - e[2]) / 2 - i * 16;
				g.SetColor(e[1] < 0 ? Graphics.GetColorOfRGB(255, 80, 80) : Graphics.GetColorOfRGB(80, 160, 255));
				g.DrawString((e[0] == 0 ? "人気 " : "ムード ") + (e[1] < 0 ? "" : "+") + e[1], x, y, 1);
			}
		}

		// {合計, 施設, リフト}。リフトは月内に積算した分を精算する
		public int[] GetRunningCost()
		{
			int build = 0;
			for (int i = 0; i < buildAll_.Count; i++)
			{
				build += buildAll_[i].GetModel().GetRunningCost();
			}
			int lift = liftRunningCost_;
			liftRunningCost_ = 0;
			return new int[] { build + lift, build, lift };
		}

		public void UpdateLiftRunningCost()
		{
			for (int i = 0; i < liftSet_.Count; i++)
			{
				liftSet_[i].UpdateRunningCost(this);
			}
		}

		public int GetDevelopRatio()
		{
			return developRatio_;
		}

		// 区画(3x3)ごと開発済みにする
		public void RemoveDevelopData(MapChip chip)
		{
			int bx = chip.ax_ / 3, by = chip.ay_ / 3;
			for (int y = by * 3; y < by * 3 + 3; y++)
			{
				for (int x = bx * 3; x < bx * 3 + 3; x++)
				{
					if (GetMapChip(x, y) != null) GetMapChip(x, y).develop_ = null;
				}
			}
			developData_.RemoveAll(d => d.ax_ / 3 == bx && d.ay_ / 3 == by);
		}

		// 隣の区画(3x3)が開発済みなら開発できる
		public bool CheckDevelop(MapChip chip)
		{
			if (chip.GetDevelopArea() == null)
			{
				return false;
			}
			int bx = chip.ax_ / 3;
			int by = chip.ay_ / 3;
			for (int i = 0; i < Lib.DIR_LIST.Length; i++)
			{
				MapChip c = GetMapChip((bx + Lib.DIR_LIST[i][0]) * 3, (by + Lib.DIR_LIST[i][1]) * 3);
				if (c != null && c.develop_ == null && c.hideID_ == -1)
				{
					return true;
				}
			}
			return false;
		}

		// ---- 建築 ----

		private int[] GetArea(ChipModel model, int ax, int ay, int rotate)
		{
			if (model.type_ == ChipModel.TYPE_ENTRANCE)
			{
				return new int[] { ax - (model.width_ - 1), ay - (model.height_ - 1), model.width_, model.height_ };
			}
			return model.GetBuildAreaInfo(ax, ay, rotate);
		}

		private bool CheckBaseType(ChipModel model, MapChip chip)
		{
			switch (model.type_)
			{
				case ChipModel.TYPE_HOTEL_BUILD:
				case ChipModel.TYPE_FLOOR:
					return chip.baseType_ == MapChip.BASE_TYPE_HOTEL;
				case ChipModel.TYPE_PISTE_BUILD:
					return chip.baseType_ == MapChip.BASE_TYPE_PISTE || chip.baseType_ == MapChip.BASE_TYPE_ALWAYS_HARVEST;
				case ChipModel.TYPE_ENTRANCE:	// on the hotel's edge: MapChip.IsDestruct removes nothing standing on the sidewalk
					return chip.baseType_ == MapChip.BASE_TYPE_HOTEL;
			}
			return chip.baseType_ != MapChip.BASE_TYPE_ROADWAY && chip.baseType_ != MapChip.BASE_TYPE_NONE;
		}

		public bool CheckBuild(ChipModel model, int ax, int ay, int rotate)
		{
			int[] area = GetArea(model, ax, ay, rotate);
			for (int y = area[1]; y < area[1] + area[3]; y++)
			{
				for (int x = area[0]; x < area[0] + area[2]; x++)
				{
					MapChip chip = GetMapChip(x, y);
					if (chip == null || chip.noBuild_ || chip.hideID_ != -1 || chip.develop_ != null || !CheckBaseType(model, chip))
					{
						return false;
					}
					if (chip.building_ != null && (chip.building_ is LiftSet.Node || !chip.IsDestruct(true)))
					{
						return false;
					}
				}
			}
			return true;
		}

		// 建築で撤去される建物の親チップ
		public List<MapChip> BuildArea(ChipModel model, int ax, int ay, int rotate)
		{
			List<MapChip> list = new List<MapChip>();
			form.GameForm game = apdat_.frmGame_;	// a facility being moved is not in its own way (GameForm.ProReplace keeps it)
			MapChip moving = game != null && game.state_ == form.GameForm.STATE_REPLACE ? GetMapChip(game.replaceX_, game.replaceY_) : null;
			int[] area = GetArea(model, ax, ay, rotate);
			for (int y = area[1]; y < area[1] + area[3]; y++)
			{
				for (int x = area[0]; x < area[0] + area[2]; x++)
				{
					MapChip chip = GetMapChip(x, y);
					if (chip == null)
					{
						continue;
					}
					MapChip target = chip.building_ != null ? chip.building_.parent_ : null;
					if (target != null && target != moving && !list.Contains(target))
					{
						list.Add(target);
					}
				}
			}
			return list;
		}

		public bool CheckBuildLift(ChipModel model, int ax, int ay, bool reverse)
		{
			int w = reverse ? model.height_ : model.width_;
			int h = reverse ? model.width_ : model.height_;
			form.GameForm game = apdat_.frmGame_;	// the lift being edited is not in its own way (hidden while edited, removed when it is done)
			LiftSet edit = game != null && game.state_ == form.GameForm.STATE_BUILD_LIFT ? game.liftEdit_ : null;
			for (int y = ay - (h - 1); y <= ay; y++)
			{
				for (int x = ax - (w - 1); x <= ax; x++)
				{
					MapChip chip = GetMapChip(x, y);
					if (chip == null || chip.baseType_ != MapChip.BASE_TYPE_PISTE || (chip.building_ != null && !(chip.building_ is LiftSet.Node n && n.liftSet_ == edit)) || chip.develop_ != null || chip.hideID_ != -1)
					{
						return false;
					}
				}
			}
			return true;
		}

		// 出入口を置ける場所（歩道とホテルの境目）
		public List<MapChip> GetEntranceBuildPos(ChipModel model, int rotate)
		{
			List<MapChip> list = new List<MapChip>();
			for (int y = 0; y < mapchips_.Length; y++)
			{
				for (int x = 0; x < mapchips_[y].Length; x++)
				{
					if (!CheckBuild(model, x, y, rotate))
					{
						continue;
					}
					int[] area = GetArea(model, x, y, rotate);
					bool hotel = false;
					bool walk = false;
					for (int yy = area[1]; yy < area[1] + area[3]; yy++)
					{
						for (int xx = area[0]; xx < area[0] + area[2]; xx++)
						{
							for (int d = 0; d < Lib.DIR_LIST.Length; d++)
							{
								MapChip n = GetMapChip(xx + Lib.DIR_LIST[d][0], yy + Lib.DIR_LIST[d][1]);
								if (n == null || n.building_ != null)
								{
									continue;
								}
								hotel |= n.baseType_ == MapChip.BASE_TYPE_HOTEL;
								walk |= n.baseType_ == MapChip.BASE_TYPE_SIDE_WALK;
							}
						}
					}
					if (hotel && walk)
					{
						list.Add(mapchips_[y][x]);
					}
				}
			}
			return list;
		}

		// 建てる施設の入口になる位置 {ax, ay, 施設から見た向き(DIR_*)}（周囲の通れるチップ）
		public List<int[]> GetBuildEntrancePos(ChipModel model, int ax, int ay, int rotate, MapChip replace)
		{
			List<int[]> list = new List<int[]>();
			int[] area = GetArea(model, ax, ay, rotate);
			for (int y = area[1] - 1; y <= area[1] + area[3]; y++)
			{
				for (int x = area[0] - 1; x <= area[0] + area[2]; x++)
				{
					bool inX = area[0] <= x && x < area[0] + area[2];
					bool inY = area[1] <= y && y < area[1] + area[3];
					if (inX == inY)
					{
						continue;
					}
					MapChip chip = GetMapChip(x, y);
					if (chip == null || chip.baseType_ != MapChip.BASE_TYPE_HOTEL)
					{
						continue;
					}
					if (chip.building_ != null && (replace == null || chip.building_ != replace.building_))
					{
						continue;
					}
					int dir = y < area[1] ? DIR_UP : x >= area[0] + area[2] ? DIR_RIGHT : y >= area[1] + area[3] ? DIR_DOWN : DIR_LEFT;
					list.Add(new int[] { x, y, dir });
				}
			}
			return list;
		}

		// 建てると出入口から行けなくなる建物
		public List<MapChip> GetNoWayChips(ChipModel model, int ax, int ay, int rotate, MapChip replace)
		{
			List<MapChip> ret = new List<MapChip>();
			if (entrance_.Count == 0)
			{
				return ret;
			}
			MapChip start = entrance_[0].parent_;
			bool[][] before = Reachable(start, null);
			int[] area = GetArea(model, ax, ay, rotate);
			bool[][] after = Reachable(start, area);
			for (int i = 0; i < buildAll_.Count; i++)
			{
				Building b = buildAll_[i];
				if (replace != null && b == replace.building_)
				{
					continue;
				}
				bool was = false;
				bool now = false;
				for (int y = 0; y < b.areaChips_.Length; y++)
				{
					for (int x = 0; x < b.areaChips_[y].Length; x++)
					{
						MapChip c = b.areaChips_[y][x];
						if (area[0] <= c.ax_ && c.ax_ < area[0] + area[2] && area[1] <= c.ay_ && c.ay_ < area[1] + area[3])
						{
							was = false;
							y = b.areaChips_.Length;
							break;
						}
						was |= before[c.ay_][c.ax_];
						now |= after[c.ay_][c.ax_];
					}
				}
				if (was && !now)
				{
					ret.Add(b.parent_);
				}
			}
			return ret;
		}

		// 指定チップから通れるチップ（block の範囲は通れないものとする）
		private bool[][] Reachable(MapChip start, int[] block)
		{
			bool[][] ok = new bool[mapchips_.Length][];
			for (int y = 0; y < ok.Length; y++)
			{
				ok[y] = new bool[mapchips_[y].Length];
			}
			Queue<MapChip> queue = new Queue<MapChip>();
			ok[start.ay_][start.ax_] = true;
			queue.Enqueue(start);
			while (0 < queue.Count)
			{
				MapChip c = queue.Dequeue();
				for (int d = 0; d < Lib.DIR_LIST.Length; d++)
				{
					int nx = c.ax_ + Lib.DIR_LIST[d][0];
					int ny = c.ay_ + Lib.DIR_LIST[d][1];
					if (c.neighborRouteCost_[0][d] < 0 || !Lib.CheckLength(mapchips_, nx, ny) || ok[ny][nx])
					{
						continue;
					}
					if (block != null && block[0] <= nx && nx < block[0] + block[2] && block[1] <= ny && ny < block[1] + block[3])
					{
						continue;
					}
					ok[ny][nx] = true;
					queue.Enqueue(mapchips_[ny][nx]);
				}
			}
			return ok;
		}

		public void SetBuildOkArea(game.Player.BuildChipInfo info)
		{
			buildOkPos_ = new List<MapChip>();
			ForEachChip(c => CheckBuild(info.model_, c.ax_, c.ay_, info.rotale_));
		}

		public void SetFloorOkArea()
		{
			buildOkPos_ = new List<MapChip>();
			ForEachChip(c => c.CheckBuildFloor());
		}

		public void SetLiftOkArea(game.Player.BuildLiftInfo info)
		{
			buildOkPos_ = new List<MapChip>();
			int id = info.lift_.node_.Count == 0 ? ChipModel.ID_LIFT_START : (info.end_ ? ChipModel.ID_LIFT_END : ChipModel.ID_SHAFT);
			ChipModel model = apdat_.chipModelList_[id];
			ForEachChip(c => CheckBuildLift(model, c.ax_, c.ay_, info.reverse_));
		}

		private void ForEachChip(Func<MapChip, bool> ok)
		{
			for (int y = 0; y < mapchips_.Length; y++)
			{
				for (int x = 0; x < mapchips_[y].Length; x++)
				{
					if (ok(mapchips_[y][x]))
					{
						buildOkPos_.Add(mapchips_[y][x]);
					}
				}
			}
		}

		public void ClearBuildAreaInfo()
		{
			buildOkPos_ = new List<MapChip>();
		}

		public static int GetBuildInDepth(int w, int h)
		{
			return (w + h - 1) * STEP_Y;
		}

		// ---- 人の移動 ----

		public void CallLobby()
		{
			for (int i = 0; i < hotelBuildTypes_[ChipModel.HOTEL_BUILD_TYPE_LOBBY].Count; i++)
			{
				if (hotelBuildTypes_[ChipModel.HOTEL_BUILD_TYPE_LOBBY][i].CallLobby())
				{
					return;
				}
			}
		}

		public MapChip GetNearEntrance(float x, float y, bool route)
		{
			int[] c = GetCellLocation(x, y);
			return GetNearEntrance(AppData.Clamp(c[0], 0, GetWidthNum() - 1), AppData.Clamp(c[1], 0, GetHeightNum() - 1), route);
		}

		// 一番近い出入口（route なら道のりで）
		public MapChip GetNearEntrance(int ax, int ay, bool route)
		{
			RouteNode[][] nodes = route ? GetRouteMapDFS(ax, ay) : null;
			MapChip near = null;
			int min = int.MaxValue;
			for (int i = 0; i < entrance_.Count; i++)
			{
				MapChip c = entrance_[i].parent_;
				int d;
				if (route)
				{
					d = int.MaxValue;
					for (int y = 0; y < entrance_[i].areaChips_.Length; y++)
					{
						for (int x = 0; x < entrance_[i].areaChips_[y].Length; x++)
						{
							MapChip a = entrance_[i].areaChips_[y][x];
							d = Math.Min(d, nodes[a.ay_][a.ax_].cost_);
						}
					}
				}
				else
				{
					d = Math.Abs(c.ax_ - ax) + Math.Abs(c.ay_ - ay);
				}
				if (d < min)
				{
					min = d;
					near = c;
				}
			}
			return near;
		}

		public int[] GetBusPos(sbyte dir, bool start)
		{
			int[] b = busStop_[dir == DIR_LEFT ? 0 : 1];
			return start ? new int[] { b[2], b[3] } : new int[] { b[4], b[5] };
		}

		// ---- 標高 ----

		public int GetElevation(float y)
		{
			return bboxY_ + bboxH_ - (int)y;	// the foot at 0 (GameForm shows 標高 above it)
		}

		public int GetElevationRank(float y)
		{
			int r = (bboxY_ + bboxH_ - (int)y) * ELEVATION_LIST.Length / Math.Max(1, bboxH_);
			return AppData.Clamp(r, 0, ELEVATION_LIST.Length - 1);
		}

		public string GetElevationRankText(float y)
		{
			return ELEVATION_LIST[GetElevationRank(y)];
		}

		// ---- プレイエリア（3x3 の区画単位） ----

		public int[] GetPlayAreaCellLocation(float x, float y)
		{
			int[] c = GetCellLocation(x, y);
			return new int[] { c[0] / 3, c[1] / 3 };
		}

		public int[] GetPlayAreaCellCenter(int px, int py, int ofsx, int ofsy)
		{
			return GetCellCenter(px * 3 + 1, py * 3 + 1, ofsx, ofsy);
		}

		// 0=滑れる, 1=リフトがある, 2=範囲外, 3以上=滑れないチップの数+2
		public int GetPlayAreaState(int px, int py)
		{
			if (!Lib.CheckLength(mapchips_, px * 3 + 2, py * 3 + 2) || px < 0 || py < 0)
			{
				return 2;
			}
			int ng = 0;
			for (int y = py * 3; y < py * 3 + 3; y++)
			{
				for (int x = px * 3; x < px * 3 + 3; x++)
				{
					MapChip c = mapchips_[y][x];
					if (c.building_ is LiftSet.Node)
					{
						return 1;
					}
					if (c.baseType_ != MapChip.BASE_TYPE_PISTE || c.develop_ != null || c.hideID_ != -1)
					{
						ng++;
					}
				}
			}
			return ng == 0 ? 0 : ng + 2;
		}

		public bool CheckPlayAreaAry(int px, int py)
		{
			return GetPlayAreaState(px, py) == 0;
		}

		// ---- セーブ ----

		public void Save(java.io.OutputStream os)
		{
			StreamUtil.WriteInt(os, GetWidthNum());
			StreamUtil.WriteInt(os, GetHeightNum());
			for (int y = 0; y < mapchips_.Length; y++)
			{
				for (int x = 0; x < mapchips_[y].Length; x++)
				{
					mapchips_[y][x].Save(os);
					StreamUtil.WriteBoolean(os, mapchips_[y][x].noBuild_);
				}
			}
			StreamUtil.WriteInt(os, buildAll_.Count);
			for (int i = 0; i < buildAll_.Count; i++)
			{
				buildAll_[i].Save(os);
			}
			StreamUtil.WriteInt(os, liftSet_.Count);
			for (int i = 0; i < liftSet_.Count; i++)
			{
				liftSet_[i].Save(os);
			}
			StreamUtil.WriteInt(os, appearPos_.Count);
			for (int i = 0; i < appearPos_.Count; i++)
			{
				StreamUtil.WriteInt(os, appearPos_[i].Count);
				for (int j = 0; j < appearPos_[i].Count; j++)
				{
					StreamUtil.WriteInt(os, appearPos_[i][j].ax_);
					StreamUtil.WriteInt(os, appearPos_[i][j].ay_);
				}
			}
			Lib.WriteIntDoubleArray(os, busStop_);
			StreamUtil.WriteInt(os, developData_.Count);
			for (int i = 0; i < developData_.Count; i++)
			{
				StreamUtil.WriteInt(os, developData_[i].ax_);
				StreamUtil.WriteInt(os, developData_[i].ay_);
			}
			StreamUtil.WriteInt(os, developMaxNum_);
			StreamUtil.WriteInt(os, developRatio_);
			StreamUtil.WriteInt(os, pisteEndX_);
			StreamUtil.WriteInt(os, pisteEndY_);
			StreamUtil.WriteInt(os, liftRunningCost_);
			apdat_.save_.ints[AppData.SAVEI_CURSOR_X] = curX_;	// where the view was, in the first commit's slots for it
			apdat_.save_.ints[AppData.SAVEI_CURSOR_Y] = curY_;
		}

		public void Load(java.io.InputStream ism)
		{
			int w = StreamUtil.ReadInt(ism);
			int h = StreamUtil.ReadInt(ism);
			mapchips_ = new MapChip[h][];
			for (int y = 0; y < h; y++)
			{
				mapchips_[y] = new MapChip[w];
				for (int x = 0; x < w; x++)
				{
					mapchips_[y][x] = new MapChip(this, x, y);
					mapchips_[y][x].Load(ism);
					mapchips_[y][x].noBuild_ = StreamUtil.ReadBoolean(ism);
				}
			}
			int n = StreamUtil.ReadInt(ism);
			for (int i = 0; i < n; i++)
			{
				new Building(null).Load(ism, this);
			}
			n = StreamUtil.ReadInt(ism);
			for (int i = 0; i < n; i++)
			{
				LiftSet set = new LiftSet();
				set.Load(ism, this);
				set.AdjustShaftHead();
				liftSet_.Add(set);
			}
			n = StreamUtil.ReadInt(ism);
			for (int i = 0; i < n; i++)
			{
				List<MapChip> list = new List<MapChip>();
				int m = StreamUtil.ReadInt(ism);
				for (int j = 0; j < m; j++)
				{
					int ax = StreamUtil.ReadInt(ism);
					list.Add(mapchips_[StreamUtil.ReadInt(ism)][ax]);
				}
				appearPos_.Add(list);
			}
			busStop_ = Lib.ReadIntDoubleArray(ism);
			n = StreamUtil.ReadInt(ism);
			for (int i = 0; i < n; i++)
			{
				int ax = StreamUtil.ReadInt(ism);
				developData_.Add(new DevelopData(ax, StreamUtil.ReadInt(ism)));
			}
			developMaxNum_ = StreamUtil.ReadInt(ism);
			developRatio_ = StreamUtil.ReadInt(ism);
			pisteEndX_ = StreamUtil.ReadInt(ism);
			pisteEndY_ = StreamUtil.ReadInt(ism);
			liftRunningCost_ = StreamUtil.ReadInt(ism);
			curX_ = apdat_.save_.ints[AppData.SAVEI_CURSOR_X];
			curY_ = apdat_.save_.ints[AppData.SAVEI_CURSOR_Y];
		}

		public void LoadFinal()
		{
			UpdataMapInfo();
			for (int i = 0; i < buildAll_.Count; i++)
			{
				buildAll_[i].LoadFinal();
			}
			for (int i = 0; i < liftSet_.Count; i++)
			{
				liftSet_[i].LoadFinal();
			}
		}
	}
}
