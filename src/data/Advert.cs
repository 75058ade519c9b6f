using java.io;

using bririlin.unity.ui;
using bririlin.unity.util;

using ext.util;

namespace data {
//================================================================
/**
 * 広告データ.
 */
public class Advert : BaseData {
	public const int WEATHER_UP = 120;	// お天気の日の効果(%).

	public string name_;
	public sbyte firstFind_;
	public int cost_;
	public int talk_;			// 実行時の会話.
	public int weather_;		// 効果が上がる天気.
	public int fan_;			// 1 回あたりの集客率(%).
	public int icon_;
	public int exeNum_;			// 実行回数.

	public override void DataLoad(StringArrayStream sa)
	{
		id_ = sa.GetInt();
		name_ = sa.GetString();
		firstFind_ = sa.GetByte();
		cost_ = sa.GetInt();
		talk_ = sa.GetInt();
		weather_ = sa.GetInt();
		fan_ = sa.GetInt();
		icon_ = sa.GetInt();
	}

	public override void NewGame()
	{
		base.NewGame();
		find_ = firstFind_;
		exeNum_ = 0;
	}

	public bool IsWeatherUp()
	{
		return weather_ == apdat_.player_.weather_;
	}

	//--------------------------------
	/**
	 * この広告でお客（ファン）が来るか.
	 * 実行回数ぶん抽選し、天気が合えば効果UP.
	 */
	public bool AddFan()
	{
		if(exeNum_ <= 0)
			return false;
		int ratio = fan_ * exeNum_;
		if(IsWeatherUp())
			ratio = ratio * WEATHER_UP / 100;
		return Lib.Random(100) < ratio;
	}

	public void Draw(Graphics g, float x, float y)
	{
		apdat_.resWindow_.DrawSeb(g, x, y, main.AppData.RESWINDOW_SEB_ADVERT_ICON, icon_);
	}

	public override void Save(OutputStream os)
	{
		base.Save(os);
		StreamUtil.WriteInt(os, exeNum_);
	}

	public override void Load(InputStream ism)
	{
		base.Load(ism);
		exeNum_ = StreamUtil.ReadInt(ism);
	}
} // Advert
} // data
