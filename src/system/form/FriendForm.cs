using bririlin.unity.ui;
using form;
using system.friend.ui;

namespace system.form
{
	// The friend screens: a plain message for each type, closed with the decide or back key (result_ 0 / 1).
	public class FriendForm : MyFormBase
	{
		public const int TYPE_INPUT_NAME = 0;
		public const int TYPE_FRIEND_LIST = 1;
		public const int TYPE_APPLY = 2;
		public const int TYPE_NEW_FRIEND_BONUS1 = 3;
		public const int TYPE_NAME_BACK_INPUT = 4;

		public Friend friend_;
		private readonly int type_;

		public FriendForm(int type) : base(8)
		{
			type_ = type;
		}

		public static FriendForm CreateNameBackInput()
		{
			return new FriendForm(TYPE_NAME_BACK_INPUT);
		}

		public override bool Init()
		{
			base.Init();
			SetSoftLabel(SL_NONE, SL_RIGHT);
			return true;
		}

		public override bool Update()
		{
			base.Update();
			if (canvas_.CheckKeyPulse(1048576)) {
				result_ = 0;
				return Pop();
			}
			if (apdat_.IsPushSoftLabel(3)) {
				result_ = 1;
				return Pop();
			}
			return true;
		}

		public override void Draw(Graphics g)
		{
			base.Draw(g);
			string[] texts = { LT("名前を登録して下さい"), LT("フレンド一覧"), LT("フレンド申請"), LT("新しいフレンドボーナス"), LT("名前を登録して下さい") };
			int[] ret = DrawWindow(g, 200, 120, LT("フレンド"), 6, 6, 30, WNDFLAG_BOX);
			g.SetColor(30, 30, 30);
			g.DrawString(texts[type_], (ret[WNDRET_BOX_LEFT] + ret[WNDRET_BOX_RIGHT]) / 2, ret[WNDRET_BOX_TOP] + 20, Graphics.HCENTER | Graphics.TOP);
			DrawDecideButton(g, LT("了解"), view_.GetGameWidth() / 2, ret[WNDRET_BOX_BOTTOM] + 4, true);
		}
	}
}
