using System.Collections.Generic;
using bririlin.unity.ui;
using data;
using ext.ui;
using ext.util;
using game.map;
using main;
using surface;

namespace form
{
	// Lists of the resort: its facilities, the spot dictionary and the rankings.
	public partial class SubForm
	{
		// ---- facilities

		private void InitBuildList()
		{
			Map map = (Map)apdat_.player_.GetCurrentMap();
			scrollList_ = new ScrollList(new List<object>(map.buildAll_), 7, 18, 1, 0);
		}

		private bool ProBuildList()
		{
			scrollList_.Update();
			if (canvas_.CheckKeyPulse(1048576) && scrollList_.list_.Count > 0) {
				return Push(CreateMapChipInfo(scrollList_.GetSelectItem<Building>().parent_));
			}
			if (apdat_.IsPushSoftLabel(3)) return Pop();
			return true;
		}

		private void DrawBuildList(Graphics g)
		{
			DrawWindow(g, 224, 173, 0, WINDOW_OFFSET_Y, LT("施設一覧"));
			g.SetColor(AppData.COLOR_FONT_BLUE);
			g.DrawString(LT("<0>件", scrollList_.list_.Count), 112, 22, Graphics.HCENTER);
			apdat_.DrawBox(g, 10, 36, 203, 131, false);
			scrollList_.DrawScrollBar(g, 215, 37, 130, true, true);
			scrollList_.DrawList(g, 12, 37, 1, 37, 211, 129, DrawListBox, false, false, true);
		}

		// ---- spots found, one a page, starting at spotID_

		private void InitSpotDictionary()
		{
			list_ = new List<object>();
			foreach (Spot s in apdat_.spotList_) {
				if (s.find_ == 0) list_.Add(s);
			}
			page_ = System.Math.Max(0, list_.FindIndex(o => ((Spot)o).id_ == spotID_));
		}

		private bool ProSpotDictionary()
		{
			int n = list_.Count;
			if (0 < n && canvas_.CheckKeyRepeat(65536)) page_ = (page_ + n - 1) % n;
			if (0 < n && canvas_.CheckKeyRepeat(262144)) page_ = (page_ + 1) % n;
			if (canvas_.CheckKeyPulse(1048576) || apdat_.IsPushSoftLabel(3)) return Pop();
			return true;
		}

		private void DrawSpotDictionary(Graphics g)
		{
			GameView.AddTouch(4);
			DrawWindow(g, 224, 173, 0, WINDOW_OFFSET_Y, LT("スポット辞典"), page_, System.Math.Max(1, list_.Count));
			apdat_.DrawBox(g, 10, 24, 203, 143, false);
			g.SetColor(AppData.COLOR_FONT_BLACK);
			if (list_.Count == 0) {
				g.DrawString(LT("スポットがありません"), 112, 40, Graphics.HCENTER);
				return;
			}
			Spot spot = (Spot)list_[page_];
			spot.newDelete_ = 0;
			g.SetColor(AppData.COLOR_FONT_BLUE);
			g.DrawString(spot.name_, 112, 30, Graphics.HCENTER);
			if (spot.active_) DrawMark(g, 170, 30, LT("成立"), true);
			g.SetColor(AppData.COLOR_FONT_BLACK);
			g.DrawString2(spot.GetExplain(), 112, 50, Graphics.HCENTER);
			g.DrawString(LT("必要な施設"), 16, 72);
			for (int i = 0; i < spot.chips_.Length; i++) {
				ChipModel model = apdat_.chipModelList_[spot.chips_[i][0]];
				g.SetColor(model.find_ == 0 ? AppData.COLOR_FONT_BLACK : AppData.COLOR_FONT_GRAY);
				g.DrawString(model.find_ == 0 ? model.name_ : LT("？？？"), 24, 90 + i * 16);
				g.DrawString("×" + spot.chips_[i][1], 200, 90 + i * 16, Graphics.RIGHT);
			}
		}

		// ---- rankings of the type value1_, the resort among them

		private void InitRanking()
		{
			List<object> list = new List<object>(apdat_.rankingList_);
			long[] mine = { apdat_.player_.seasonInfo.GetValue(value1_) };
			list.Add(mine);
			int type = value1_;
			Lib.Sort(true, list, o => o is long[] ? ((long[])o)[0] : ((Ranking)o).GetValue(type));
			scrollList_ = new ScrollList(list, 8, 16, 1, 0);
			scrollList_.select_ = list.IndexOf(mine);
			scrollList_.ResetCamera();
		}

		private bool ProRanking()
		{
			int n = Ranking.TYPE_LIST.Length;
			if (canvas_.CheckKeyRepeat(65536) || canvas_.CheckKeyRepeat(262144)) {
				value1_ = (value1_ + (canvas_.CheckKeyRepeat(65536) ? n - 1 : 1)) % n;
				InitRanking();
			}
			scrollList_.Update();
			if (canvas_.CheckKeyPulse(1048576) || apdat_.IsPushSoftLabel(3)) return Pop();
			return true;
		}

		private void DrawRanking(Graphics g)
		{
			DrawWindow(g, 224, 173, 0, WINDOW_OFFSET_Y, LT(Ranking.TYPE_LIST[value1_]), value1_, Ranking.TYPE_LIST.Length);
			g.SetColor(AppData.COLOR_FONT_BLUE);
			g.DrawString(LT(Ranking.EXPLAIN[value1_]), 112, 22, Graphics.HCENTER);
			apdat_.DrawBox(g, 10, 36, 203, 131, false);
			scrollList_.DrawScrollBar(g, 215, 37, 130, true, true);
			scrollList_.DrawList(g, 12, 37, 1, 37, 211, 129, DrawRankingBox, false, false, true);
		}
	}
}
