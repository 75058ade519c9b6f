using System.Collections.Generic;
using bririlin.unity.graph;
using bririlin.unity.ui;
using data;
using ext.ui;
using ext.util;
using game;
using game.map;
using main;
using surface;

namespace form
{
	// Tuning of equipment, a shop's new menu and the effect of an advert.
	public partial class SubForm
	{
		private const int TUNE_RESEARCH_EXP = 50;

		// ---- equipment to tune

		private void InitTuneList()
		{
			List<object> list = new List<object>();
			foreach (Ski ski in apdat_.skiList_) {
				if (ski != null && ski.find_ == 0 && ski.noUse_ != 0) list.Add(ski);
			}
			scrollList_ = new ScrollList(list, 4, 32, 1, 0);
		}

		private bool ProTuneList()
		{
			scrollList_.Update();
			if (canvas_.CheckKeyPulse(1048576) && scrollList_.list_.Count > 0) {
				Ski ski = scrollList_.GetSelectItem<Ski>();
				if (ski.lvo_.IsLvMax()) return Push(MakeDialog(LT("これ以上チューンできません")));
				return Push(CreateSkiAddResource(ski));
			}
			if (apdat_.IsPushSoftLabel(3)) return Pop();
			return true;
		}

		private void DrawTuneList(Graphics g)
		{
			DrawWindow(g, 224, 173, 0, WINDOW_OFFSET_Y, LT("装備強化"));
			g.SetColor(AppData.COLOR_FONT_BLUE);
			g.DrawString(LT("◆資源を使って装備を強化します◆"), 112, 22, Graphics.HCENTER);
			apdat_.DrawBox(g, 10, 36, 203, 131, false);
			if (scrollList_.list_.Count <= 0) return;
			scrollList_.DrawScrollBar(g, 215, 37, 130, true, true);
			scrollList_.DrawList(g, 12, 37, 1, 37, 211, 129, DrawTuneBox, false, false, true);
		}

		// A row of equipment: the cursor's band, its icon and name; gives the equipment.
		private Ski DrawSkiRow(Graphics g, int x, int y, object obj, bool select)
		{
			Ski ski = (Ski)obj;
			if (select) {
				g.SetColor(AppData.COLOR_COMMAND_BG);
				g.FillRect(x, y, 199, 30);
			}
			ski.DrawIcon(g, x + 4, y + 3);
			g.SetColor(AppData.COLOR_FONT_BLACK);
			g.DrawString(ski.name_, x + 32, y + 2);
			return ski;
		}

		private int[] DrawTuneBox(Graphics g, int x, int y, object obj, bool select, int index, int touchType = -1, int touchValue = -1)
		{
			Ski ski = DrawSkiRow(g, x, y, obj, select);
			g.DrawString(ski.lvo_.IsLvMax() ? LT("Lv MAX") : LT("Lv<0>", ski.lvo_.lv_), x + 195, y + 2, Graphics.RIGHT);
			Lib.DrawMater(g, 44, x + 32, y + 18, ski.lvo_.GetNextExpRatio());
			g.SetColor(62, 67, 75);
			g.FillRect(x, y + 31, 199, 1);
			return new[] { 199, 32 };
		}

		// A row of the resources to put into a facility or equipment (object_): {Harvest or Player, {num}},
		// with what is held, the number put in and how well it suits.
		private int[] DrawBuildUpdateBox(Graphics g, int x, int y, object obj, bool select, int index, int touchType = -1, int touchValue = -1)
		{
			int w = 203, h = 23;
			object[] row = (object[])obj;
			int num = ((int[])row[1])[0];
			if (select) {
				g.SetColor(AppData.COLOR_COMMAND_BG);
				g.FillRect(x, y, w, h - 1);
				DrawLRPanel(g, x + w - 58, y + h / 2, 20, 2, 3, 0);	// the keys ProChipAddResource reads
			}
			g.SetColor(AppData.COLOR_FONT_BLACK);
			string suit = "-";
			if (row[0] is Harvest) {
				Harvest hv = (Harvest)row[0];
				hv.DrawIcon(g, x + 2, y + 2, 1f, false);
				g.DrawString(hv.name_ + " (" + hv.GetNum() + ")", x + 24, y + 5);
				int compati = object_ is Ski ? ((Ski)object_).GetUseHarvestCompati(hv) : ((MapChip)object_).building_.GetModel().GetUseHarvestCompati(hv);
				suit = compati == 1 ? "◎" : compati == 2 ? "×" : "○";
			} else {
				apdat_.player_.DrawResearchIcon(g, x + 2, y + 2);
				g.DrawString(Player.GetPointName() + " (" + apdat_.player_.GetResearchPoint() + ")", x + 24, y + 5);
			}
			g.SetColor(num > 0 ? AppData.COLOR_FONT_BLUE : AppData.COLOR_FONT_BLACK);
			g.DrawString(num.ToString(), x + w - 48, y + 5, Graphics.HCENTER);
			g.SetColor(AppData.COLOR_FONT_BLACK);
			g.DrawString(suit, x + w - 8, y + 5, Graphics.RIGHT);
			g.SetColor(62, 67, 75);
			g.FillRect(x, y + h - 1, w, 1);
			return new[] { w, h };
		}

		// ---- the tuning (equip_ with list_ of {Harvest or Player, {num}}): experience and bonuses

		private void InitTuneEvent()
		{
			Ski ski = equip_;
			int exp = 0;
			value1_ = ski.lvo_.lv_;
			foreach (object o in list_) {
				object[] e = (object[])o;
				int n = ((int[])e[1])[0];
				if (n <= 0) continue;
				if (e[0] is Player) {
					exp += n * TUNE_RESEARCH_EXP;
					continue;
				}
				Harvest h = (Harvest)e[0];
				int[] used = ski.harvest_.Find(u => u[0] == h.id_);
				if (used == null) ski.harvest_.Add(new[] { h.id_, n });
				else used[1] += n;
				exp += h.equipExp_ * n * (ski.GetUseHarvestCompati(h) == 1 ? 2 : 1);
				ski.bonus_[Ski.BONUS_COST] += h.equipRentalPrice_ * n;
				ski.bonus_[Ski.BONUS_BOOST] += h.equipBoost_ * n;
				for (int p = 0; p < h.equipParam_.Length && p < Ski.PARAM_LIST.Length; p++) ski.bonus_[Ski.BONUS_PHYSICAL + p] += h.equipParam_[p] * n;
			}
			value2_ = exp;
			ski.lvo_.AddExp(exp);
			if (ski.lvo_.IsLvMax()) ski.lvo_.AddExp(0);	// at its max: lv_ and exp_ held at maxLv_ (AddExp's own clamp)
			for (int p = 0; p < ski.paramCache_.Length; p++) ski.paramCache_[p] = -1;
		}

		private bool ProTuneEvent()
		{
			if (frame_++ == 0) apdat_.PlaySe(equip_.lvo_.lv_ > value1_ ? 24 : 14);
			if (20 < frame_ && (canvas_.CheckKeyPulse(1048576) || apdat_.IsPushSoftLabel(3))) {
				bririlin.unity.form.FormBase under = formMan_.GetForm(formMan_.GetFormsNum() - 2);
				if (equip_.lvo_.IsLvMax() && under is SubForm && ((SubForm)under).object_ == equip_) formMan_.Pop(under);	// no more tuning, as the list says
				return Pop();
			}
			if (canvas_.CheckKeyPulse(1048576)) frame_ = 20;
			return true;
		}

		private void DrawTuneEvent(Graphics g)
		{
			Ski ski = equip_;
			DrawWindow(g, 224, 173, 0, WINDOW_OFFSET_Y, LT("チューン結果"));
			apdat_.DrawBox(g, 10, 24, 203, 143, false);
			ski.DrawIcon(g, 16, 30);
			g.SetColor(AppData.COLOR_FONT_BLUE);
			g.DrawString(ski.name_, 46, 30);
			g.SetColor(AppData.COLOR_FONT_BLACK);
			g.DrawString(LT("経験値 +<0>", value2_), 46, 46);
			string lv = ski.lvo_.lv_ > value1_ ? LT("Lv<0> → Lv<1>", value1_ + "\t" + ski.lvo_.lv_) : LT("Lv<0>", ski.lvo_.lv_);
			g.DrawString(lv, 205, 46, Graphics.RIGHT);
			Lib.DrawMater(g, 44, 46, 64, Graph.Easing(0, ski.lvo_.GetNextExpRatio(), 20, frame_, 0));
			for (int p = 0; p < Ski.PARAM_LIST.Length; p++) {
				Customer.DrawParamIcon(g, p, 20, 84 + p * 18);
				g.DrawString(LT(Ski.PARAM_LIST[p]), 40, 84 + p * 18);
				g.DrawString(ski.GetParam(p).ToString(), 200, 84 + p * 18, Graphics.RIGHT);
			}
			g.DrawString(LT("レンタル料"), 40, 138);
			g.DrawString(Lib.CommaMoney(ski.GetRentalPrice()), 200, 138, Graphics.RIGHT);
			if (ski.lvo_.lv_ > value1_ && frame_ / 4 % 2 == 0) apdat_.resCom_.DrawSeb(g, 150, 30, AppData.RESCOM_SEB_LV_UP);
			GameView.AddTouch(4);
		}

		// ---- a shop's new menu (chipModel_, food_)

		private void InitNewMenu()
		{
			food_.newDelete_ = 0;
			food_.buildFind_ = true;
		}

		private bool ProNewMenu()
		{
			if (frame_++ == 0) apdat_.PlaySe(14);
			if (20 < frame_ && canvas_.CheckKeyPulse(1048576)) return Pop();
			if (canvas_.CheckKeyPulse(1048576)) frame_ = 20;
			return true;
		}

		private void DrawNewMenu(Graphics g)
		{
			DrawWindow(g, 224, 137, 0, WINDOW_OFFSET_Y, LT("新メニュー"));
			apdat_.DrawBox(g, 7, 22, 209, 100, false);
			g.PushMatrix(Matrix.Scale(2f, 2f));
			food_.DrawIcon(g, 20, 30);
			g.PopMatrix();
			g.SetColor(AppData.COLOR_FONT_BLUE);
			g.DrawString(food_.name_, 60, 30);
			g.SetColor(AppData.COLOR_FONT_BLACK);
			g.DrawString(LT("<0>で販売できます", chipModel_.name_), 60, 48);
			g.DrawString(LT("価格 <0>", Lib.CommaMoney(food_.GetPrice())), 60, 66);
			TextLayout.Draw(g, food_.explain_, 14, 86, 195, 32, AppData.COLOR_FONT_BLACK, 5, Graphics.LEFT | Graphics.TOP);
			GameView.AddTouch(4);
		}

		// ---- an advert's effect (advert_): the fans of each group it brings, then a fever when the fans are many

		private void InitAdvertEffect()
		{
			int[][] fan = apdat_.player_.fan_;
			qlist1_ = new int[fan.Length][];
			int sum = 0;
			for (int i = 0; i < fan.Length; i++) {
				qlist1_[i] = new int[fan[i].Length];
				for (int j = 0; j < fan[i].Length; j++) {
					int gain = advert_.fan_ * Lib.GetRand(0, 200) / 100;
					if (advert_.IsWeatherUp()) gain = gain * Advert.WEATHER_UP / 100;
					qlist1_[i][j] = System.Math.Min(gain, 9999 - fan[i][j]);
					sum += qlist1_[i][j];
				}
			}
			value1_ = sum <= 0 ? 1 : 0;
			value2_ = apdat_.player_.feverExp_.AddExp(sum);
			if (0 < value2_) apdat_.player_.StartFever();
		}

		private bool ProAdvertEffect()
		{
			frame_++;
			if (processStep_ == 0 && 20 < frame_) {
				processStep_ = 1;
				frame_ = 0;
			} else if (processStep_ == 1 && 20 < frame_) {
				int[][] fan = apdat_.player_.fan_;
				for (int i = 0; i < fan.Length; i++) {
					for (int j = 0; j < fan[i].Length; j++) fan[i][j] += qlist1_[i][j];
				}
				apdat_.PlaySe(14);
				processStep_ = 2;
			} else if (processStep_ == 2 && canvas_.CheckKeyPulse(1048576)) {
				return Pop();
			}
			if (processStep_ < 2 && canvas_.CheckKeyPulse(1048576)) frame_ = 20;
			return true;
		}

		private void DrawAdvertEffect(Graphics g)
		{
			_DrawAdvertEffect(g, 1, 1);
		}
	}
}
