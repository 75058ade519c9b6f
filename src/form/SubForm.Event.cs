using System.Collections.Generic;
using bririlin.unity.ui;
using data;
using ext.ui;
using ext.util;
using game;
using main;
using surface;

namespace form
{
	// Screens the events open: a found invention, things got together, talks, the game form's script,
	// the rank up and the pumpkin shop.
	public partial class SubForm
	{
		// Opens the forms of an event above this one, in the event's order.
		private void PushEvent(int id)
		{
			DelayEvent ev = new DelayEvent(id);
			SubForm form;
			while ((form = EventData.ExeEvent(ev, false)) != null) Push(form);
		}

		// ---- an invention found (inv_; value1_: its talks first, value2_: the sound)

		private void InitFindInvention()
		{
			inv_.find_ = 0;
		}

		private bool ProFindInvention()
		{
			if (processStep_ == 0) {
				processStep_ = 1;
				if (value1_ != 0) {
					foreach (int talk in inv_.findTalk_) Push(MakeTalkForm(talk, -99, -1, inv_.GetItemName()));
				}
				return true;
			}
			Push(MakeEvent(apdat_.evMessageList_[value2_], inv_.name_));
			return Pop();
		}

		private void DrawFindInvention(Graphics g)
		{
		}

		// ---- the things a linked event gives, shown together (linkGet_: the event scripts)

		private void InitLinkGet()
		{
			list_ = new List<object>();
			foreach (int[] scr in linkGet_) {
				int type = scr[0];
				if (type == EventData.EVENT_TYPE_GET) list_.Add(EventData.GetScriptToGet(scr));
				else if (type == EventData.EVENT_TYPE_FIND_INVENTION) list_.Add(Get.Invention(scr[1]));
				else if (type == EventData.EVENT_TYPE_FIND_AD) list_.Add(Get.Ad(scr[1]));
				else if (type == EventData.EVENT_TYPE_FIND_LIFT) list_.Add(Get.Lift(scr[1]));
				else if (type == EventData.EVENT_TYPE_WALL_DOOR) list_.Add(Get.WallDoor(scr[1]));
				else if (type == EventData.EVENT_TYPE_SKI) {
					for (int i = 1; i < scr.Length; i++) list_.Add(Get.Equip(scr[i]));
				}
			}
			list_.RemoveAll(o => o == null);
			scrollList_ = new ScrollList(list_, 4, 32, 1, 0);
		}

		private bool ProLinkGet()
		{
			if (frame_++ == 0) apdat_.PlaySe(14);
			scrollList_.Update();
			if (20 < frame_ && (canvas_.CheckKeyPulse(1048576) || apdat_.IsPushSoftLabel(3))) {
				foreach (object o in list_) Get.Add((int[])o);
				return Pop();
			}
			return true;
		}

		private void DrawLinkGet(Graphics g)
		{
			GameView.AddTouch(4);	// first: the list's bar and rows drawn over it take their own taps
			DrawWindow(g, 224, 173, 0, WINDOW_OFFSET_Y, LT("入手"));
			apdat_.DrawBox(g, 10, 24, 203, 131, false);
			scrollList_.DrawScrollBar(g, 215, 25, 130, true, true);
			scrollList_.DrawList(g, 12, 25, 1, 25, 211, 129, DrawGetRow, false, false, true);
			g.SetColor(AppData.COLOR_FONT_BLACK);
			g.DrawString(LT("<0>つ手に入れた！", list_.Count), 112, 158, Graphics.HCENTER);
		}

		private int[] DrawGetRow(Graphics g, int x, int y, object obj, bool select, int index, int touchType = -1, int touchValue = -1)
		{
			int[] get = (int[])obj;
			Get.DrawIcon(g, x + 2, y + 1, get);
			g.SetColor(AppData.COLOR_FONT_BLACK);
			g.DrawString2(Get.DrawIcon(g, 0, 0, get, false), x + 36, y + 8);
			g.SetColor(62, 67, 75);
			g.FillRect(x, y + 31, 199, 1);
			return new[] { 199, 32 };
		}

		// ---- talks one after another (talkList_), value1_ the one shown

		private void InitNewTalk()
		{
			value1_ = 0;
		}

		private bool ProNewTalk()
		{
			Talk.Obj t = talkList_[value1_];
			if (0 < t.wait_) {
				t.wait_--;
				return true;
			}
			t.textLay_.Frame();
			if (canvas_.CheckKeyPulse(1048576)) {
				if (!t.textLay_.IsEnd()) {
					t.textLay_.Flush();
				} else if (++t.textIdx_ < t.textAry_.Length) {
					t.textLay_.SetText(t.textAry_[t.textIdx_]);
				} else if (talkList_.Count <= ++value1_) {
					return Pop();
				}
			}
			return true;
		}

		private void DrawNewTalk(Graphics g)
		{
			Talk.Obj t = talkList_[value1_];
			if (0 < t.wait_) return;
			int width = 224, height = 137;
			apdat_.DrawWindow(g, width, height, 0, WINDOW_OFFSET_Y, LT("会話ウィンドウ"));
			apdat_.resWindow_.DrawSeb(g, 7, 22, 24, t.boxFrame);
			t.textLay_.Draw(g, 19, 31);
			if (t.textLay_.IsEnd()) apdat_.resCom_.DrawSeb(g, width - 12, height - 13, 12);
			string name = string.Empty;
			t.DrawChar(g, width - 24, height - 7, ref name);
			g.SetColor(AppData.COLOR_FONT_BLACK);
			g.DrawString(name, width / 2, height - 22, Graphics.HCENTER);
			GameView.AddTouch(4);
		}

		// ---- the game form's script (camera moves, waits) runs while this stays on top

		private void InitGameFormEvent()
		{
			backAlpha_ = false;
		}

		// Ends with the script, or when the script opened a form, which the game form's next script step follows.
		private bool ProGameFormEvent()
		{
			int forms = formMan_.GetFormsNum();
			if (!apdat_.frmGame_.Script() || formMan_.GetFormsNum() != forms) return Pop();
			return true;
		}

		private void DrawGameFormEvent(Graphics g)
		{
			GameView.AddTouch(4);
		}

		// ---- rank up: the next rank's terms and cost, then the new rank

		private void InitRankUp()
		{
			apdat_.player_.EventFlagOn(Player.FLAG_RANK_PAGE_OPEN);
			apdat_.player_.updateDatasFlag_ = true;
			apdat_.player_.UpdateDatas();
			processStep_ = 0;
		}

		private bool ProRankUp()
		{
			Player player = apdat_.player_;
			if (processStep_ == 1) {
				if (frame_++ == 0) apdat_.PlaySe(24);
				if (20 < frame_ && canvas_.CheckKeyPulse(1048576)) return Pop();
				return true;
			}
			if (canvas_.CheckKeyPulse(1048576) && player.CheckRankUp()) {
				Rank rank = player.rank_;
				player.AddMoney(Player.MONEY_TYPE_OTHER, -rank.requestCost_);
				rank.clear_ = 0;
				foreach (int id in rank.openAchieve_) apdat_.achieveList_[id].find_ = 0;
				player.updateDatasFlag_ = true;
				player.UpdateDatas();
				processStep_ = 1;
				frame_ = 0;
			} else if (apdat_.IsPushSoftLabel(AppData.SOFT_JISSEKI)) {
				return Push(new SubForm(TYPE_ACHIEVE));
			} else if (apdat_.IsPushSoftLabel(3)) {
				return Pop();
			}
			return true;
		}

		private void DrawRankUp(Graphics g)
		{
			Player player = apdat_.player_;
			int rankNo = System.Math.Min(player.rankNum_, apdat_.rankList_.Length) + 1;	// as 全体情報 counts it
			DrawWindow(g, 224, 173, 0, WINDOW_OFFSET_Y, LT("ランクアップ"));
			apdat_.DrawBox(g, 10, 24, 203, 122, false);
			g.SetColor(AppData.COLOR_FONT_BLUE);
			g.DrawString(LT("現在のランク <0>", rankNo), 112, 30, Graphics.HCENTER);
			g.SetColor(AppData.COLOR_FONT_BLACK);
			if (processStep_ == 1) {
				g.DrawString(LT("ランク<0>になりました!!", rankNo), 112, 70, Graphics.HCENTER);
				GameView.AddTouch(4);
				return;
			}
			Rank rank = player.rank_;
			if (rank == null) {
				g.DrawString(LT("最高ランクです"), 112, 70, Graphics.HCENTER);
				return;
			}
			g.DrawString(LT("ランクアップの条件"), 16, 50);
			for (int i = 0; i < rank.GetTermNum(); i++) {
				int y = 68 + i * 18;
				g.SetColor(AppData.COLOR_FONT_BLACK);
				g.DrawString(LT(rank.GetTerm(i)), 20, y);
				g.DrawString(bririlin.unity.util.StringUtil.Replace(rank.GetTermFooter(i), AppData.CommaSeparate(rank.GetTermValue(i))), 150, y, Graphics.RIGHT);
				DrawMark(g, 160, y, rank.CheckTerm(i) ? LT("OK") : LT("NG"), rank.CheckTerm(i));
			}
			bool money = rank.requestCost_ <= player.GetMoney();
			g.SetColor(money ? AppData.COLOR_FONT_BLACK : AppData.COLOR_FONT_RED);
			g.DrawString(LT("費用"), 20, 126);
			g.DrawString(Lib.CommaMoney(rank.requestCost_), 200, 126, Graphics.RIGHT);
			DrawDecideButton(g, LT("ランクアップ"), 112, 150, true, player.CheckRankUp(), true, null);
		}

		// ---- the pumpkin shop: list_ of {item {type, price, id, num}, text}, focus_ the one shown

		private void InitPumpkin()
		{
			list_ = new List<object>();
			foreach (Pumpkin p in apdat_.pumpkinList_) {
				if (!p.IsLineup()) continue;
				foreach (int[] item in p.item_) {
					if (PumpkinHad(item)) continue;
					string text = item[0] <= 2 ? LT("<0>を<1>個でどうだい？") : item[0] == 3 ? LT("<0>はいかがかな？") : LT("<0>の情報はいかがかな？");
					list_.Add(new object[] { item, text });
				}
			}
			processStep_ = 0;
		}

		private bool ProPumpkin()
		{
			if (processStep_ == 0) {
				processStep_ = list_.Count > 0 ? 1 : 2;
				PushEvent(IsHalfDay() ? EventData.EV_PUMPKIN_SPECIAL_GREETING : EventData.EV_PUMPKIN_GREETING);
				return true;
			}
			if (processStep_ == 2) return Pop();
			int n = list_.Count;
			if (canvas_.CheckKeyRepeat(65536)) focus_ = (focus_ + n - 1) % n;
			if (canvas_.CheckKeyRepeat(262144)) focus_ = (focus_ + 1) % n;
			if (canvas_.CheckKeyPulse(1048576)) {
				int[] item = (int[])((object[])list_[focus_])[0];
				int cost = IsHalfDay() ? item[1] / 2 : item[1];
				if (apdat_.player_.GetMoney() < cost) return Push(Player.CreateLowMoneyDialog(0));
				apdat_.player_.AddMoney(Player.MONEY_TYPE_OTHER, -cost);
				Get.Add(PumpkinGet(item));
				apdat_.PlaySe(14);
				PushEvent(EventData.EV_PUMPKIN_BUY);
				if (PumpkinHad(item)) {	// had once for all: off the list
					list_.RemoveAt(focus_);
					if (list_.Count > 0) focus_ %= list_.Count;
					else {
						processStep_ = 2;
						PushEvent(EventData.EV_PUMPKIN_END);
					}
				}
			} else if (apdat_.IsPushSoftLabel(3)) {
				processStep_ = 2;
				PushEvent(EventData.EV_PUMPKIN_END);
			}
			return true;
		}

		// Equipment and a spot's information are had once.
		private static bool PumpkinHad(int[] item)
		{
			return item[0] == 3 ? apdat_.skiList_[item[2]].find_ == 0 : item[0] == 4 && apdat_.spotList_[item[2]].find_ == 0;
		}

		private static int[] PumpkinGet(int[] item)
		{
			int type = item[0];
			if (type == 0) return Get.Harvest(item[2], item[3]);
			if (type == 1) return Get.RallyItem(item[2], item[3]);
			if (type == 2) return Get.MapChip(item[2], item[3]);
			if (type == 3) return Get.Equip(item[2]);
			return Get.Spot(item[2]);
		}
	}
}
