using bririlin.unity.ui;
using form;

namespace system.form
{
	// Shown while a connection runs on another thread; that thread sets close_ when it ends.
	public class ConnectForm : MyFormBase
	{
		public static volatile bool close_;
		private static int frame_;

		public ConnectForm() : base(9)
		{
			close_ = false;
		}

		public override bool Update()
		{
			base.Update();
			frame_ = (frame_ + 1) % int.MaxValue;
			if (close_) {
				close_ = false;
				return Pop();
			}
			return true;
		}

		public override void Draw(Graphics g)
		{
			base.Draw(g);
			DrawConnect(g);
		}

		public static void DrawConnect(Graphics g)
		{
			int w = view_.GetGameWidth(), h = view_.GetGameHeight();
			g.SetColor(0, 0, 0);
			g.FillRect(w / 2 - 70, h / 2 - 14, 140, 28);
			g.SetColor(255, 255, 255);
			g.DrawString(LT("通信中") + new string('.', frame_ / 5 % 4), w / 2, h / 2 - 6, Graphics.HCENTER | Graphics.TOP);
		}
	}
}
