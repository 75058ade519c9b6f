using java.io;

using bririlin.unity.ui;
using bririlin.unity.util;

using ext.util;

namespace data {
//================================================================
/**
 * 発明（研究）データ.
 */
public class Invention : BaseData {
	// スポンサー表 invention_ の列.
	public enum TABLE { INV_RATIO, INV_ITEM }

	// 依頼人の種類.
	public const int CLIENT_SPONSOR = 0;
	public const int CLIENT_EVENT_CHAR = 1;
	public const int CLIENT_CUSTOMER = 2;
	public const int CLIENT_HISYO = 3;

	public string name_;
	public string explain_;
	public sbyte firstFind_;
	public int rank_;				// 必要ランク（-1:なし）.
	public int cost_;				// 費用.
	public int[][] material_;		// 材料[harvestID, num].
	public int time_;				// 研究に掛かる時間(ゲーム内の秒: 1時間 3600).
	public int[][] get_;			// 成果（game.Get 形式）.
	public int clientType_;
	public int clientID_;
	public sbyte infinite_;			// 0:何度でも研究できる.
	public int openEvent_;			// 選択時のイベント（-1:なし）.
	public int[] findTalk_;			// 発見時の会話.
	public int icon_;
	public int exeNum_;				// 完成回数.
	public int exeTime_;			// 研究経過時間（-1:研究していない）.

	public override void DataLoad(StringArrayStream sa)
	{
		id_ = sa.GetInt();
		name_ = sa.GetString();
		explain_ = sa.GetString();
		firstFind_ = sa.GetByte();
		rank_ = sa.GetInt();
		cost_ = sa.GetInt();
		material_ = sa.GetDoubleArray();
		time_ = sa.GetInt();
		get_ = sa.GetDoubleArray();
		clientType_ = sa.GetInt();
		clientID_ = sa.GetInt();
		infinite_ = sa.GetByte();
		openEvent_ = sa.GetInt();
		findTalk_ = sa.GetIntArray();
		icon_ = sa.GetInt();
	}

	public override void NewGame()
	{
		base.NewGame();
		find_ = firstFind_;
		exeNum_ = 0;
		exeTime_ = -1;
	}

	//--------------------------------
	/**
	 * 研究一覧に出すか.
	 */
	public bool IsListup()
	{
		return find_ == 0 && (IsExe() || infinite_ == 0 || exeNum_ <= 0);
	}

	public bool IsExe()
	{
		return 0 <= exeTime_;
	}

	public bool IsComplete()
	{
		return time_ <= exeTime_;
	}

	public int GetExeRatio()
	{
		if(time_ <= 0 || time_ <= exeTime_)
			return 100;
		return exeTime_ * 100 / time_;
	}

	public bool CheckMoney()
	{
		return cost_ <= apdat_.player_.GetMoney();
	}

	public bool CheckRank()
	{
		return rank_ < 0 || rank_ < apdat_.player_.rankNum_;
	}

	public string GetRankText()
	{
		return Language.LT("ランク<0>以上", "" + (rank_ + 2));
	}

	//--------------------------------
	/**
	 * 研究を始められるか（費用・ランク・材料）.
	 */
	public bool CheckExe()
	{
		if(!CheckMoney() || !CheckRank())
			return false;
		for(int i = 0; i < material_.Length; i++)
		{
			if(apdat_.harvestList_[material_[i][0]].GetNum() < material_[i][1])
				return false;
		}
		return true;
	}

	//--------------------------------
	/**
	 * 研究開始：材料と費用を払う.
	 */
	public void StartExe()
	{
		for(int i = 0; i < material_.Length; i++)
		{
			apdat_.harvestList_[material_[i][0]].Add(-material_[i][1]);
		}
		if(0 < cost_)
			apdat_.player_.AddMoney(game.Player.MONEY_TYPE_INVENTION, -cost_);
		exeTime_ = 0;
	}

	// The kinds of get_ (as SubForm.InitInventionComplete gives them) that game.Get shows: {kind, Get type}.
	private static readonly int[][] GET_KINDS = {
		new[] { 10, game.Get.TYPE_MAPCHIP }, new[] { 24, game.Get.TYPE_HARVEST }, new[] { 44, game.Get.TYPE_RALLY_ITEM },
		new[] { 36, game.Get.TYPE_LIFT }, new[] { 9, game.Get.TYPE_EQUIP },
	};

	// A result in game.Get's form {type, id, num}; null for the kinds that are not things (event flags, extensions).
	public static int[] ToGet(int[] par)
	{
		foreach(int[] k in GET_KINDS)
		{
			if(k[0] == par[0])
				return new[] { k[1], par[1], 2 < par.Length ? par[2] : 1 };
		}
		return null;
	}

	public string GetItemName()
	{
		int[] get = ToGet(get_[0]);
		return get == null ? name_ : game.Get.DrawIcon(null, 0, 0, get, false);
	}

	public string GetClientName()
	{
		if(clientType_ == CLIENT_SPONSOR)
			return apdat_.sponsorList_[clientID_].name_;
		if(clientType_ == CLIENT_EVENT_CHAR)
			return apdat_.eventCharList_[clientID_].name_;
		if(clientType_ == CLIENT_CUSTOMER)
			return apdat_.customerList_[clientID_].name_;
		return Hisyo.GetHisyo().name_;	// DrawClient draws the secretary chosen
	}

	//--------------------------------
	/**
	 * 依頼人の描画.
	 */
	public void DrawClient(Graphics g, int x, int y, bool left, bool head)
	{
		if(clientType_ == CLIENT_SPONSOR) {
			if(head)
				apdat_.sponsorList_[clientID_].DrawIconChar(g, x, y);
			else
				apdat_.sponsorList_[clientID_].Draw(g, x, y, left);
		} else if(clientType_ == CLIENT_EVENT_CHAR) {
			if(head)
				apdat_.eventCharList_[clientID_].DrawHead(g, x, y, left);
			else
				apdat_.eventCharList_[clientID_].Draw(g, x, y, left);
		} else if(clientType_ == CLIENT_CUSTOMER) {
			apdat_.customerList_[clientID_].DrawHead(g, x, y);
		} else {
			Hisyo.DrawHead(g, x, y);
		}
	}

	public void DrawIcon(Graphics g, float x, float y)
	{
		apdat_.resWindow_.DrawSeb(g, x, y, main.AppData.RESWINDOW_SEB_INVENTION_ICON, icon_);
	}

	//--------------------------------
	/**
	 * 一覧用：枠つきアイコン（研究中は枠の色を変える）.
	 */
	public void DrawBox(Graphics g, float x, float y)
	{
		g.SetColor(IsExe() ? Graphics.GetColorOfRGB(255, 234, 160) : Graphics.GetColorOfRGB(255, 255, 255));
		g.FillRect(x, y, 28, 28);
		DrawIcon(g, x + 2, y + 2);
	}

	//--------------------------------
	/**
	 * サムネイル：成果の先頭を枠内に描く.
	 */
	public void DrawThumbnail(Graphics g, int x, int y)
	{
		int[] get = ToGet(get_[0]);
		if(get != null && get[0] == game.Get.TYPE_MAPCHIP) {
			apdat_.chipModelList_[get[1]].DrawThumbnail(g, x, y);
			return;
		}
		apdat_.resWindow_.DrawSeb(g, x, y, 22);
		if(get != null)
			game.Get.DrawIcon(g, x + 31, y + 17, get, true);
		else
			DrawIcon(g, x + 31, y + 17);
	}

	public override void Save(OutputStream os)
	{
		base.Save(os);
		StreamUtil.WriteInt(os, exeNum_);
		StreamUtil.WriteInt(os, exeTime_);
	}

	public override void Load(InputStream ism)
	{
		base.Load(ism);
		exeNum_ = StreamUtil.ReadInt(ism);
		exeTime_ = StreamUtil.ReadInt(ism);
	}
} // Invention
} // data
