using ext.util;

namespace data {
//================================================================
/**
 * レースコースのチップデータ.
 */
public class RaceChipModel : BaseData {
	public const int TYPE_ROAD = 0;
	public const int TYPE_JUMP = 1;

	public string name_;
	public int type_;
	public int seb_;		// resRace_ のコマ.
	public int jumpLevel_;	// ジャンプ台のレベル (1:小 2:中 3:大).

	public override void DataLoad(StringArrayStream sa)
	{
		id_ = sa.GetInt();
		name_ = sa.GetString();
		type_ = sa.GetInt();
		seb_ = sa.GetInt();
		jumpLevel_ = sa.GetInt();
	}

	public int GetJumpLevel()
	{
		return jumpLevel_;
	}

	public bool IsJump()
	{
		return type_ == TYPE_JUMP;
	}
} // RaceChipModel
} // data
