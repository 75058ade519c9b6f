using System.Collections.Generic;
using bririlin.unity.ui;
using bririlin.unity.util;
using data;
using ext.ui;
using ext.util;
using game.race;
using main;
using surface;

namespace form
{
	// The entry to a race (racer, equipment, items), the racer and equipment lists and the award ceremony.
	public partial class SubForm
	{
		private const int STYLE_ENTRANT = 0;
		private const int STYLE_EQUIP = 1;
		private const int STYLE_ITEM = 2;
		private const int STYLE_START = 3;

		// The order of the racer list: customerPage_ 0 parameters, 1 skill, 2 level.
		private class hq
		{
			public int mode;

			public double avu(object o)
			{
				Customer c = (Customer)o;
				if (mode == 1) return c.rallySkill_;
				if (mode == 2) {
					int lv = 0;
					foreach (LvupObject l in c.lvo_) lv += l.lv_;
					return lv;
				}
				return c.GetTotalParam();
			}
		}

		// ---- race entry

		private void InitStyleSelect()
		{
			List<object> entrant = rally_.GetEntrant(true);
			customer_ = entrant.Count > 0 ? (Customer)entrant[0] : null;
			select_ = STYLE_START;
			apdat_.player_.CheckRallyItem();
		}

		private bool ProStyleSelect()
		{
			if (dialog_ != null) {
				if (dialog_.result_ == 0) customer_ = dialog_.customer_;
				dialog_ = null;
			}
			if (canvas_.CheckKeyRepeat(131072)) select_ = (select_ + 3) % 4;
			if (canvas_.CheckKeyRepeat(524288)) select_ = (select_ + 1) % 4;
			if (canvas_.CheckKeyPulse(1048576)) {
				if (select_ == STYLE_ENTRANT) {
					dialog_ = CreateRaceEntrant(rally_, customer_);
					return Push(dialog_);
				}
				if (select_ == STYLE_EQUIP) return Push(CreateEquipList(customer_, rally_));
				if (select_ == STYLE_ITEM) return Push(new SubForm(TYPE_RALLY_ITEM_SELECT));
				if (customer_.GetStyle() == null || (rally_.genre_ != -1 && customer_.style_ != rally_.genre_)) return Push(MakeDialog(LT("装備がありません")));
				apdat_.PlaySe(24);
				rally_.entrantWait_ = 0;	// entered: off the list until the month's end
				return formMan_.ChangeCurrentForm(new RaceForm(rally_.id_, customer_), false);
			}
			if (apdat_.IsPushSoftLabel(3)) return Pop();
			return true;
		}

		private void DrawStyleSelect(Graphics g)
		{
			DrawWindow(g, 224, 173, 0, WINDOW_OFFSET_Y, rally_.name_);
			apdat_.DrawBox(g, 10, 24, 203, 120, false);
			string[] titles = { LT("選手"), LT("装備"), LT("アイテム") };
			for (int i = 0; i < titles.Length; i++) {
				int y = 28 + i * 38;
				FillCommandArea(g, select_ == i, 12, y, 199, 34, true, Tv(131072, i));
				g.SetColor(AppData.COLOR_FONT_BLUE);
				g.DrawString(titles[i], 18, y + 3);
				g.SetColor(AppData.COLOR_FONT_BLACK);
				if (i == STYLE_ENTRANT) {
					int waitSeb = customer_.GetRallyWaitSeb();	// the racer in its gear, waiting
					if (waitSeb == -1) customer_.DrawBody(g, 190, y + 32, 5, 0);
					else customer_.DrawRallyEquip(g, 190, y + 32, waitSeb, 0);
					g.DrawString(customer_.name_, 70, y + 3);
					for (int p = 0; p < Ski.PARAM_LIST.Length; p++) {
						Customer.DrawParamIcon(g, p, 70 + p * 34, y + 17);
						apdat_.DrawNumImage(g, 14, customer_.GetParam(p), 86 + p * 34, y + 19);
					}
				} else if (i == STYLE_EQUIP) {
					Ski ski = customer_.GetStyle();
					if (ski == null) {
						g.DrawString(LT("なし"), 70, y + 3);
					} else {
						ski.DrawIcon(g, 70, y + 2);
						g.DrawString(ski.name_, 98, y + 3);
						g.DrawString(LT("Lv<0>", ski.lvo_.lv_), 98, y + 18);
					}
				} else {
					for (int k = 0; k < apdat_.player_.rallyItem_.Length; k++) {
						int id = apdat_.player_.rallyItem_[k];
						if (id < 0) continue;
						apdat_.rallyItemList_[id].DrawIcon(g, 70 + k * 30, y + 8);
					}
				}
			}
			DrawDecideButton(g, LT("出場する"), 112, 150, select_ == STYLE_START, true, true, Click(Tv(131072, STYLE_START)));
		}

		// ---- racers

		private bool ProRaceEntrant()
		{
			if (canvas_.CheckKeyRepeat(65536) || canvas_.CheckKeyRepeat(262144)) {
				customerPage_ = (customerPage_ + (canvas_.CheckKeyRepeat(65536) ? 2 : 1)) % CUSTOMER_PAGE_LIST.Length;
				ChangeRallyEntrant(customerPage_);
			}
			scrollList_.Update();
			if (canvas_.CheckKeyPulse(1048576)) {
				customer_ = scrollList_.GetSelectItem<Customer>();
				result_ = 0;
				return Pop();
			}
			if (apdat_.IsPushSoftLabel(3)) return Pop();
			return true;
		}

		private void DrawRaceEntrant(Graphics g)
		{
			DrawWindow(g, 224, 173, 0, WINDOW_OFFSET_Y, LT("出場選手 <0>", LT(CUSTOMER_PAGE_LIST[customerPage_])), customerPage_, CUSTOMER_PAGE_LIST.Length);
			apdat_.DrawBox(g, 10, 24, 203, 143, false);
			scrollList_.DrawScrollBar(g, 215, 25, 142, true, true);
			scrollList_.DrawList(g, 12, 25, 1, 25, 211, 141, DrawListBox, false, false, true);
		}

		// ---- equipment

		private static SubForm CreateEquipList(Customer customer, RallyData rally)
		{
			SubForm form = new SubForm(TYPE_EQUIP_LIST);
			form.customer_ = customer;
			form.rally_ = rally;
			return form;
		}

		// What the racer can wear (Customer.SetEquip takes wear and foot parts), the foot parts of the rally's genre if it has one.
		private void InitEquiList()
		{
			List<object> list = new List<object>();
			foreach (Ski ski in apdat_.skiList_) {
				if (ski == null || ski.find_ != 0 || !ski.UseCheck(customer_, true) || (ski.IsFootParts() && rally_.genre_ != -1 && ski.type_ != rally_.genre_)) continue;
				list.Add(ski);
			}
			scrollList_ = new ScrollList(list, 4, 32, 1, 0);
			scrollList_.select_ = list.IndexOf(customer_.GetStyle());
			scrollList_.ResetCamera();
		}

		private bool ProEquipList()
		{
			scrollList_.Update();
			if (canvas_.CheckKeyPulse(1048576) && scrollList_.list_.Count > 0) {
				customer_.SetEquip(scrollList_.GetSelectItem<Ski>());
				return Pop();
			}
			// the right soft key of this list is 決定 (SubForm.configData_)
			if (apdat_.IsPushSoftLabel(1)) return Pop();
			return true;
		}

		private void DrawEquipList(Graphics g)
		{
			DrawWindow(g, 224, 173, 0, WINDOW_OFFSET_Y, LT("装備変更"));
			apdat_.DrawBox(g, 10, 24, 203, 143, false);
			if (scrollList_.list_.Count <= 0) {
				g.SetColor(AppData.COLOR_FONT_BLACK);
				g.DrawString(LT("装備できる物がありません"), 112, 40, Graphics.HCENTER);
				return;
			}
			scrollList_.DrawScrollBar(g, 215, 25, 142, true, true);
			scrollList_.DrawList(g, 12, 25, 1, 25, 211, 141, DrawEquipBox, false, false, true);
		}

		private int[] DrawEquipBox(Graphics g, int x, int y, object obj, bool select, int index, int touchType = -1, int touchValue = -1)
		{
			Ski ski = DrawSkiRow(g, x, y, obj, select);
			g.DrawString(LT("Lv<0>", ski.lvo_.lv_), x + 195, y + 2, Graphics.RIGHT);
			for (int p = 0; p < Ski.PARAM_LIST.Length; p++) {
				Customer.DrawParamIcon(g, p, x + 32 + p * 40, y + 15);
				apdat_.DrawNumImage(g, 14, ski.GetParam(p), x + 48 + p * 40, y + 17);
			}
			if (ski.IsFootParts() ? ski == customer_.GetStyle() : customer_.equip_[ski.type_] == ski.id_) DrawMark(g, x + 150, y + 15, LT("装備中"), true);
			g.SetColor(62, 67, 75);
			g.FillRect(x, y + 31, 199, 1);
			return new[] { 199, 32 };
		}

		// ---- items taken to the race: three slots of player_.rallyItem_

		private void InitRallyItemSelect()
		{
			List<object> list = new List<object> { -1 };
			foreach (RallyItem item in apdat_.rallyItemList_) {
				if (item.find_ == 0 && item.GetNum() > 0) list.Add(item);
			}
			scrollList_ = new ScrollList(list, 4, 24, 1, 0);
		}

		private bool ProRallyItemSelect()
		{
			int[] slots = apdat_.player_.rallyItem_;
			if (canvas_.CheckKeyRepeat(65536)) focus_ = (focus_ + slots.Length - 1) % slots.Length;
			if (canvas_.CheckKeyRepeat(262144)) focus_ = (focus_ + 1) % slots.Length;
			scrollList_.Update();
			if (canvas_.CheckKeyPulse(1048576)) {
				object o = scrollList_.GetSelectItem<object>();
				slots[focus_] = o is RallyItem ? ((RallyItem)o).id_ : -1;
				apdat_.player_.CheckRallyItem();
				focus_ = (focus_ + 1) % slots.Length;
			}
			if (apdat_.IsPushSoftLabel(1)) return Pop();
			return true;
		}

		private void DrawRallyItemSelect(Graphics g)
		{
			int[] slots = apdat_.player_.rallyItem_;
			DrawWindow(g, 224, 173, 0, WINDOW_OFFSET_Y, LT("大会アイテム"));
			for (int i = 0; i < slots.Length; i++) {
				int x = 37 + i * 56;
				FillCommandArea(g, i == focus_, x, 24, 36, 32, true, Tv(1572864, i));
				if (slots[i] >= 0) apdat_.rallyItemList_[slots[i]].DrawIcon(g, x + 10, 32);
			}
			apdat_.DrawBox(g, 10, 60, 203, 100, false);
			scrollList_.DrawScrollBar(g, 215, 61, 99, true, true);
			scrollList_.DrawList(g, 12, 61, 1, 61, 211, 98, DrawRallyItemBox, false, false, true);
		}

		private int[] DrawRallyItemBox(Graphics g, int x, int y, object obj, bool select, int index, int touchType = -1, int touchValue = -1)
		{
			if (select) {
				g.SetColor(AppData.COLOR_COMMAND_BG);
				g.FillRect(x, y, 199, 22);
			}
			g.SetColor(AppData.COLOR_FONT_BLACK);
			if (obj is RallyItem) {
				RallyItem item = (RallyItem)obj;
				item.DrawIcon(g, x + 4, y + 3);
				g.DrawString(item.name_, x + 24, y + 4);
				g.DrawString("×" + item.GetNum(), x + 195, y + 4, Graphics.RIGHT);
			} else {
				g.DrawString(LT("外す"), x + 24, y + 4);
			}
			g.SetColor(62, 67, 75);
			g.FillRect(x, y + 23, 199, 1);
			return new[] { 199, 24 };
		}

		// ---- award ceremony: the first three, the prize, then back to the resort

		private void InitRallyCeremony()
		{
			Racer player = racer_.Find(r => r.IsPlayer());
			value1_ = player.rank_;
			value2_ = rally_.GetResultPrize(value1_);
			if (value1_ == 0) rally_.clearNum_++;
		}

		private bool ProRallyCeremony()
		{
			if (frame_++ == 0) apdat_.PlaySe(24);
			if (20 < frame_ && canvas_.CheckKeyPulse(1048576)) {
				formMan_.ChangeCurrentForm(apdat_.frmGame_, false);
				rally_.ExeResultEvent(value1_);
				apdat_.StartEvent(value1_ == 0 ? EventData.EV_RALLY_VICTORY : EventData.EV_RALLY_WIN);
				return true;
			}
			if (canvas_.CheckKeyPulse(1048576)) frame_ = 20;
			return true;
		}

		private void DrawRallyCeremony(Graphics g)
		{
			DrawWindow(g, 224, 173, 0, WINDOW_OFFSET_Y, LT("表彰式"));
			g.SetColor(AppData.COLOR_FONT_BLUE);
			g.DrawString(rally_.name_, 112, 24, Graphics.HCENTER);
			int[] podium = { 1, 0, 2 };
			for (int i = 0; i < podium.Length && podium[i] < racer_.Count; i++) {
				Racer r = racer_[podium[i]];
				int h = 60 - podium[i] * 14, x = 16 + i * 64, y = 120 - h;
				g.SetColor(podium[i] == 0 ? Graphics.GetColorOfRGB(240, 200, 60) : podium[i] == 1 ? Graphics.GetColorOfRGB(200, 200, 210) : Graphics.GetColorOfRGB(200, 140, 80));
				g.FillRect(x, y, 60, h);
				g.SetColor(r.IsPlayer() ? AppData.COLOR_FONT_RED : AppData.COLOR_FONT_BLACK);
				g.DrawString(LT("<0>位", podium[i] + 1), x + 30, y + 4, Graphics.HCENTER);
				g.DrawString(r.GetName(), x + 30, y - 16, Graphics.HCENTER);
			}
			apdat_.DrawBox(g, 7, 126, 209, 42, false);
			g.SetColor(AppData.COLOR_FONT_BLACK);
			g.DrawString(LT("<0>位 賞金 <1>", (value1_ + 1) + "\t" + Lib.CommaMoney(value2_)), 112, 131, Graphics.HCENTER);
			RaceForm.DrawTime(g, racer_.Find(r => r.IsPlayer()).time_, 150, 148);
			GameView.AddTouch(4);
		}
	}
}
