using java.io;

using bririlin.unity.ui;
using bririlin.unity.util;

using ext.util;

namespace data {
//================================================================
/**
 * 実績データ.
 */
public class Achieve : BaseData {
	private const int SEB_ICON = 61;	// resCom_ のアイコン表.

	public string name_;
	public sbyte firstFind_;
	public int[][] term_;		// 達成条件（EventData.Term 形式）.
	public int point_;			// 実績ポイント.
	public string tips_;		// 秘書のヒント.
	public int iconU_;			// アイコン位置.
	public int iconV_;
	public sbyte clear_;		// 0:達成済み.
	public int[] prize_;		// 達成報酬.

	public override void DataLoad(StringArrayStream sa)
	{
		id_ = sa.GetInt();
		name_ = sa.GetString();
		firstFind_ = sa.GetByte();
		term_ = sa.GetDoubleArray();
		point_ = sa.GetInt();
		tips_ = sa.GetString();
		iconU_ = sa.GetInt();
		iconV_ = sa.GetInt();
		prize_ = sa.GetIntArray();
	}

	public override void NewGame()
	{
		base.NewGame();
		find_ = firstFind_;
		clear_ = 1;
	}

	public string GetName()
	{
		return name_;
	}

	//--------------------------------
	/**
	 * 未達成で、条件を満たしたら true.
	 * val は呼び出し元の確認値（条件は表の term_ のみで判定）.
	 */
	public bool Check(int val)
	{
		if(clear_ == 0 || term_.Length <= 0)
			return false;
		return EventData.Term(term_);
	}

	public void DrawIcon(Graphics g, float x, float y)
	{
		Lib.DrawSebUV(g, apdat_.resCom_, SEB_ICON, x, y, iconU_, iconV_, 0, null);
	}

	public override void Save(OutputStream os)
	{
		base.Save(os);
		StreamUtil.WriteByte(os, clear_);
	}

	public override void Load(InputStream ism)
	{
		base.Load(ism);
		clear_ = StreamUtil.ReadByte(ism);
	}
} // Achieve
} // data
