using System.Collections.Generic;
using bririlin.unity.ui;
using data;
using ext.ui;
using ext.util;
using main;
using surface;

namespace form
{
	// The resources: their list and one resource's card, and the helpers of the processing list.
	public partial class SubForm
	{
		// The processing list: what can be made, the ones asked for (harvestList_) first.
		private List<object> VGHarvestProcess()
		{
			return DecorateItemList();
		}

		// Under the window: what the selected product is and what it is made of.
		private void DrawHarvestExplainBox(Graphics g, Harvest harvest, int y)
		{
			apdat_.DrawBox(g, 4, y, 216, 40, true);
			g.SetColor(AppData.COLOR_FONT_BLACK);
			g.DrawString(harvest.createExplain_, 112, y + 4, Graphics.HCENTER);
			float x = 10;
			foreach (int[] c in harvest.create_) {
				Harvest m = apdat_.harvestList_[c[0]];
				m.DrawIcon(g, x, y + 20);
				g.SetColor(m.GetNum() < c[1] ? AppData.COLOR_FONT_RED : AppData.COLOR_FONT_BLACK);
				g.DrawString("×" + c[1], x + 18, y + 22);
				x += 50;
			}
		}

		// ---- list

		private void InitHarvestList()
		{
			List<object> list = new List<object>();
			foreach (Harvest h in apdat_.harvestList_) {
				if (h.find_ == 0) list.Add(h);
			}
			scrollList_ = new ScrollList(list, 6, 21, 1, 0);	// six whole rows in the box
		}

		private bool ProHarvestList()
		{
			scrollList_.Update();
			if (canvas_.CheckKeyPulse(1048576) && scrollList_.list_.Count > 0) {
				SubForm form = new SubForm(TYPE_HARVEST_INFO);
				form.object_ = scrollList_.GetSelectItem<Harvest>();
				return Push(form);
			}
			if (apdat_.IsPushSoftLabel(3)) return Pop();
			return true;
		}

		private void DrawHarvestList(Graphics g)
		{
			DrawWindow(g, 224, 173, 0, WINDOW_OFFSET_Y, LT("資源一覧"));
			g.SetColor(AppData.COLOR_FONT_BLUE);
			g.DrawString(LT("<0>種類", scrollList_.list_.Count), 112, 22, Graphics.HCENTER);
			apdat_.DrawBox(g, 10, 36, 203, 131, false);
			scrollList_.DrawScrollBar(g, 215, 37, 130, true, true);
			scrollList_.DrawList(g, 12, 37, 1, 37, 211, 126, DrawHarvestBox, false, false, true);
		}

		private int[] DrawHarvestBox(Graphics g, int x, int y, object obj, bool select, int index, int touchType = -1, int touchValue = -1)
		{
			Harvest h = (Harvest)obj;
			if (select) {
				g.SetColor(AppData.COLOR_COMMAND_BG);
				g.FillRect(x, y, 199, 20);
			}
			h.DrawIcon(g, x + 4, y + 2, 1f, false);
			if (0 < h.create_.Length) Harvest.DrawProcessIcon(g, x + 24, y + 3);
			g.SetColor(AppData.COLOR_FONT_BLACK);
			g.DrawString(h.name_, x + 44, y + 4);
			g.DrawString(LT("<0>個", h.GetNum()), x + 195, y + 4, Graphics.RIGHT);
			g.SetColor(62, 67, 75);
			g.FillRect(x, y + 20, 199, 1);
			return new[] { 199, 21 };
		}

		// ---- one resource (object_)

		private void InitHarvestInfo()
		{
			Harvest h = (Harvest)object_;
			h.newDelete_ = 0;
			text_ = string.Empty;
			for (int i = 0; i < AppData.SEASON_LIST.Length; i++) {
				if ((h.harvestSeason_ & AppData.SEASON_FLAG[i]) != 0) text_ += LT(AppData.SEASON_LIST[i]);
			}
		}

		private bool ProHarvestInfo()
		{
			if (canvas_.CheckKeyPulse(1048576) || apdat_.IsPushSoftLabel(3)) return Pop();
			return true;
		}

		private void DrawHarvestInfo(Graphics g)
		{
			Harvest h = (Harvest)object_;
			DrawWindow(g, 224, 173, 0, WINDOW_OFFSET_Y, h.name_);
			apdat_.DrawBox(g, 10, 24, 203, 143, false);
			g.PushMatrix(Matrix.Scale(2f, 2f));
			h.DrawIcon(g, 16, 30, 1f, false);
			g.PopMatrix();
			g.SetColor(AppData.COLOR_FONT_BLACK);
			g.DrawString(LT("所持数"), 60, 32);
			g.DrawString(h.GetNum() + "/" + h.GetMaxNum(), 205, 32, Graphics.RIGHT);
			g.DrawString(LT("収穫時期"), 60, 50);
			g.DrawString(text_.Length > 0 ? text_ : "--", 205, 50, Graphics.RIGHT);
			g.DrawString(LT("収穫場所"), 60, 68);
			g.DrawString(h.harvestChipID_ < 0 ? "--" : apdat_.chipModelList_[h.harvestChipID_].name_, 205, 68, Graphics.RIGHT);
			TextLayout.Draw(g, h.explain_, 16, 88, 191, 40, AppData.COLOR_FONT_BLACK, 5, Graphics.LEFT | Graphics.TOP);
			if (0 < h.create_.Length) {
				g.DrawString(LT("材料"), 16, 134);
				float x = 60;
				foreach (int[] c in h.create_) {
					apdat_.harvestList_[c[0]].DrawIcon(g, x, 132);
					g.DrawString("×" + c[1], x + 18, 134);
					x += 48;
				}
			}
			GameView.AddTouch(4);
		}
	}
}
