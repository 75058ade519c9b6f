using bririlin.unity.form;
using bririlin.unity.surface;
using bririlin.unity.ui;
using bririlin.unity.util;

namespace bririlin.unity.io
{
	// The screens of the install bonus hand-over: TYPE_NOT_FOUND tells that the bonus application could not
	// be started and closes on the decide key or a tap; TYPE_WAIT shows while the club application closes,
	// until close_ is set.
	public class InstallForm : FormBase
	{
		public const int TYPE_NOT_FOUND = 1;
		public const int TYPE_WAIT = 2;

		public static volatile bool close_;

		readonly int type_;
		bool tapped_;

		public InstallForm(int type) : base(-1)
		{
			type_ = type;
			close_ = false;
		}

		public override bool Update()
		{
			bool done = type_ == TYPE_WAIT ? close_ : tapped_ || Canvas.GetInstance().CheckKeyPulse(Canvas.KEY_S3);
			if (done) {
				close_ = false;
				return Pop();
			}
			return true;
		}

		public override bool OnTouchEvent(TouchEvent e)
		{
			if (e.type == TouchEvent.CLICK) tapped_ = true;
			return false;
		}

		public override void Draw(Graphics g)
		{
			Canvas c = Canvas.GetInstance();
			string text = type_ == TYPE_WAIT ? Language.LT("通信中") : Language.LT("ボーナスアプリを起動できませんでした");
			g.SetColor(0, 0, 0);
			g.FillRect(0, c.GetHeight() / 2 - 16, c.GetWidth(), 32);
			g.SetColor(255, 255, 255);
			g.DrawString(text, c.GetWidth() / 2, c.GetHeight() / 2, Graphics.HCENTER | Graphics.VCENTER);
		}
	}
}
