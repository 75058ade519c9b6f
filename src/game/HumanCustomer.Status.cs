/*
 * Holds a customer's status values and the queries and adjustments built on them: stamina, hunger,
 * water, throbbing, money, equipment-derived parameters, and the building, room, lift and hiking
 * slots the customer has claimed on the map. Parameter reads go through paramCache_; Init sets its
 * first three entries to -1, and GetParam fills an entry on first use. A claim is recorded on both
 * sides. The customer keeps grid coordinates and slot indices, while the building's visitHuman_,
 * bedRoomBag_ and locker_ arrays or a lift's humans_ list hold the reference back. The Clear
 * methods release the map side before resetting the fields to -1. ForceGoHome and BuildMoveCancel
 * chain those clears before queuing the commands that walk the customer away.
 */
using UnityEngine;
using System.Collections.Generic;

namespace game {
	public partial class HumanCustomer : HumanBase {
		/// <summary>
		/// Passed to Init and kept in type_.
		/// </summary>
		public const int TYPE_CUSTOMER = 0;		// 一般のお客さん
		public const int TYPE_INSTRUCTOR = 1;	// スキー教室

		/// <summary>
		/// GetPhysicalMax multiplies the model's parameter 0 by this value; a parameter of 4 gives
		/// a maximum stamina of 1000.
		/// </summary>
		public const int PHYSICAL_MUL = 250;	// 測量体力の乗算値

		// お客さんの移動速度の絶対限界値
		private const float MAX_SPEED = 6.0f;

		/// <summary>
		/// Each locker value is a distinct power of two, so several can be combined in one int.
		/// </summary>
		private const int LOCKER_BAG_IN = 1;
		private const int LOCKER_DRESS = 2;
		private const int LOCKER_TAKE_OFF = 4;
		private const int LOCKER_BAG_OUT = 8;
		private const int LOCKER_RUCK_EQUIP = 16;
		private const int LOCKER_RUCK_OUT = 32;

		/// <summary>
		/// ForceGoHome counts a congestion departure in the player's count_[4]; the normal type
		/// only calls GoHome.
		/// </summary>
		private const int GO_HOME_TYPE_NORMAL = 0;
		private const int GO_HOME_TYPE_CONGESTION = 1;

		// リフト待機状態
		public const int LIFT_STATE_NONE = 0;	// 特に移動関係では無い
		/// <summary>
		/// Stored in liftState_; ClearLiftState puts it back to LIFT_STATE_NONE.
		/// </summary>
		public const int LIFT_STATE_QUEUE = 1;	// リフト待機中(整列)
		public const int LIFT_STATE_RIDE_WAIT = 2;	// リフト待機中(整列終了、リフトとの共有待ち）
		public const int LIFT_STATE_RIDE = 3;	// リフトに乗っている中

		// 状態番号定義
		public const int STATE_NORMAL = 0;		// 通常状態
		public const int STATE_PLAY_SKI = 1;	// 滑走状態

		private const int CONGESTION_COUNT = 1000;	// 混雑行動に移動する時間


		/// <summary>
		/// GetClassLevel measures two summed parameters against EXP_DIV * 6, which is 600.
		/// </summary>
		public const int EXP_DIV = 100;

		// （滑走時）リフト待機中
		public const int SCR_LIFTS_QUEUE = 100;
		// リフト状態チェック
		public const int SCR_LIFT_STATE = 101;
		// リフトを降りる
		public const int SCR_GET_OFF_LIFT = 102;
		// リフトから降りて滑走を開始する
		public const int SCR_SKI_START = 103;
		// トリック開始
		public const int SCR_SKI_TRICK = 104;
		// 滑走準備
		public const int SCR_PLAY_SKI_PREPARATION = 106;
		// 施設へ移動(滑走準備)
		public const int SCR_GO_SKI_PREPARATION_BUILD = 107;
		// 施設に並ぶ計算
		public const int SCR_VISIT_BUILD_QUEUE = 108;
		// 施設来訪
		public const int SCR_VISIT_BUILD = 109;
		// チェックイン設定
		public const int SCR_CHECK_IN = 110;
		// 室内着脱
		public const int SCR_TAKE_OFF = 111;
		// 水に入る
		public const int SCR_IN_WATER = 112;
		// ロビー(棒倒し地点)に戻る
		public const int SCR_GO_LOBBY = 113;
		// サブスクリプト
		public const int SCR_SUB_SCRIPT = 114;
		// 衣装脱ぎ
		public const int SCR_TAKE_OFF_WEAR = 115;
		// 施設へ移動(一般)
		public const int SCR_GO_BUILD = 116;
		// リフトに乗っている状態(描画のみ)
		public const int SCR_LIFT_RIDE = 117;
		// デバッグ用
		public const int SCR_VISITING = 118;
		// 興味増加
		public const int SCR_ADD_INTEREST = 119;
		// 経験値増加
		public const int SCR_GET_EXP = 120;
		// 滑走終了
		public const int SCR_SKI_END = 121;
		// インストラクター待機
		public const int SCR_INSTRUCTOR_WAIT = 122;
		// 着to持ち
		public const int SCR_EQUIP_DRESS = 123;
		// スクールミーティング
		public const int SCR_SCHOOL_MEETING = 124;
		// スクール教室で待機する(インストラクター用) 
		public const int SCR_SCHOOL_WAIT = 125;
		// スクリプト一括
		public const int SCR_BREAK = 126;
		// ハイキング準備
		public const int SCR_HIKING_PREPARATION = 127;
		// ハイキング待機
		public const int SCR_GO_HIKING_WAIT = 128;
		// ハイキング開始
		public const int SCR_LETS_HIKING = 129;
		// ハイキング収穫物取得
		public const int SCR_GET_CUSTOMER_HARVEST = 130;
		// ハイキング用リュック装備
		public const int SCR_EQUIP_RUCK = 131;

		// リフト行列移動間隔
		public const int LIFTS_QUEUE_STEP = 1;

		// 宿舎行動タイプ
		private const int BED_ROOM_CHECKIN = 0;
		private const int BED_ROOM_SLEEP = 1;
		private const int BED_ROOM_GO_HOME = 2;

		// サブスクリプトの戻り値
		private const int SUB_SCRIPT_RETURN = 0;		// サブスクリプト出入口に戻る
		private const int SUB_SCRIPT_CONTINUE = 1;	// そのまま
		private const int SUB_SCRIPT_END = 2;	// サブスクリプト終了

		//====================================================================================================
		// データ系
		//====================================================================================================
		public sbyte hikingDevelop_ = 1;
		// ハイキング状態(密林 or スペシャル)
		public int hikingModelID_ = -1;
		// ハイキング対象施設ID（管理情報）
		public int hikingAx_ = -1;
		// ハイキング対象施設列（管理情報）
		public int hikingAy_ = -1;
		// ハイキング対象施設行（管理情報）
		public List<int> hikingGetHarvest_ = new List<int>();
		// ハイキングで手に入れた植物のID一覧

		public sbyte equipRuck_ = 1;
		//ハイキング用のリュック装備状況（管理情報）

		// 使用タイプ
		public int type_;
		public List<HumanCustomer> group_;
		// ハイキング終了時間
		public int hikingCount_ = 0;
		// リフトの移動で絶対に保障する移動速度
		public bool liftRideSpeed_;
		private int equipFrame_;

		public List<int[]> passingPiste_ = new List<int[]>();
		// ◇デバッグ用
		public int physical_;
		// 体力
		public int money_;
		// お金
		public int hungry_;
		// 空腹
		public int water_;
		// 水分
		public int throbbing_;
		// 痛みフラグ

		public int modelID_;
		// お客さんモデル参照用
		public sbyte rentalSeasonWinter_;
		public int groupID_;
		public bool lodging_;
		public bool reserve_;
		public bool ticket_;
		public int skiAngle_;
		public float skiSpeed_;
		public float turnStartSpeed_;
		/// <summary>
		/// ClearLiftState resets this to -1.
		/// </summary>
		public int liftQueueIndex_;
		public int liftState_;
		/// <summary>
		/// -1 while idle; AddKirameki sets it to 0 whenever the running total crosses a multiple of
		/// 500.
		/// </summary>
		private int kiramekiFrame_ = -1;
		/// <summary>
		/// Set to 0 by AddKirameki when the total reaches the model's maximum and a research point
		/// is granted.
		/// </summary>
		private int kiramekiGetFrame_ = -1;
		private data.Food currentFood_;

		/// <summary>
		/// A non-negative entry is returned as is by GetParam. Code that changes equip_ or
		/// wearEquip_ must set the entry back to -1 for the value to be recomputed.
		/// </summary>
		public int[] paramCache_ = new int[data.Ski.PARAM_LIST.Length];

		// 防寒具
		private int coldDamage_;
		private int coldHeight_;
		private int coldGuard_;

		/// <summary>
		/// One ski list index per equipment type, with -1 marking an empty slot; Init fills every
		/// slot with -1.
		/// </summary>
		public int[] equip_ = new int[data.Ski.TYPE_LIST.Length];
		/// <summary>
		/// Equipment only affects GetParam, GetColdGuard and GetStyle while this is 0.
		/// </summary>
		public sbyte wearEquip_ = 1;
		/// <summary>
		/// IsSwimsuit always answers false while this is 1.
		/// </summary>
		public sbyte nudeFlag_ = 1;

		// ◇デバッグ用
		private List<int[]> splash_ = new List<int[]>();

		public sbyte inWater_ = 1;
		/// <summary>
		/// -1 means no bag. Init picks a random frame for customers interested in skiing, and
		/// ClearBedRoom takes the bag back from the room or locker.
		/// </summary>
		public int bag_ = -1;
		public List<int> food_ = new List<int>();
		public List<int> goods_ = new List<int>();
		/// <summary>
		/// buildID_, buildAx_, buildAy_, the queue fields and visitBuildIndex_ describe one claimed
		/// building; ClearVisitBuild resets them all to -1.
		/// </summary>
		public int buildID_ = -1;
		public int buildAx_ = -1;
		public game.map.Building school_;
		public int buildAy_ = -1;
		public int buildQueueIndex_ = -1;
		public int buildQueueDir_ = -1;
		/// <summary>
		/// Slot this customer holds in the target building's visitHuman_ array.
		/// </summary>
		public int visitBuildIndex_ = -1;
		public bool playSkiInterest_;
		public List<int[]> visitBuildHistory_ = new List<int[]>();
		/// <summary>
		/// roomID_, roomAx_, roomAy_ and roomBedIndex_ describe the claimed bed; ClearBedRoom
		/// releases it and resets all four to -1.
		/// </summary>
		public int roomID_ = -1;
		public int roomAx_ = -1;
		public int roomAy_ = -1;
		public int roomBedIndex_ = -1;
		public int futonColor_;
		public int bedRoomInterest_;
		private int playSkiCount_ = 2;
		public int sleepCount_;
		public int visitMonth_;
		public List<FootPrints> footprints_ = new List<FootPrints>();
		public List<TrickNode> skiNode_ = new List<TrickNode>();
		public List<int[]> trickEndChip_ = new List<int[]>();
		public List<LiftInfo> liftInfo_ = new List<LiftInfo>();
		int[] buildEndPos_;
		static int[] getQueuePositionTmp_ = new int[2];
		/// <summary>
		/// BuildMoveCancel empties this along with the main script.
		/// </summary>
		public ext.util.CacheArray<int[]> subScript_ = new ext.util.CacheArray<int[]>();
		// 表示系
		public ExpMulObj expMulObj_;
		public static int[][] VISIT_QUEUE_OFFSET = new int[][] {
			new int[]{ 0, -1 },	// 1マス幅
		};
		public System.Exception exception_;
		private JumpEvent jumpEvent_;
		private int kiramekiTest_;
		private int pokoExpTest_;
		private int damageTest_;
		public static int[][] HIKING_AREA = new int[][]
		{
			new int[]{ -2, 0 },
			new int[]{ -1, 0 },
			new int[]{  0, 0 },
			new int[]{  0, -1 },
			new int[]{  0, -2 },
		}; 
		static int[] GetSkiTrickExpTmp_ = new int[3];

		/// <summary>
		/// Runs no Init, so the -1 markers in paramCache_ and equip_ and the starting status values
		/// are not set here.
		/// </summary>
		public HumanCustomer() : base() {

		}

		/// <summary>
		/// Init needs customer.id_ to be valid, because every maximum it reads comes through
		/// GetModel.
		/// </summary>
		public HumanCustomer(data.Customer customer, int type = TYPE_CUSTOMER) {
			Init(customer, type);
		}

		//====================================================================================================
		// ハイキング
		//====================================================================================================
		public void ClearHiking()
		{
			// Points the hiking target back at the building branch (hikingDevelop_ 1) with no
			// model or cell. A new harvest list replaces the old one, so a reference taken earlier
			// keeps its contents.
			hikingDevelop_ = 1;
			hikingModelID_ = -1;
			hikingAx_ = -1;
			hikingAy_ = -1;
			hikingGetHarvest_ = new List<int>();
		}

		//お客さんが入るハイキングマス情報を返す
		public game.map.MapChip GetHikingChip()
		{
			// With the cleared coordinates of -1 this bounds check fails, so an unset target
			// yields null.
			if (!ext.util.Lib.CheckLength(map_.mapchips_, hikingAx_, hikingAy_)) return null;

			game.map.MapChip chip = map_.mapchips_[hikingAy_][hikingAx_];
			if (chip == null) return null;

			// hikingDevelop_ 0 accepts any cell that carries a develop_ area; any other value
			// needs a Building whose model id equals hikingModelID_.
			if (hikingDevelop_ == 0)
			{
				if (chip.develop_ == null) return null;
			}
			else
			{
				if (chip.building_ == null) return null;
				if (!(chip.building_ is game.map.Building)) return null; 

				game.map.Building building = (game.map.Building)chip.building_;

				// If the building on the cell was replaced by another model, the stale target
				// resolves to null.
				if (building.GetModel().id_ != hikingModelID_) return null;
			}

			return chip;
		}

		//お客さんが探していたハイキングマス情報を[株内ID, 探索率]で返す
		public List<int[]> GetHikingInfo()
		{
			game.map.MapChip chip = GetHikingChip();
			List<int[]> ret = new List<int[]>();
			// An invalid target gives an empty list rather than null, so callers can loop over the
			// result directly.
			if (chip == null) return ret;

			if (hikingDevelop_ == 0)
			{
				// hikingModelID_ indexes developArea_ in this branch but chipModelList_ in the
				// other, so the same field holds ids from two different tables depending on
				// hikingDevelop_.
				data.DevelopArea model = ScriptObjectBase.apdat_.developArea_[hikingModelID_];
				int[][] customer = model.customer_[ScriptObjectBase.apdat_.GetSeason()];

				for (int i = 0; i < customer.Length; i++)
				{
					ret.Add(new int[] { customer[i][0], customer[i][1] });
				}
			}
			else
			{
				data.ChipModel model = ScriptObjectBase.apdat_.chipModelList_[hikingModelID_];

				for (int i = 0; i < model.productHarvest_.Count; i++)
				{
					data.Harvest h = model.productHarvest_[i];
					ret.Add(new int[] { h.id_, h.GetHikingRatio() });
				}
			}

			return ret;
		}

		private void ReturnHiking()
		{
			// Only directions 1 and 2 of DIR_LIST are tried, in that order. The first neighbour
			// that passes becomes a single step out before the route back.
			int[] dirs = new int[]{ 1, 2 };
			game.map.MapChip enter_chip = GetUnderChip();
			if (enter_chip != null)
			{
				game.map.MapChip nextChip = null;
				for (int i = 0;i < dirs.Length;i++) {
					int ax = enter_chip.ax_ + ext.util.Lib.DIR_LIST[dirs[i]][0];
					int ay = enter_chip.ay_ + ext.util.Lib.DIR_LIST[dirs[i]][1];
					game.map.MapChip chip = map_.GetMapChip(ax, ay);
					if (chip == null) continue;

					// (dirs[i] + 2) % 4 is the reverse of the step, so 1 checks entry 3 and 2
					// checks entry 0 of the neighbour's layer-1 route costs. A negative cost
					// rejects that neighbour.
					if (chip.neighborRouteCost_[1][(dirs[i] + 2) % 4] < 0) continue;
					nextChip = chip;
					break;
				}
				if (nextChip != null)
				{
					int[] target = map_.GetCellCenter(nextChip.ax_, nextChip.ay_);
					AddCommandMove(target);
				}
			}

			AddCommandMoveRoute(map_.GetNearEntrance(x_, y_, true));	// 出入口（hiking_area）まで戻る

			// Queued after the moves, then the walk to the preparation building with the arguments
			// 3 and 32.
			AddCommandGetCustomerHarvest();
			AddCommandGoSkiPreparationBuild(3, 32);
		}
		//====================================================================================================
		// 表示系
		//====================================================================================================
		private void AddExpMul(int[] scr, int scrType, int add, bool lost = false)
		{
			// Instructors (school_ set) get no change and no display object.
			if (school_ != null)
				return;

			// rank / 0.5 doubles the rank, so rank 1 gives a multiplier of 3 and turns an add of
			// 10 into 30.
			float multiply = 1.0f + (float)(map_.GetElevationRank(y_)/0.5f);
			add = (int)(add * multiply);
			// A loss always resets the value to 100. The display object is created only when the
			// value was above 100, and is cleared otherwise.
			if (lost)
			{
				if (scr[scrType] <= 100)
				{
					expMulObj_ = null;
				}
				else
				{
					expMulObj_ = new ExpMulObj();
					expMulObj_.oldValue_ = scr[scrType];
					expMulObj_.value_ = scr[scrType]+add;
					expMulObj_.lost_ = true;
				}
				scr[scrType] = 100;
			}
			else
			{
				// A gain records the old and new value for display and adds the scaled amount.
				expMulObj_ = new ExpMulObj();
				expMulObj_.oldValue_ = scr[scrType];
				expMulObj_.value_ = scr[scrType]+add;
				expMulObj_.lost_ = false;

				scr[scrType] += add;
			}
		}

		//====================================================================================================
		// スキルポイントかひらめき取得
		//====================================================================================================
		private void AddKirameki(int value) {
			// Instructors do not collect kirameki.
			if (school_ != null)
				return;

			data.Customer custo = GetModel();
			// Integer division by 500 finds the bucket. For example, 480 plus 40 moves from bucket
			// 0 to bucket 1 and restarts kiramekiFrame_.
			int oldRatio = custo.kirameki_ / 500;
			int newRatio = (custo.kirameki_ + value) / 500;
		
			if( oldRatio < newRatio )
				kiramekiFrame_ = 0;

			custo.kirameki_ += value;

			// Reaching the model maximum resets the total to 0 and grants one research point;
			// anything beyond the maximum is dropped.
			if( custo.GetKiramekiMax() <= custo.kirameki_ ){
				custo.kirameki_ = 0;
				ScriptObjectBase.apdat_.player_.AddResearchPoint(1);
				kiramekiGetFrame_ = 0;
			}
		}

		/**
		 * レベルが最小0〜最大3返る、適正値以下だと低くなって行きます
		 * @return
		 */
		public int GetClassLevel()
		{
			// Reads the model's own parameters 1 and 0 through custom.GetParam, so worn equipment
			// does not count here.
			data.Customer custom = GetModel();

			int paramA = custom.GetParam(1);
			int paramB = custom.GetParam(0);
			int param = paramA + paramB;
			int ratio = ext.util.Lib.GetRatio(param, HumanCustomer.EXP_DIV * 6);
			int level = 0;
			// Thresholds are checked from the top, so a ratio of 60 gives level 2 and anything
			// below 25 gives 0.
			if (ratio >= 80) {
				level = 3;
			}
			else if (ratio >= 50) {
				level = 2;
			}
			else if (ratio >= 25) {
				level = 1;
			}
			return level;
		}

		/**
		 * 手持ちにレンタルを持っていないか
		 * @return
		 */
		public bool IsEquipRental()
		{
			// Returns true as soon as any slot holds something other than -1.
			for (int i = 0;i < equip_.Length;i++) {
				if (equip_[i] != -1) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// True for an instructor (school_ set) and for a student whose visited building has an
		/// instructor.
		/// </summary>
		public bool IsSchoolPlay() {
			return (school_ != null || IsStudent());
		}

		public bool IsStudent()
		{
			return GetInstructor() != null;
		}

		public HumanCustomer GetInstructor() {
			// GetVisitBuildChip only returns chips whose building_ is a Building, so the cast
			// cannot fail.
			game.map.MapChip chip = GetVisitBuildChip();
			if (chip == null) return null;

			game.map.Building building = (game.map.Building)chip.building_;
			return building.instructor_;
		}

		public int GetInstructorLv() {
			data.ChipModel model = null;
			// A student uses its instructor's school. Each school dimension larger than 1 adds a
			// level, so a 2×1 school gives 1 and a 2×2 school gives 2; with no school the result
			// is 0.
			if (school_ != null) {
				model = school_.GetModel();
			}
			else if (IsStudent()) {
				HumanCustomer instructor = GetInstructor();
				model = instructor.school_.GetModel();
			}
			if (model == null) return 0;

			int level = 0;
			if (1 < model.width_) level++;
			if (1 < model.height_) level++;

			return level;
		}

		public int GetSkillRank() {
			return GetClassLevel();
		}

		public override float GetMoveSpeed()
		{
			// While liftRideSpeed_ is set, the lift's speed overrides the walking speed; without a
			// queued lift the normal rules apply.
			if (liftRideSpeed_) {
				game.map.LiftSet lifts = GetQueueLifts();
				if (lifts != null) {
					return lifts.GetSpeed();
				}
			}

			// フィバー状態なら2.0倍
			if( ScriptObjectBase.apdat_.player_.IsFever() ) 
				return DEFAULT_SPEED * 2.0f;
			else
				return DEFAULT_SPEED;
		}

		public void UseMoney(int money, bool effect = true) {
			// Passes the full amount to the player, then subtracts it from money_ and clamps
			// money_ at 0.
			ScriptObjectBase.apdat_.player_.AddMoney(0, money);
			money_ -= money;
			if (money_ < 0) money_ = 0;

			// The effect appears 32 units above the draw position.
			if (effect) ScriptObjectBase.apdat_.AddMoneyEffect(drawX_, drawY_ - 32, money);
		}

		//====================================================================================================
		public int GetPhysicalMax() {
			data.Customer custo = GetModel();
			return custo.GetParam(0) * PHYSICAL_MUL;
		}

		public int GetPhysicalRatio() {
			return ext.util.Lib.GetRatio(physical_, GetPhysicalMax());
		}

		public void SubPhysical(int sub) {
			// A negative amount is ignored rather than treated as healing.
			if (sub < 0) return;

			// 体力を減らす
			physical_ -= sub;

			int max = GetPhysicalMax();
			// Integer percentage: 900 of a 1000 maximum gives 90, which is below 95 and allows a
			// recovery roll.
			int ratio = physical_ * 100 / max;

			// 体力が一定以下になったらたまに回復する
			if (ratio < 95) {
				bool isRecover = false;
				// Random(101) below 50 draws on water, otherwise on hunger. The chosen stock must
				// be positive and loses 5, clamped at 0; the other stock is not tried if the
				// chosen one is empty.
				if (ext.util.Lib.Random(101) < 50) {
					if (0 < water_) {
						isRecover = true;
						water_ -= 5;
						if (water_ < 0) water_ = 0;
					}
				}
				else {
					if (0 < hungry_) {
						isRecover = true;
						hungry_ -= 5;
						if (hungry_ < 0) hungry_ = 0;
					}
				}

				if (isRecover) {
					// Recovery restores 5 percent of the maximum, capped at the maximum, so a 1000
					// maximum heals 50.
					int heal = 5 * max / 100;
					physical_ += heal;
					if (max < physical_) physical_ = max;
				}
			}

			if (physical_ < 0) physical_ = 0;
		}

		public bool IsPhysicalZero() {
			// Customers in school play never count as exhausted. Otherwise stamina, water and
			// hunger must all be at or below zero.
			if (this.IsSchoolPlay()) return false;

			if (physical_ <= 0 && water_ <= 0 && hungry_ <= 0) return true;

			return false;
		}

		public bool IsFewPhysical() {
			// Low when either water or hunger is at or below 50 percent.
			return (GetWaterRatio() <= 50 || GetHungryRatio() <= 50);
		}

		//====================================================================================================
		public int GetMoneyMax() {
			return GetModel().GetMoneyMax();
		}

		//====================================================================================================
		public int GetHungryMax() {
			return 100;
		}

		public int GetHungryRatio() {
			return ext.util.Lib.GetRatio(hungry_, GetHungryMax());
		}

		//====================================================================================================
		public int GetWaterMax() {
			return 100;
		}

		public int GetWaterRatio() {
			return ext.util.Lib.GetRatio(water_, GetWaterMax());
		}

		private void FoodHeal(data.Food food, game.map.Building build) {
			data.ChipModel model = build.GetModel();
			bool chair = false;
			// Only a model with type_ 7 and buildHotelType_ 16 sets chair, so food bought anywhere
			// else heals at half strength.
			if (model.type_ == 7 && model.buildHotelType_ == 16) {
				chair = true;
			}
			Heal(food.param_, chair);
		}

		private void BuildHeal(game.map.Building build) {
			data.ChipModel model = build.GetModel();
			// Building services always heal at full strength.
			Heal(model.shopParam_, true);
		}

		private void Heal(int[] heal, bool chair = true) {
			// Slots run in the order stamina, hunger, water, throbbing. The first heal.Length
			// entries of heal apply to them in that order, and the results are copied back into
			// the fields afterwards.
			int[][] @params = new int[][]{
				new int[]{ physical_, GetPhysicalMax() },
				new int[]{ hungry_, GetHungryMax() },
				new int[]{ water_, GetWaterMax() },
				new int[]{ throbbing_ }
			};

			for (int i = 0;i < heal.Length;i++) {
				int h = heal[i];
				int[] p = @params[i];
				if (i == 3) {
					int heal2 = h;
					// Throbbing takes the raw amount and has no upper cap. A positive amount is
					// halved without a chair; negative amounts are not halved, and the result is
					// clamped at 0.
					if (0 < heal2 && chair == false) heal2 /= 2;
					p[0] += heal2;
					if (p[0] < 0) p[0] = 0;
				}
				else {
					int max = p[1];
					// The other three take a percentage of their maximum. With a 1000 maximum and
					// a heal of 20 the gain is 200, or 100 without a chair, capped at the maximum.
					int heal2 = max * h / 100;
					if (0 < heal2 && chair == false) heal2 /= 2;
					p[0] += heal2;
					if (max < p[0]) p[0] = max;
					if (p[0] < 0) p[0] = 0;
				}
			}

			physical_ = @params[0][0];
			hungry_ = @params[1][0];
			water_ = @params[2][0];
			throbbing_ = @params[3][0];
		}

		/**
		 * お客さんの移動速度の最高値を取得
		 * @return
		 */
		public float GetSpeedMax() {
			int param = GetParam(1);
			if (this.IsSchoolPlay()) {
				// School play replaces parameter 1 with 150 per instructor level plus one; level 2
				// gives 450.
				param = 150 * (GetInstructorLv() + 1);
			}
			// Graph.Easing receives the range 3.0 to MAX_SPEED, the span 800 and the parameter.
			return bririlin.unity.graph.Graph.Easing(3.0f, MAX_SPEED, 800.0f, param, 0f);
		}

		/**
		 * お客さんの移動速度の加速度を取得
		 * @return
		 */
		public float GetAccelSpeed() {
			int param = GetParam(1);
			if (this.IsSchoolPlay()) {
				param = 150 * (GetInstructorLv() + 1);
			}
			// Uses the same parameter choice as GetSpeedMax, with the range 0.05 to 0.1 and the
			// span 999.
			return bririlin.unity.graph.Graph.Easing(0.05f, 0.1f, 999.0f, param, 0f);
		}

		public int GetColdGuard() {
			int cold = 0;
			// Adds parameter 0 of every filled equipment slot, only while the equipment is worn,
			// and clamps the sum at 0.
			if (wearEquip_ == 0) {
				for (int i = 0;i < equip_.Length;i++) {
					if (equip_[i] < 0) continue;
					data.Ski ski = ScriptObjectBase.apdat_.skiList_[equip_[i]];
					cold += ski.GetParam(0);
				}
			}
			if (cold < 0) cold = 0;

			return cold;
		}

		public int GetParam(int type) {
			// Returns the cached value whenever the entry is non-negative.
			if (0 <= paramCache_[type]) return paramCache_[type];

			data.Customer custo = GetModel();
			int param = custo.GetParam(type);

			// Worn equipment adds each item's parameter of the same type to the model value. The
			// sum is clamped at 0 and then cached.
			if (wearEquip_ == 0) {
				for (int i = 0;i < equip_.Length;i++) {
					if (equip_[i] < 0) continue;
					data.Ski ski = ScriptObjectBase.apdat_.skiList_[equip_[i]];
					param += ski.GetParam(type);
				}
			}
			if (param < 0) param = 0;

			paramCache_[type] = param;

			return param;
		}

		public int GetStyle() {
			if (wearEquip_ == 0) {
				// Slots 0, 1 and 2 are checked in that order, so the first filled one decides the
				// style; nothing worn gives -1.
				if (equip_[0] != -1) return 0;
				if (equip_[1] != -1) return 1;
				if (equip_[2] != -1) return 2;
			}

			return -1;
		}

		public bool IsSwimsuit() {
			// True only when nudeFlag_ is not 1 and the customer stands on a Building whose model
			// reports IsPool.
			if (nudeFlag_ == 1) return false;

			game.map.MapChip chip = GetUnderChip();
			if (chip == null) return false;
			if (!(chip.building_ is game.map.Building)) return false;

			game.map.Building building = (game.map.Building)chip.building_;
			return building.GetModel().IsPool();
		}

		// ホテルの部屋に入る
		public void SetRoomInfo(int modelID, int ax, int ay) {
			// Leaves roomBedIndex_ unchanged; it is set elsewhere.
			roomID_ = modelID;
			roomAx_ = ax;
			roomAy_ = ay;
		}

		// ホテルの部屋に置いてある自分の荷物を削除する
		public void ClearBedRoom() {
			// The map side is released only when map_ is set, the cell is in range and it holds a
			// Building. The fields are reset in every case.
			if (map_ != null) {
				if (ext.util.Lib.CheckLength(map_.mapchips_, roomAx_, roomAy_)) {
					game.map.MapChip chip = map_.mapchips_[roomAy_][roomAx_];
					if (chip.building_ is game.map.Building) {
						game.map.Building building = (game.map.Building)chip.building_;
						if (ext.util.Lib.CheckLength(building.visitHuman_, roomBedIndex_)) {
							building.visitHuman_[roomBedIndex_] = null;
						}
						if (ext.util.Lib.CheckLength(building.bedRoomBag_, roomBedIndex_)) {
							// The bag comes back from bedRoomBag_ first. A locker entry other than
							// -1 then overrides it, so bag_ can end as -1 if neither held one.
							bag_ = building.bedRoomBag_[roomBedIndex_];
							building.bedRoomBag_[roomBedIndex_] = -1;
						}
						if (ext.util.Lib.CheckLength(building.locker_, roomBedIndex_)) {
							if (building.locker_[roomBedIndex_][0] != -1) {
								bag_ = building.locker_[roomBedIndex_][0];
							}
							// The locker slot is emptied and its second and third entries are set
							// back to 1.
							building.locker_[roomBedIndex_][0] = -1;
							building.locker_[roomBedIndex_][1] = 1;
							building.locker_[roomBedIndex_][2] = 1;
						}
					}
				}
			}
			roomID_ = -1;
			roomAx_ = -1;
			roomAy_ = -1;
			roomBedIndex_ = -1;
		}

		public bool IsLodging() {
			return lodging_;
		}

		// 施設の利用場所をクリアにする
		public void ClearVisitBuild() {
			// Clears this customer's visitHuman_ slot in the claimed building, then resets every
			// visit field.
			if (map_ != null) {
				game.map.MapChip chip = null;
				if (ext.util.Lib.CheckLength(map_.mapchips_, buildAx_, buildAy_)) {
					chip = map_.mapchips_[buildAy_][buildAx_];
					if (chip.building_ is game.map.Building) {
						game.map.Building building = (game.map.Building)chip.building_;
						if (ext.util.Lib.CheckLength(building.visitHuman_, visitBuildIndex_)) {
							building.visitHuman_[visitBuildIndex_] = null;
						}
					}
				}
			}
			buildID_ = -1;
			buildAx_ = -1;
			buildAy_ = -1;
			buildQueueIndex_ = -1;
			buildQueueDir_ = -1;
			visitBuildIndex_ = -1;
		}

		// 同じ施設に並んでいるお客さんの最後尾の行列番号を取得
		private int GetVisitBuildLastQueueIndex(data.ChipModel model) {
			// Scans every customer in humans_[0] for the same map, cell and model and keeps the
			// highest queue index. For example, indices 0, 2 and 1 give 2, and no match gives -1.
			int modelID = buildID_;
			int ax = buildAx_;
			int ay = buildAy_;
			int last = -1;
			for (int i = 0;i < ScriptObjectBase.apdat_.humans_[0].Size();i++) {
				HumanCustomer human = (HumanCustomer)ScriptObjectBase.apdat_.humans_[0].ElementAt(i);
				if (System.Object.ReferenceEquals(human.map_, map_) && human.buildAx_ == ax && human.buildAy_ == ay && human.buildID_ == modelID && last < human.buildQueueIndex_) {
					// For a model with type_ 7 and buildHotelType_ 0, lodging and non-lodging
					// customers are counted as separate queues.
					if (model != null && model.type_ == 7 && model.buildHotelType_ == 0 && human.IsLodging() != IsLodging()) continue;
					last = human.buildQueueIndex_;
				}
			}
			return last;
		}

		// 施設へ座標情報を与えて移動（一般）
		public void GoBuild(game.map.MapChip c, int visitIndex = -1, int locker = 0) {
			int ax = c.ax_;
			int ay = c.ay_;
			// Only type_ 7 buildings pick a specific cell; other buildings use the chip's own
			// coordinates.
			if (c.building_ is game.map.Building && ((game.map.Building)c.building_).GetModel().type_ == 7) {
				game.map.Building building = (game.map.Building)c.building_;
				int[][] arriveMap = building.GetArriveMap();
				// ホテルならお部屋の入る場所をランダムに選んで取る
				List<game.map.MapChip> canEnterChip = new List<game.map.MapChip>();
				// The building's ax_ and ay_ are its far corner, so a width of 3 at ax_ 10 starts
				// the footprint at column 8.
				int ax2 = building.ax_ - (building.width_ - 1);
				int ay2 = building.ay_ - (building.height_ - 1);
				for (int y = 0;y < arriveMap.Length;y++) {
					for (int x = 0;x < arriveMap[y].Length;x++) {
						game.map.MapChip chip = map_.mapchips_[ay2+y][ax2+x];
						bool enterFlag = false;
						// A cell qualifies if any layer-1 neighbour cost is non-negative, or if
						// its arriveMap entry is nonzero; the break and enterFlag keep it from
						// being added twice.
						for (int i = 0;i < chip.neighborRouteCost_[1].Length;i++) {
							if (chip.neighborRouteCost_[1][i] < 0) continue;
							canEnterChip.Add(chip);
							enterFlag = true;
							break;
						}
						if (enterFlag == false && arriveMap[y][x] != 0) {
							canEnterChip.Add(chip);
						}
					}
				}
				if (0 < canEnterChip.Count) {
					// The position for visitIndex is converted to a cell and used only if it is
					// one of the qualifying cells; otherwise a random qualifying cell is chosen.
					int[] dPos = building.GetVisitPos(visitIndex);
					bool find = false;
					if (dPos != null) {
						dPos = map_.GetCellLocation(dPos[0], dPos[1]);
						for (int i = 0;i < canEnterChip.Count;i++) {
							if (dPos[0] == canEnterChip[i].ax_ && dPos[1] == canEnterChip[i].ay_) {
								ax = canEnterChip[i].ax_;
								ay = canEnterChip[i].ay_;
								find = true;
								break;
							}
						}
					}
					if (find == false) {
						int rnd = ext.util.Lib.Random(canEnterChip.Count);
						game.map.MapChip fc = canEnterChip[rnd];
						ax = fc.ax_;
						ay = fc.ay_;
					}
				}
			}
			// Requires c.building_ to be non-null, because its model id names the target.
			GoBuild(ax, ay, c.building_.GetModel().id_, visitIndex, -1, locker);
		}

		private void GoLocker(game.map.MapChip c, int locker) {
			// The bed index doubles as the visit slot, so locker visits go to the same slot as the
			// bed.
			GoBuild(c, roomBedIndex_, locker);
		}

		private void GoBedRoom(int ax, int ay, int modelID, int bedRoom) {
			GoBuild(ax, ay, modelID, -1, bedRoom);
		}

		// 施設の利用場所が決まっていて、その施設からの移動時
		public void GoBuild(int ax, int ay, int modelID, int visitIndex = -1, int bedRoom = -1, int lockerRoom = -1) {
			// Only queues a command; the claim is made later by the command itself.
			AddCommandGoBuild(ax, ay, modelID, visitIndex, bedRoom, lockerRoom);
		}

		//ホテル部屋を取得
		public game.map.MapChip GetRoomChip() {
			return GetBaseChip();
		}
		//ホテル荷物置き場を取得
		public game.map.MapChip GetLockerChip() {
			// Lodging customers have no separate locker chip; the others reuse the room fields.
			if (lodging_) return null;

			return GetBaseChip();
		}

		public game.map.MapChip GetBaseChip() {
			return GetActChip(map_, roomID_, roomAx_, roomAy_);
		}

		public game.map.MapChip GetVisitBuildChip() {
			return GetActChip(map_, buildID_, buildAx_, buildAy_);
		}

		public static game.map.MapChip GetActChip(game.map.Map map, int modelID, int ax, int ay) {
			// Null when the map is missing, the cell is out of range or holds no Building, the
			// model is absent, IsBuild() is true, or the model id differs. A claim on a replaced
			// building therefore resolves to null.
			if (map == null) return null;
			if (!ext.util.Lib.CheckLength(map.mapchips_, ax, ay)) return null;

			game.map.MapChip chip = map.mapchips_[ay][ax];
			if (!(chip.building_ is game.map.Building)) return null;

			game.map.Building building = (game.map.Building)chip.building_;
			data.ChipModel model = building.GetModel();
			if (model == null || building.IsBuild() || model.id_ != modelID) return null;

			return chip;
		}

		private bool ArriveVisitQueue(game.map.MapChip chip, int visitIndex) {
			// A missing building or one without visitor slots sends the customer home and reports
			// failure.
			if (chip == null || !(chip.building_ is game.map.Building)) {
				ForceGoHome();
				return false;
			}

			game.map.Building building = (game.map.Building)chip.building_;
			data.ChipModel building_model = building.GetModel();
			HumanCustomer[] visitor = building.visitHuman_;
			if (visitor == null || visitor.Length == 0) {
				ForceGoHome();
				return false;
			}

			// Buildings with more than one slot do not use a queue index.
			if( 1 < visitor.Length ){
				buildQueueIndex_ = -1;
			}

			// A full school is checked before the instructor's script, and either failure cancels
			// the whole trip through BuildMoveCancel.
			if ((building_model.IsSchool() && building.IsFullHouse() == true))
			{
				BuildMoveCancel();
				return false;
			}

			if ((building_model.IsSchool()))
			{
				var scr = building.instructor_.GetFirstScript();
				if (scr == null || scr[0] != HumanCustomer.SCR_INSTRUCTOR_WAIT)
				{
					BuildMoveCancel();
					return false;
				}
			}

			// A requested slot that is occupied fails without falling back to a random slot. A
			// missing or out-of-range index tries empty slots in random order.
			if (ext.util.Lib.CheckLength(visitor, visitIndex)) {
				if( visitor[visitIndex] != null ){
					return false;
				}
				visitor[visitIndex] = this;
				visitBuildIndex_ = visitIndex;
				return true;
			}
			// 場所指定が無かったのでランダムに探す
			foreach (int i in ext.util.Lib.GetRandTable(visitor.Length)) {
				if (visitor[i] != null) continue;

				visitor[i] = this;
				visitBuildIndex_ = i;
				return true;
			}

			// All slots full returns false without sending the customer home.
			return false;
		}

		public void ForceGoHome(int type = GO_HOME_TYPE_NORMAL) {
			if (type == GO_HOME_TYPE_CONGESTION) {
				ScriptObjectBase.apdat_.player_.count_[4]++;
			}

			// Releases the lift, the visited building, the hiking target and the room, taking the
			// bag back, then drops the script before any new commands are queued.
			reserve_ = false;

			ClearLiftState();
			ClearVisitBuild();
			ClearHiking();
			ClearBedRoom();
			ClearScript();

			if (school_ != null) {
				data.ChipModel model = school_.GetModel();
				AddCommandMoveRoute(map_.GetNearEntrance(x_, y_, true));

				// Instructors walk to the nearest entrance and then to the first instructor point
				// for the school's direction, offset by the school position, and face the point's
				// third value.
				int[] iPoints = model.instructorPoint_[data.ChipModel.ConvDir(school_.dir_)][0];
				// スクール中、講演上の特定のマスからワープアウトして退場
				AddCommandMoveRoute(iPoints[0]+school_.x_, iPoints[1]+school_.y_);
				AddCommandRotate(iPoints[2]);
			}
			else {
				// Type -1 walks to an entrance, then to a random appear position, and removes the
				// customer; the other types call GoHome.
				if (type == -1) {
					AddCommandMoveRoute(map_.GetNearEntrance(x_, y_, false));
					System.Collections.Generic.List<game.map.MapChip> list = ext.util.Lib.Random(map_.appearPos_);
					game.map.MapChip chip = ext.util.Lib.Random(list);
					AddCommandMoveRoute(chip.GetCellCenter());
					AddCommandRemove();
				}
				else {
					GoHome();
				}
			}
		}

		/// <summary>
		/// A lighter exit than ForceGoHome: the lift, hiking and room claims stay, but the
		/// sub-script queue is emptied.
		/// </summary>
		public void BuildMoveCancel() {
			this.reserve_ = false;
			this.ClearVisitBuild();
			this.ClearScript();
			this.subScript_.RemoveAllElements();
			this.GoHome();
		}
		//====================================================================================================
		// リフト
		//====================================================================================================
		public int liftID_ {
			get {
				// The first liftInfo_ entry supplies the lift id; an empty list gives -1.
				if (0 < liftInfo_.Count) {
					return liftInfo_[0].id_;
				}
				return -1;
			}
		}

		public int liftAx_ {
			get {
				// Same rule as liftID_, for the column.
				if (0 < liftInfo_.Count) {
					return liftInfo_[0].Ax_;
				}
				return -1;
			}
		}

		public int liftAy_ {
			get {
				// Same rule as liftID_, for the row.
				if (0 < liftInfo_.Count) {
					return liftInfo_[0].Ay_;
				}
				return -1;
			}
		}

		public void ClearLiftState() {
			// This customer is removed from every lift of the queued set before liftInfo_ is
			// replaced.
			game.map.LiftSet lifts = GetQueueLifts();
			if (lifts != null) {
				for (int i = 0;i < lifts.lift_.Count;i++) {
					lifts.lift_[i].humans_.Remove(this);
				}
			}

			hide_ = 1;

			liftInfo_ = new List<LiftInfo>();
			liftQueueIndex_ = -1;
			liftState_ = LIFT_STATE_NONE;
		}

		// Human基盤初期化
		private void Init(data.Customer customer, int type) {
			// modelID_ is set before the maximums are read, because they come through GetModel.
			// equip_ is reset to -1 before anything sums equipment.
			InitBase();
			paramCache_[0] = -1;
			paramCache_[1] = -1;
			paramCache_[2] = -1;

			type_ = type;
			dir_ = 2;
			modelID_ = customer.id_;
			equip_ = new int[data.Ski.TYPE_LIST.Length];
			for (int i = 0;i < equip_.Length;i++) {
				equip_[i] = -1;
			}
			physical_ = GetPhysicalMax();
			money_ = GetMoneyMax();
			hungry_ = GetHungryMax();
			water_ = GetWaterMax();
			visitMonth_ = ScriptObjectBase.apdat_.save_.ints[2];

			playSkiInterest_ = GetModel().PlaySkiInterest();
			if (playSkiInterest_) {
				// Only customers interested in skiing get a bag, with a random frame of seb[27].
				bag_ = ext.util.Lib.Random(ScriptObjectBase.apdat_.resGame_.seb[27].GetMaxFrame());
			}
			else {
				bag_ = -1;
			}

			ChangeState(HumanCustomer.STATE_NORMAL);
		}

		// データ返却
		public data.Customer GetModel() {
			// modelID_ must be a valid index into customerList_.
			return ScriptObjectBase.apdat_.customerList_[modelID_];
		}

		public int[] GetCellLocation() {
			return map_.GetCellLocation(x_, y_);
		}

		public game.map.MapChip GetUnderChip() {
			// Casts the base lookup's result to a MapChip.
			return (game.map.MapChip)GetUnderChipBase(null);
		}

		private static int[] PLAY_SKI_WALK_SEB = new int[]{
			SCR_IN_WATER,
			SCR_TAKE_OFF_WEAR,
			SCR_SUB_SCRIPT,
			SCR_GO_LOBBY
		};

		private static int[] PLAY_BORD_WALK_SEB = new int[]{
			223,
			226,
			225,
			224,
		};

		private static int[] PLAY_SLED_WALK_SEB = new int[]{
			319,
			322,
			321,
			320,
		};
		public static int[][] PISTE_SEARCH = new int[][] {
			new int[] { -1,  1 },
			new int[] {  0,  1 },
			new int[] {  1,  1 },
			new int[] {  1,  0 },
			new int[] {  1, -1 },
		};

		// ◇デバッグ用
		private List<int[]> chipTrickNode_;
		public List<int[]> debugTrickCells_;
		private static ext.util.Lib.SortJudge xs;
	}
}
