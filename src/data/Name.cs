using ext.util;

namespace data {
//================================================================
/**
 * 名前データ.
 */
public class Name : BaseData {
	public string name_;

	public override void DataLoad(StringArrayStream sa)
	{
		id_ = sa.GetInt();
		name_ = sa.GetString();
	}
} // Name
} // data
