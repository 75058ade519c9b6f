using bririlin.unity.ui;
using main;

namespace form
{
	// The title screen BootForm hands over to: a new game as the start-game form sets it, the later save of the last save slot, or the high score.
	public class TitleForm : MyFormBase
	{
		private const int BGM_TITLE = AppData.RESSND_BGM_TITLE;
		private const int MENU_NEW = 0;
		private const int MENU_CONTINUE = 1;
		private const int MENU_HI_SCORE = 2;	// the best clear points and money of every game played here (SubForm 70)

		private int select_;
		private int frame_;
		private SubForm start_;	// the start-game form: the resort's name, and after a cleared game its map and mode

		public TitleForm() : base(1)
		{
		}

		public override bool Init()
		{
			base.Init();
			select_ = CanContinue() ? MENU_CONTINUE : MENU_NEW;
			frame_ = 0;
			// ｻｲﾄ: the game pad shows it as its web button (a long press there opens the error report, SpForm)
			SetSoftLabel(11, 0);
			PlayBGM();
			return true;
		}

		public void PlayBGM()
		{
			apdat_.PlayBgm(BGM_TITLE);
		}

		// A game was saved in the current slot, by the player or on leaving it (ゲーム終了 saves to the auto save).
		private bool CanContinue()
		{
			return SaveDate(false) != -1 || SaveDate(true) != -1;
		}

		// The date of the current slot's save (-1 until there is one).
		private int SaveDate(bool auto)
		{
			return apdat_.sysSave_.ints[(auto ? AppData.SYSSAVEI_AUTO1_DATE : AppData.SYSSAVEI_SAVE1_DATE) + apdat_.sysSave_.ints[AppData.SYSSAVEI_CURRENT_SAVE]];
		}

		public override bool Update()
		{
			base.Update();
			frame_ = (frame_ + 1) % int.MaxValue;
			if (start_ != null && formMan_.GetTopForm() == this) {	// it has closed
				SubForm start = start_;
				start_ = null;
				if (start.result_ != RESULT_YES) return true;
				apdat_.NewGame(0, start.text_, true, start.startMode_, start.value1_ != 0, null, start.value2_);
				return formMan_.ChangeCurrentForm(apdat_.frmGame_, false);
			}
			int step = canvas_.CheckKeyRepeat(Canvas.KEY_UP) ? 2 : canvas_.CheckKeyRepeat(Canvas.KEY_DOWN) ? 1 : 0;
			if (step != 0) {
				do select_ = (select_ + step) % 3; while (select_ == MENU_CONTINUE && !CanContinue());
			}
			if (canvas_.CheckKeyPulse(1048576)) {
				return Start(select_);
			}
			if (apdat_.IsPushSoftLabel(11)) Canvas.OpenBrowser(bririlin.common.cfg.Config.URL_SITE);
			return true;
		}

		private bool Start(int menu)
		{
			if (menu == MENU_NEW) {
				start_ = new SubForm(SubForm.TYPE_START_GAME);
				return Push(start_);
			}
			if (menu == MENU_HI_SCORE) return Push(new SubForm(SubForm.TYPE_HI_SCORE));
			apdat_.LoadGame(apdat_.sysSave_.ints[AppData.SYSSAVEI_CURRENT_SAVE], SaveDate(false) <= SaveDate(true));
			return formMan_.ChangeCurrentForm(apdat_.frmGame_, false);
		}

		public override int GetTouchValue(int type, int index)
		{
			return (int)((uint)type & 0xFFFF0000) == 131072 ? select_ : base.GetTouchValue(type, index);
		}

		public override void SetTouchValue(int type, int value)
		{
			if ((int)((uint)type & 0xFFFF0000) != 131072) {
				base.SetTouchValue(type, value);
				return;
			}
			if (value == MENU_CONTINUE && !CanContinue()) return;
			select_ = value;
		}

		public override void Draw(Graphics g)
		{
			base.Draw(g);
			int w = view_.GetGameWidth(), h = view_.GetGameHeight();
			g.SetColor(150, 200, 255);
			g.FillRect(0, 0, w, h);
			g.PushFont(20);
			g.SetColor(255, 255, 255);
			g.DrawString(cfg.MyConfig.APPLICATION_NAME, w / 2, h / 3, Graphics.HCENTER | Graphics.TOP);
			g.PopFont();
			string[] items = { LT("はじめから"), LT("つづきから"), LT("ハイスコア") };
			for (int i = 0; i < items.Length; i++) {
				bool active = i != MENU_CONTINUE || CanContinue();
				DrawSelectBox(g, items[i], w / 2, h / 2 + 20 + i * 30, 140, Graphics.HCENTER, active, i == select_, Drug(131072 | i, active && apdat_.IsTopForm(this) ? 1 : 0, 1));
			}
		}
	}
}
