using bririlin.unity.ui;

using ext.util;

namespace data {
//================================================================
/**
 * 吹き出しデータ.
 */
public class BalloonData : BaseData {
	// 表の行番号.
	public const int LIFT_RIDE = 1;			// リフトに乗る.
	public const int LIFT_RIDE_NOW = 2;		// リフトに乗っている.
	public const int HIKING_WALK = 3;		// ハイキング中.

	private const int FONT = 10;
	private const int PAD = 3;
	private const int TAIL = 5;

	public static bool ENABLE = true;

	public string text_;

	public override void DataLoad(StringArrayStream sa)
	{
		id_ = sa.GetInt();
		text_ = sa.GetString();
	}

	public static void DrawFukidashi(Graphics g, int id, float x, float y, bool under = false)
	{
		DrawFukidashi(g, apdat_.fukidashiList_[id].text_, x, y, under);
	}

	//--------------------------------
	/**
	 * (x,y) を指す吹き出し. 文字は現在の色.
	 * under: 吹き出しを点の下に出す.
	 */
	public static void DrawFukidashi(Graphics g, string text, float x, float y, bool under = false)
	{
		if(!ENABLE)
			return;
		int color = g.GetColor();
		g.PushFont(FONT);
		float w = g.StringWidth(text) + PAD * 2;
		float h = FONT + PAD * 2;
		float left = x - w / 2;
		float top = under ? y + TAIL : y - TAIL - h;
		g.SetColor(255, 255, 255);
		g.FillRect(left, top, w, h);
		for(int i = 0; i < TAIL; i++)
		{
			float ty = under ? y + i : y - i - 1;
			g.FillRect(x - i, ty, i * 2 + 1, 1);
		}
		g.SetColor(color);
		g.DrawString(text, x, top + PAD, Graphics.HCENTER | Graphics.TOP);
		g.PopFont();
	}

	//--------------------------------
	/**
	 * 吹き出しなしの札（白地に color の文字）.
	 */
	public static void DrawPlane(Graphics g, string text, float x, float y, int color, bool frame)
	{
		if(!ENABLE)
			return;
		g.PushFont(FONT);
		float w = g.StringWidth(text) + PAD * 2;
		float h = FONT + PAD * 2;
		g.SetColor(255, 255, 255);
		g.FillRect(x - w / 2, y - h, w, h);
		g.SetColor(color);
		if(frame)
			g.DrawRect(x - w / 2, y - h, w, h);
		g.DrawString(text, x, y - h + PAD, Graphics.HCENTER | Graphics.TOP);
		g.PopFont();
	}

	//--------------------------------
	/**
	 * 白縁つきの文字（現在の色）.
	 */
	public static void DrawString(Graphics g, string text, float x, float y, int anchor, int font)
	{
		if(!ENABLE)
			return;
		int color = g.GetColor();
		g.PushFont(font);
		g.SetColor(255, 255, 255);
		for(int dy = -1; dy <= 1; dy++)
			for(int dx = -1; dx <= 1; dx++)
				if(dx != 0 || dy != 0)
					g.DrawString(text, x + dx, y + dy, anchor);
		g.SetColor(color);
		g.DrawString(text, x, y, anchor);
		g.PopFont();
	}
} // BalloonData
} // data
