using bririlin.unity.ui;

using ext.util;

namespace data {
//================================================================
/**
 * リフトの種類データ.
 */
public class LiftModel : BaseData {
	public string name_;
	public string explain_;
	public sbyte firstFind_;
	public int type_;
	public int seb_;				// 上りのコマ.
	public int sebU_;				// 下りのコマ.
	public int landingCoverSeb_;	// 乗り場の覆い（-1:なし）.
	public int landingCoverSebU_;
	public int getOffCoverSeb_;		// 降り場の覆い（-1:なし）.
	public int getOffCoverSebU_;
	public int height_;				// 座席の高さ.
	public int carryNum_;			// 一台に乗れる人数.
	public int buildCost_;			// 1 区間の建設費.
	public int buildRunningCost_;	// 1 区間の維持費.
	public int mood_;				// 1 区間の雰囲気.

	public override void DataLoad(StringArrayStream sa)
	{
		id_ = sa.GetInt();
		name_ = sa.GetString();
		explain_ = sa.GetString();
		firstFind_ = sa.GetByte();
		type_ = sa.GetInt();
		seb_ = sa.GetInt();
		sebU_ = sa.GetInt();
		landingCoverSeb_ = sa.GetInt();
		landingCoverSebU_ = sa.GetInt();
		getOffCoverSeb_ = sa.GetInt();
		getOffCoverSebU_ = sa.GetInt();
		height_ = sa.GetInt();
		carryNum_ = sa.GetInt();
		buildCost_ = sa.GetInt();
		buildRunningCost_ = sa.GetInt();
		mood_ = sa.GetInt();
	}

	public override void NewGame()
	{
		base.NewGame();
		find_ = firstFind_;
	}

	//--------------------------------
	/**
	 * 見本の描画（86x59 の枠の中）.
	 */
	public void Draw(Graphics g, int x, int y)
	{
		g.PushClip(x, y, 86, 59);
		apdat_.resLift_.DrawSeb(g, x + 43, y + 59 - height_ / 2, seb_, 0);
		g.PopClip();
	}
} // LiftModel
} // data
