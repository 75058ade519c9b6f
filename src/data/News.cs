using ext.util;

namespace data {
//================================================================
/**
 * ニュースデータ.
 */
public class News : BaseData {
	public string headLine_;
	public string text_;
	public int effect_;		// 演出（EvMessage.NEWS_LIST の番号）.

	public override void DataLoad(StringArrayStream sa)
	{
		id_ = sa.GetInt();
		headLine_ = sa.GetString();
		text_ = sa.GetString();
		effect_ = sa.GetInt();
	}
} // News
} // data
