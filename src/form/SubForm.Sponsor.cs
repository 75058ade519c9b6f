using System.Collections.Generic;
using bririlin.unity.ui;
using data;
using ext.ui;
using ext.util;
using main;
using surface;

namespace form
{
	// The sponsors: their list and a contract, the contract's start and its end.
	public partial class SubForm
	{
		private void InitSponsor()
		{
			List<object> list = new List<object>();
			foreach (Sponsor s in apdat_.sponsorList_) {
				if (s.find_ == 0) list.Add(s);
			}
			scrollList_ = new ScrollList(list, 4, 32, 1, 0);
			processStep_ = SPONSOR_PRO_LIST;
		}

		private bool ProSponsor()
		{
			if (ExeEvent(EventData.EV_SPONSOR_OPEN)) return true;
			if (processStep_ == SPONSOR_PRO_LIST) {
				scrollList_.Update();
				if (canvas_.CheckKeyPulse(1048576) && scrollList_.list_.Count > 0) {
					processStep_ = SPONSOR_PRO_DETAIL;
				} else if (apdat_.IsPushSoftLabel(3)) {
					return Pop();
				}
				return true;
			}
			int n = scrollList_.list_.Count;
			if (canvas_.CheckKeyRepeat(65536)) scrollList_.select_ = (scrollList_.select_ + n - 1) % n;
			if (canvas_.CheckKeyRepeat(262144)) scrollList_.select_ = (scrollList_.select_ + 1) % n;
			Sponsor sponsor = scrollList_.GetSelectItem<Sponsor>();
			if (canvas_.CheckKeyPulse(1048576) && CanContract(sponsor)) {
				sponsor.Contract();
				apdat_.player_.contractSponsor_.Add(sponsor);
				apdat_.player_.AddMoney(game.Player.MONEY_TYPE_OTHER, sponsor.donations_);
				processStep_ = SPONSOR_PRO_LIST;
				return Push(CreateContractEvent(sponsor));
			}
			if (apdat_.IsPushSoftLabel(3)) {
				scrollList_.ResetCamera();
				processStep_ = SPONSOR_PRO_LIST;
			}
			return true;
		}

		private bool CanContract(Sponsor sponsor)
		{
			return !sponsor.IsContract() && 0 < apdat_.player_.GetPossibleContractNum();
		}

		private void DrawSponsor(Graphics g)
		{
			if (processStep_ == SPONSOR_PRO_LIST) {
				DrawWindow(g, 224, 173, 0, WINDOW_OFFSET_Y, LT("スポンサー"));
				g.SetColor(AppData.COLOR_FONT_BLUE);
				g.DrawString(LT("契約枠 <0>/<1>", apdat_.player_.GetContractNum() + "\t" + (int)apdat_.player_.state_[game.Player.STATE_CONTRACT]), 112, 22, Graphics.HCENTER);
				apdat_.DrawBox(g, 10, 36, 203, 131, false);
				scrollList_.DrawScrollBar(g, 215, 37, 130, true, true);
				scrollList_.DrawList(g, 12, 37, 1, 37, 211, 129, DrawListBox, true, false, true);
				return;
			}
			Sponsor sponsor = scrollList_.GetSelectItem<Sponsor>();
			sponsor.newDelete_ = 0;
			DrawWindow(g, 224, 173, 0, WINDOW_OFFSET_Y, sponsor.name_, scrollList_.select_, scrollList_.list_.Count);
			apdat_.DrawBox(g, 10, 22, 203, 126, false);
			sponsor.Draw(g, 40, 82);
			g.SetColor(AppData.COLOR_FONT_BLACK);
			g.DrawString(LT("契約金"), 80, 28);
			g.DrawString(Lib.CommaMoney(sponsor.donations_), 205, 28, Graphics.RIGHT);
			g.DrawString(LT("契約期間"), 80, 44);
			g.DrawString(LT("<0>ヵ月", sponsor.contractPeriod_), 205, 44, Graphics.RIGHT);
			g.DrawString(LT("友好度"), 80, 60);
			sponsor.DrawMater(g, 130, 62);
			TextLayout.Draw(g, sponsor.explain_, 14, 90, 195, 54, AppData.COLOR_FONT_BLACK, 5, Graphics.LEFT | Graphics.TOP);
			string text = LT("契約する");
			if (sponsor.IsContract()) text = LT("契約中 残り<0>", sponsor.GetRemainingPeriod(false));
			else if (!CanContract(sponsor)) text = LT("契約枠がありません");
			DrawDecideButton(g, text, 112, 152, true, CanContract(sponsor), true, null);
		}

		// ---- a contract made

		private static SubForm CreateContractEvent(Sponsor sponsor)
		{
			SubForm form = new SubForm(TYPE_CONTRACT_EVENT);
			form.sponsor_ = sponsor;
			return form;
		}

		private void InitContractEvent()
		{
		}

		private bool ProContractEvent()
		{
			if (frame_++ == 0) apdat_.PlaySe(24);
			if (20 < frame_ && canvas_.CheckKeyPulse(1048576)) {
				Pop();
				return Push(MakeTalkForm(sponsor_.contractTalk_, data.Talk.TYPE_EVENT_CHAR, sponsor_.eventChar_));
			}
			if (canvas_.CheckKeyPulse(1048576)) frame_ = 20;
			return true;
		}

		private void DrawContractEvent(Graphics g)
		{
			DrawWindow(g, 224, 173, 0, WINDOW_OFFSET_Y, LT("契約成立"));
			apdat_.DrawBox(g, 7, 24, 209, 78, false);
			sponsor_.Draw(g, 112, 96);
			apdat_.DrawBox(g, 7, 106, 209, 63, false);
			g.SetColor(AppData.COLOR_FONT_BLACK);
			g.DrawString(LT("<0>と契約しました", sponsor_.name_), 112, 112, Graphics.HCENTER);
			g.DrawString(LT("契約金 <0>を受け取りました", Lib.CommaMoney(sponsor_.donations_)), 112, 130, Graphics.HCENTER);
			g.DrawString(LT("契約期間 <0>", sponsor_.GetRemainingPeriod(true)), 112, 148, Graphics.HCENTER);
			GameView.AddTouch(4);
		}

		// ---- a contract ended: what it brought (CreateContractEnd)

		private void InitContractEnd()
		{
		}

		private bool ProContractEnd()
		{
			if (frame_++ == 0) apdat_.PlaySe(14);
			if (20 < frame_ && (canvas_.CheckKeyPulse(1048576) || apdat_.IsPushSoftLabel(3))) {
				apdat_.player_.contractSponsor_.Remove(sponsor_);
				return Pop();
			}
			if (canvas_.CheckKeyPulse(1048576)) frame_ = 20;
			return true;
		}

		private void DrawContractEnd(Graphics g)
		{
			DrawWindow(g, 224, 173, 0, WINDOW_OFFSET_Y, LT("契約終了"));
			apdat_.DrawBox(g, 10, 24, 203, 140, false);
			sponsor_.DrawIconChar(g, 16, 30);
			g.SetColor(AppData.COLOR_FONT_BLUE);
			g.DrawString(sponsor_.name_, 50, 32);
			object[][] rows = {
				new object[] { LT("対応したお客"), sponsor_.contractGuestNum_ },
				new object[] { LT("施設の利用"), sponsor_.contractBuildVisit_ },
				new object[] { LT("獲得した評価"), sponsor_.evaluation_ } };
			g.SetColor(AppData.COLOR_FONT_BLACK);
			for (int i = 0; i < rows.Length; i++) {
				g.DrawString((string)rows[i][0], 20, 60 + i * 20);
				g.DrawString(AppData.CommaSeparate((int)rows[i][1]), 200, 60 + i * 20, Graphics.RIGHT);
			}
			g.DrawString(LT("友好度"), 20, 124);
			sponsor_.DrawMater(g, 80, 126);
			g.DrawString(LT("契約期間が終了しました"), 112, 146, Graphics.HCENTER);
			GameView.AddTouch(4);
		}
	}
}
