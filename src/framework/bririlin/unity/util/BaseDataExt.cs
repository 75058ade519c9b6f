using java.io;

using bririlin.unity.ui;

namespace bririlin.unity.util {
//================================================================
/**
 * 所持数を持つ表データの基底.
 */
public abstract class BaseDataExt : data.BaseData {
	private int num_;

	public abstract string GetName();
	public abstract int GetMaxNum();
	public abstract int GetFirstGetNum();
	public abstract int GetStockIntervalMax();
	public abstract void DrawIcon(Graphics g, float x, float y);

	//--------------------------------
	/**
	 * 枠 (w,h) の中央にアイコンを描画.
	 */
	public virtual void DrawCenter(Graphics g, int x, int y, int w, int h)
	{
		DrawIcon(g, x + (w - ICON_SIZE) / 2, y + (h - ICON_SIZE) / 2);
	}
	private const int ICON_SIZE = 28;

	public int GetNum()
	{
		return num_;
	}

	public bool IsMaxNum()
	{
		return GetMaxNum() <= num_;
	}

	//--------------------------------
	/**
	 * 所持数を増減（0〜最大数）. 手に入れたものは発見済みになる.
	 */
	public void Add(int num)
	{
		if(0 < num)
			find_ = 0;
		num_ += num;
		if(GetMaxNum() < num_)
			num_ = GetMaxNum();
		if(num_ < 0)
			num_ = 0;
	}

	public override void NewGame()
	{
		base.NewGame();
		num_ = 0;
		Add(GetFirstGetNum());
	}

	public override void Save(OutputStream os)
	{
		base.Save(os);
		StreamUtil.WriteInt(os, num_);
	}

	public override void Load(InputStream ism)
	{
		base.Load(ism);
		num_ = StreamUtil.ReadInt(ism);
	}
} // BaseDataExt
} // bririlin.unity.util
