using java.io;

using bririlin.unity.util;

using ext.util;

namespace data {
//================================================================
/**
 * 表データの基底.
 * find_ / new_ / newDelete_ は 0 が「はい」.
 */
public abstract class BaseData {
	public static main.AppData apdat_;

	public int id_;
	public sbyte find_;			// 0:発見済み.
	public sbyte new_;			// 0:New マーク表示.
	public sbyte newDelete_;	// 0:閲覧済み（画面を閉じたら New を消す）.

	//--------------------------------
	/**
	 * 表の 1 行を読み込む.
	 */
	public abstract void DataLoad(StringArrayStream sa);

	//--------------------------------
	/**
	 * 新規ゲームの初期化.
	 */
	public virtual void NewGame()
	{
		find_ = 1;
		new_ = 0;
		newDelete_ = 1;
	}

	//--------------------------------
	/**
	 * 最初から見つかっているものは New を出さない.
	 */
	public void FindNewDelete()
	{
		if(find_ == 0)
			new_ = 1;
	}

	public virtual void Save(OutputStream os)
	{
		StreamUtil.WriteByte(os, find_);
		StreamUtil.WriteByte(os, new_);
		StreamUtil.WriteByte(os, newDelete_);
	}

	public virtual void Load(InputStream ism)
	{
		find_ = StreamUtil.ReadByte(ism);
		new_ = StreamUtil.ReadByte(ism);
		newDelete_ = StreamUtil.ReadByte(ism);
	}

	//--------------------------------
	/**
	 * 引き継ぎ情報（既定では引き継ぐものはない）.
	 */
	public virtual void SaveTakeData(OutputStream os)
	{
	}

	public virtual void LoadTakeData(InputStream ism)
	{
	}
} // BaseData
} // data
