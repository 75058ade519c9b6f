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

	public override void DataLoad(StringArrayStream sa)
	{
		id_ = sa.GetInt();
		name_ = sa.GetString();
		type_ = sa.GetInt();
		seb_ = sa.GetInt();
	}

	public bool IsJump()
	{
		return type_ == TYPE_JUMP;
	}
} // RaceChipModel
} // data
