using bririlin.unity.ui;

using ext.util;

namespace data {
//================================================================
/**
 * 動物の種類データ.
 */
public class AnimalModel : BaseData {
	public string name_;
	public int seb_;		// resAnimal_ の先頭コマ（RESANIMAL_SEB_〜 を足して使う）.

	public override void DataLoad(StringArrayStream sa)
	{
		id_ = sa.GetInt();
		name_ = sa.GetString();
		seb_ = sa.GetInt();
	}

	public void Draw(Graphics g, int x, int y, int seb, int frame)
	{
		apdat_.resAnimal_.DrawSeb(g, x, y, seb_ + seb, frame);
	}
} // AnimalModel
} // data
