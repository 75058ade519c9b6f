using ext.util;

namespace data {
//================================================================
/**
 * かぼちゃ屋の品揃え（レベルごと）.
 */
public class Pumpkin : BaseData {
	public sbyte firstFind_;
	public int[][] item_;		// 品物[種類, 価格, ID, 個数].

	public override void DataLoad(StringArrayStream sa)
	{
		id_ = sa.GetInt();
		firstFind_ = sa.GetByte();
		item_ = sa.GetDoubleArray();
	}

	public override void NewGame()
	{
		base.NewGame();
		find_ = firstFind_;
	}

	//--------------------------------
	/**
	 * 店に並ぶか.
	 */
	public bool IsLineup()
	{
		return find_ == 0 && 0 < item_.Length;
	}
} // Pumpkin
} // data
