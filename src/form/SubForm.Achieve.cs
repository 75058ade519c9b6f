using System.Collections.Generic;
using bririlin.unity.ui;
using data;
using ext.ui;
using main;
using surface;

namespace form
{
	// The achievements: their list (also a page of the resort's information) and one achievement's tip.
	public partial class SubForm
	{
		private ScrollList GetAchieveList()
		{
			List<object> list = new List<object>();
			foreach (Achieve a in apdat_.achieveList_) {
				if (a.find_ == 0) list.Add(a);
			}
			return new ScrollList(list, 4, 32, 1, 0);
		}

		// A tip of the secretary (achieve_) or the list of achievements.
		private void InitAchieve()
		{
			if (achieve_ == null) scrollList_ = GetAchieveList();
		}

		private bool ProAchieve()
		{
			if (achieve_ != null) {
				if (canvas_.CheckKeyPulse(1048576) || apdat_.IsPushSoftLabel(3)) return Pop();
				return true;
			}
			scrollList_.Update();
			if (apdat_.IsPushSoftLabel(3)) return Pop();
			return true;
		}

		private void DrawAchieve(Graphics g)
		{
			if (achieve_ == null) {
				_DrawAchieve(g, 0, 1);
				return;
			}
			DrawWindow(g, 224, 137, 0, WINDOW_OFFSET_Y, LT("秘書Tips"));
			apdat_.DrawBox(g, 7, 22, 209, 100, false);
			achieve_.DrawIcon(g, 14, 28);
			g.SetColor(AppData.COLOR_FONT_BLUE);
			g.DrawString(achieve_.GetName(), 44, 32);
			TextLayout.Draw(g, achieve_.tips_, 14, 56, 195, 60, AppData.COLOR_FONT_BLACK, 5, Graphics.LEFT | Graphics.TOP);
			GameView.AddTouch(4);
		}

		private void _DrawAchieve(Graphics g, int page, int pageMax)
		{
			int clear = 0;
			foreach (object o in scrollList_.list_) {
				if (((Achieve)o).clear_ == 0) clear++;
			}
			DrawWindow(g, 224, 173, 0, WINDOW_OFFSET_Y, LT("実績 <0>/<1>", clear + "\t" + scrollList_.list_.Count), page, pageMax);
			apdat_.DrawBox(g, 10, 24, 203, 131, false);
			scrollList_.DrawScrollBar(g, 215, 25, 130, true, true);
			scrollList_.DrawList(g, 12, 25, 1, 25, 211, 129, DrawListBox, false, false, true);
			Achieve a = scrollList_.GetSelectItem<Achieve>();
			if (a == null) return;
			a.newDelete_ = 0;
			g.SetColor(AppData.COLOR_FONT_BLACK);
			g.DrawString(a.clear_ == 0 ? LT("実績ポイント <0>", a.point_) : a.tips_, 112, 158, Graphics.HCENTER);
		}
	}
}
