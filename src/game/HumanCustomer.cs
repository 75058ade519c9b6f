using System;
using System.Collections.Generic;
using ext.util;
using data;
using game.map;

namespace game
{
	// お客さんの行動スクリプト（施設の利用、リフト、滑走、ハイキング）
	public partial class HumanCustomer : HumanBase
	{
		private const int VISIT_TIME = 60;		// 施設を利用する時間
		private const int SLEEP_TIME = 600;		// 寝る時間
		private const int SHOW_TIME = 30;		// 興味・経験値の表示時間
		private const int GET_OFF_TIME = 15;	// リフトを降りる動作
		private const int FALL_TIME = 40;		// 転倒している時間
		private const int HIKING_TIME = 60;		// ハイキングで探す時間
		private const int BREAK_TIME = 120;		// ベンチでひと休みする時間
		private const int SCRIPT_STEP_MAX = 64;	// 1フレームに進めるスクリプトの数

		// スクリプトの戻り値
		private const int NEXT = 1;		// 次のスクリプトへ
		private const int WAIT = 2;		// 今フレーム終了

		// 滑走スクリプトの添字 {SCR_SKI_TRICK, ノード, フレーム, 経験値(体力,技量,魅力), 倍率, 転倒}
		private const int TRICK_EXP = 3;
		private const int TRICK_MUL = 6;
		private const int TRICK_FALL = 7;

		//====================================================================================================
		// コマンド
		//====================================================================================================
		public void AddCommandVisiting() { AddCommand(new int[] { SCR_VISITING }); }

		public void AddCommandGoLobby(bool checkIn) { AddCommand(new int[] { SCR_GO_LOBBY, checkIn ? 1 : 0 }); }

		// {SCR_GO_BUILD, ax, ay, modelID, 利用場所, 宿舎行動, ロッカー動作}
		public void AddCommandGoBuild(int ax, int ay, int modelID, int visitIndex, int bedRoom, int lockerRoom)
		{
			AddCommand(new int[] { SCR_GO_BUILD, ax, ay, modelID, visitIndex, bedRoom, lockerRoom });
		}

		public void AddCommandLiftsQueue() { AddCommand(new int[] { SCR_LIFTS_QUEUE, 0, 0 }); }

		public void AddCommandLiftRide(int x, int y) { AddCommand(new int[] { SCR_LIFT_RIDE, x, y, 0 }); }

		public void AddCommandGetOffLift(int dir) { AddCommand(new int[] { SCR_GET_OFF_LIFT, dir, 0 }); }

		public void AddCommandSchoolMeeting(int[] pos) { AddCommand(new int[] { SCR_SCHOOL_MEETING, pos[0], pos[1], pos[2] }); }

		public void AddCommandSchoolWait() { AddCommand(new int[] { SCR_SCHOOL_WAIT, 0 }); }

		public void AddCommandInstructorWait() { AddCommand(new int[] { SCR_INSTRUCTOR_WAIT, 0 }); }

		public void AddCommandTakeOffWear(int flag) { AddCommand(new int[] { SCR_TAKE_OFF_WEAR, flag }); }

		public void AddCommandPlaySkiPreparation() { AddCommand(new int[] { SCR_PLAY_SKI_PREPARATION }); }

		// type: 施設の種類(HOTEL_BUILD_TYPE_*), locker: ロッカーでの動作(LOCKER_*)
		public void AddCommandGoSkiPreparationBuild(int type, int locker) { AddCommand(new int[] { SCR_GO_SKI_PREPARATION_BUILD, type, locker }); }

		public void AddCommandHikingPreparation() { AddCommand(new int[] { SCR_HIKING_PREPARATION }); }

		public void AddCommandGetCustomerHarvest() { AddCommand(new int[] { SCR_GET_CUSTOMER_HARVEST }); }

		//====================================================================================================
		// 情報
		//====================================================================================================
		public void AddExp(int[] scr, int type, int add)
		{
			scr[type] += add;
		}

		// 滑走中に貯めた経験値 {技量, 体力, 魅力}
		public int[] GetSkiTrickExp()
		{
			int[] scr = GetFirstScriptID() == SCR_BREAK && 1 < script_.Size() ? script_.ElementAt(1) : GetFirstScript();	// 休憩中は次が滑走
			for (int i = 0; i < GetSkiTrickExpTmp_.Length; i++)
			{
				GetSkiTrickExpTmp_[i] = scr != null && scr[0] == SCR_SKI_TRICK ? scr[TRICK_EXP + (i < 2 ? 1 - i : i)] * scr[TRICK_MUL] / 100 : 0;
			}
			return GetSkiTrickExpTmp_;
		}

		// (x, y) へ向かう角度。左が0、真下が90、右が180
		public int ColSkiAngle(int x, int y)
		{
			int a = (int)(Math.Atan2(y - y_, x_ - x) * 180 / Math.PI);
			return Math.Max(0, Math.Min(180, a));
		}

		public bool IsFallDown()
		{
			int[] scr = GetFirstScript();
			return scr != null && scr[0] == SCR_SKI_TRICK && 0 < scr[TRICK_FALL];
		}

		public bool IsSleep()
		{
			int[] scr = GetFirstScript();
			return scr != null && scr[0] == SCR_VISIT_BUILD && scr[1] == 2 && scr[3] == BED_ROOM_SLEEP;
		}

		public override int[] GetHeight()
		{
			heightTmp_[0] = (int)GetJumpHeight();
			return heightTmp_;
		}

		// 周りの滑り出せる斜面 {MapChip, 向き}
		public List<object[]> SearchSlope(int ax, int ay)
		{
			List<object[]> ret = new List<object[]>();
			foreach (int[] d in PISTE_SEARCH)
			{
				MapChip c = map_.GetMapChip(ax + d[0], ay + d[1]);
				int dir = c == null || c.building_ != null ? -1 : c.SearchSlopeDir();
				if (dir != -1) ret.Add(new object[] { c, dir });
			}
			return ret;
		}

		// リフトを降りた先で集まれるゲレンデのマス
		public List<MapChip> GetOffPos()
		{
			List<MapChip> ret = new List<MapChip>();
			int[] c = GetCellLocation();
			for (int y = c[1] - 2; y <= c[1] + 2; y++)
			{
				for (int x = c[0] - 2; x <= c[0] + 2; x++)
				{
					MapChip m = map_.GetMapChip(x, y);
					if (m != null && m.baseType_ == MapChip.BASE_TYPE_PISTE && m.building_ == null && m.develop_ == null) ret.Add(m);
				}
			}
			return ret;
		}

		public float GetCharmExpMul() { return GetCharmExpMul(GetParam(Ski.PARAM_CHARM)); }

		public static float GetCharmExpMul(int charm)
		{
			return bririlin.unity.graph.Graph.Easing(1.0f, 2.0f, 999.0f, charm, 0f);
		}

		//====================================================================================================
		// スクリプト
		//====================================================================================================
		internal override bool Script(int index)
		{
			for (int n = 0; n < SCRIPT_STEP_MAX && 0 < script_.Size(); n++)
			{
				switch (ScriptBase(index))
				{
					case 1: continue;
					case 2: return true;
					case 3: return false;
				}
				int[] scr = StartScript();
				try
				{
					if (CustomerScript(scr) == WAIT) return true;
				}
				catch (Exception e)
				{
					exception_ = e;
					ShowScriptException(e);
					throw;
				}
				finally
				{
					EndScript();
				}
			}
			return true;
		}

		// 今のスクリプトを終える（他の処理で入れ替わっていればそのまま）
		private int Done(int[] scr)
		{
			if (GetFirstScript() == scr) script_.RemoveElementAt(0);
			slowBalloon_ = -1;
			return NEXT;
		}

		private int CustomerScript(int[] scr)
		{
			switch (scr[0])
			{
				case SCR_VISITING:
					apdat_.player_.count_[Player.COUNT_MONTH_GUEST]++;
					apdat_.player_.count_[Player.COUNT_YEAR_GUEST]++;
					apdat_.player_.count_[Player.COUNT_TOTAL_GUEST]++;
					apdat_.player_.AddContractSponsorGuestNum();
					GetModel().entryNum_++;
					return Done(scr);
				case SCR_GO_LOBBY:
					{
						Building lobby = FindBuild(ChipModel.HOTEL_BUILD_TYPE_LOBBY);
						if (lobby != null) GoBuild(lobby.parent_, -1, 0);
						if (scr[1] != 0) AddCommand(new int[] { SCR_CHECK_IN });
					}
					return Done(scr);
				case SCR_CHECK_IN:
					CheckIn();
					return Done(scr);
				case SCR_GO_BUILD:
					return GoBuildScript(scr);
				case SCR_VISIT_BUILD_QUEUE:
					return VisitQueueScript(scr);
				case SCR_VISIT_BUILD:
					return VisitBuildScript(scr);
				case SCR_ADD_INTEREST:
					if (scr[2] == 0) AddInterest(scr[5] == 1, scr[6]);
					return ++scr[2] < SHOW_TIME ? WAIT : Done(scr);
				case SCR_GET_EXP:
					if (scr[2] == 0 && 0 < GetModel().lvo_[scr[4]].AddExp(scr[3]))
					{
						GetModel().paramCache_[scr[4]] = -1;
						paramCache_[scr[4]] = -1;
					}
					return ++scr[2] < SHOW_TIME ? WAIT : Done(scr);
				case SCR_TAKE_OFF_WEAR:
					{
						MapChip locker = GetLockerChip();
						if (locker != null) GoLocker(locker, scr[1]);
						else UseLocker(null, scr[1]);
					}
					return Done(scr);
				case SCR_GO_SKI_PREPARATION_BUILD:
					{
						MapChip chip = scr[1] == ChipModel.HOTEL_BUILD_TYPE_LOCKER ? GetBaseChip() : null;
						Building b = chip != null ? null : FindBuild(scr[1]);
						if (b != null) chip = b.parent_;
						if (chip != null) GoLocker(chip, scr[2]);
						else UseLocker(null, scr[2]);
					}
					return Done(scr);
				case SCR_PLAY_SKI_PREPARATION:
					PlaySkiPreparation();
					return Done(scr);
				case SCR_LIFTS_QUEUE:
					return LiftsQueueScript(scr);
				case SCR_LIFT_RIDE:
					if (scr[3] == 0)
					{
						liftRideSpeed_ = true;
						if (!Move(scr[1], scr[2], GetMoveSpeed())) return WAIT;
						liftRideSpeed_ = false;
						liftState_ = LIFT_STATE_RIDE_WAIT;
						scr[3] = 1;
					}
					// 降りるとリフトが状態を戻す
					return liftState_ == LIFT_STATE_RIDE_WAIT || liftState_ == LIFT_STATE_RIDE ? WAIT : Done(scr);
				case SCR_GET_OFF_LIFT:
					{
						wearEquip_ = 0;
						overwriteSeb_ = GetLiftGetOffseb(scr[1] < 0);
						if (overwriteSeb_ != -1) frame_ = Math.Min(scr[2] / 3, apdat_.resWear_.seb[overwriteSeb_].GetMaxFrame() - 1);
						vx_ = scr[1];
						if (++scr[2] < GET_OFF_TIME) return WAIT;
						overwriteSeb_ = -1;
						AddCommand(new int[] { SCR_SKI_START });
					}
					return Done(scr);
				case SCR_SCHOOL_MEETING:
					if (!Move(scr[1], scr[2], GetMoveSpeed())) return WAIT;
					dir_ = scr[3];
					AddCommand(new int[] { SCR_SKI_START });
					return Done(scr);
				case SCR_SCHOOL_WAIT:
					if (++scr[1] < SHOW_TIME) return WAIT;
					AddCommand(new int[] { SCR_SKI_START });
					return Done(scr);
				case SCR_INSTRUCTOR_WAIT:
					return ++scr[1] < SLEEP_TIME ? WAIT : Done(scr);
				case SCR_SKI_START:
					ChangeState(STATE_PLAY_SKI);
					wearEquip_ = 0;
					skiSpeed_ = 0;
					skiAngle_ = 270;
					jumpEvent_ = null;
					skiNode_ = CreateTrickNode();
					restBench_ = null;
					AddCommand(new int[] { SCR_SKI_TRICK, 0, 0, 0, 0, 0, 100, 0 });
					return Done(scr);
				case SCR_SKI_TRICK:
					return SkiTrickScript(scr);
				case SCR_SKI_END:
					return SkiEndScript(scr);
				case SCR_BREAK:	// {SCR_BREAK, フレーム}: 休憩地点で止まり、体力を戻す（滑走は SCR_BREAK の間止まる）
					if (++scr[1] < BREAK_TIME) return WAIT;
					physical_ = Math.Max(physical_, GetPhysicalMax() / 2);
					return Done(scr);
				case SCR_HIKING_PREPARATION:
					AddCommandGoSkiPreparationBuild(ChipModel.HOTEL_BUILD_TYPE_LOCKER, LOCKER_RUCK_EQUIP);
					AddCommand(new int[] { SCR_LETS_HIKING, 0, 0, -1, 0 });
					return Done(scr);
				case SCR_LETS_HIKING:
					return HikingScript(scr);
				case SCR_GET_CUSTOMER_HARVEST:
					foreach (int id in hikingGetHarvest_)
					{
						apdat_.harvestList_[id].Add(1);
					}
					ClearHiking();
					return Done(scr);
			}
			return Done(scr);
		}

		//====================================================================================================
		// 施設
		//====================================================================================================
		// 使える施設をひとつ選ぶ
		private Building FindBuild(int hotelType)
		{
			List<Building> list = new List<Building>();
			foreach (Building b in map_.hotelBuildTypes_[hotelType])
			{
				if (b.IsBuild() || b.noWay_) continue;
				if (hotelType == ChipModel.HOTEL_BUILD_TYPE_LOCKER && b.GetLockerEmptyNum() <= 0) continue;
				list.Add(b);
			}
			return list.Count <= 0 ? null : Lib.Random(list);
		}

		// 宿泊は空いているベッドに荷物を置き、日帰りのスキー客はロッカーに荷物を預けに行く
		private void CheckIn()
		{
			reserve_ = false;
			foreach (Building b in map_.hotelBuildTypes_[ChipModel.HOTEL_BUILD_TYPE_BEDROOM])
			{
				if (!lodging_) break;
				if (b.IsBuild()) continue;
				for (int i = 0; i < b.bedRoomBag_.Count && i < b.visitHuman_.Length; i++)
				{
					if (b.bedRoomBag_[i] != -1 || b.visitHuman_[i] != null) continue;
					b.visitHuman_[i] = this;
					b.bedRoomBag_[i] = bag_;
					bag_ = -1;
					SetRoomInfo(b.GetModel().id_, b.parent_.ax_, b.parent_.ay_);
					roomBedIndex_ = i;
					return;
				}
			}
			lodging_ = false;	// no free bed: a day guest
			if (playSkiInterest_ && bag_ != -1) AddCommandGoSkiPreparationBuild(ChipModel.HOTEL_BUILD_TYPE_LOCKER, LOCKER_BAG_IN);
		}

		private int GoBuildScript(int[] scr)
		{
			MapChip chip = GetActChip(map_, scr[3], scr[1], scr[2]);
			if (chip == null) return Done(scr);
			ClearVisitBuild();
			buildID_ = scr[3];
			buildAx_ = scr[1];
			buildAy_ = scr[2];
			buildQueueIndex_ = GetVisitBuildLastQueueIndex(chip.building_.GetModel()) + 1;
			// 部屋へは自分のベッドに行く
			int visitIndex = 0 <= scr[5] && 0 <= roomBedIndex_ && chip.building_.GetModel().buildHotelType_ == ChipModel.HOTEL_BUILD_TYPE_BEDROOM ? roomBedIndex_ : scr[4];
			AddCommandMoveRoute(chip);
			AddCommand(new int[] { SCR_VISIT_BUILD_QUEUE, visitIndex, 0 });
			AddCommand(new int[] { SCR_VISIT_BUILD, 0, 0, scr[5], scr[6] });
			return Done(scr);
		}

		// 利用場所が空くまで並ぶ {SCR_VISIT_BUILD_QUEUE, 利用場所, 待ち時間}
		private int VisitQueueScript(int[] scr)
		{
			MapChip chip = GetVisitBuildChip();
			if (chip == null)
			{
				BuildMoveCancel();
				return NEXT;
			}
			Building b = (Building)chip.building_;
			if (Lib.CheckLength(b.visitHuman_, scr[1]) && b.visitHuman_[scr[1]] == this)
			{
				visitBuildIndex_ = scr[1];
				return Done(scr);
			}
			if (ArriveVisitQueue(chip, scr[1])) return Done(scr);
			if (GetFirstScript() != scr) return NEXT;
			if (CONGESTION_COUNT < ++scr[2])
			{
				ForceGoHome(GO_HOME_TYPE_CONGESTION);
				return NEXT;
			}
			slowBalloon_ = CONGESTION_COUNT / 2 < scr[2] ? 0 : -1;
			return WAIT;
		}

		// 施設の利用 {SCR_VISIT_BUILD, 段階, フレーム, 宿舎行動, ロッカー動作}
		private int VisitBuildScript(int[] scr)
		{
			MapChip chip = GetVisitBuildChip();
			if (chip == null)
			{
				overwriteSeb_ = -1;
				subScript_.RemoveAllElements();
				ClearVisitBuild();
				return Done(scr);
			}
			Building b = (Building)chip.building_;
			switch (scr[1])
			{
				case 0:
					{
						// 入って利用場所へ
						buildEndPos_ = new int[] { (int)x_, (int)y_ };
						int[] p = b.GetVisitPos(visitBuildIndex_);
						b.AddBuildInMove(this, (int)x_, (int)y_, p[0], p[1]);
						scr[1] = 1;
					}
					return WAIT;
				case 1:
					if (!SubScript()) return WAIT;
					dir_ = b.GetVisitDir(visitBuildIndex_);
					scr[1] = 2;
					return WAIT;
				case 2:
					{
						int seb = b.GetVisitSeb(visitBuildIndex_);
						if (seb != -1)
						{
							overwriteSeb_ = seb;
							frame_ = scr[2] / 4 % b.GetVisitSebMaxFrame(visitBuildIndex_);
						}
						if (++scr[2] < (scr[3] == BED_ROOM_SLEEP ? SLEEP_TIME : VISIT_TIME)) return WAIT;
						overwriteSeb_ = -1;
						UseBuild(b, scr[3], scr[4]);
						int[] end = buildEndPos_ ?? chip.GetCellCenter();
						b.AddBuildInMove(this, (int)x_, (int)y_, end[0], end[1]);
						scr[1] = 3;
					}
					return WAIT;
			}
			if (!SubScript()) return WAIT;
			nudeFlag_ = 1;
			inWater_ = 1;
			visitBuildHistory_.Add(new int[] { buildID_, buildAx_, buildAy_ });
			// 部屋のベッドは泊まっている間は自分のもの
			MapChip room = GetRoomChip();
			if (0 <= roomBedIndex_ && roomBedIndex_ == visitBuildIndex_ && room != null && room.building_ == b && b.GetModel().buildHotelType_ == ChipModel.HOTEL_BUILD_TYPE_BEDROOM) visitBuildIndex_ = -1;
			ClearVisitBuild();
			return Done(scr);
		}

		// 施設内の移動 {0, x, y}=移動, {SCR_TAKE_OFF}=着脱, {SCR_IN_WATER}=水に出入り。終わったら true
		private bool SubScript()
		{
			while (0 < subScript_.Size())
			{
				int[] s = subScript_.ElementAt(0);
				if (s[0] == 0 && !Move(s[1], s[2], GetMoveSpeed())) return false;
				if (s[0] == SCR_TAKE_OFF) nudeFlag_ = (sbyte)(nudeFlag_ == 0 ? 1 : 0);
				if (s[0] == SCR_IN_WATER) inWater_ = (sbyte)(inWater_ == 0 ? 1 : 0);
				subScript_.RemoveElementAt(0);
			}
			return true;
		}

		// 利用し終わった: 種類ごとの動作、支払い、回復、満足度と魅力の経験値
		private void UseBuild(Building b, int bedRoom, int locker)
		{
			ChipModel m = b.GetModel();
			int fee = 0, food = -1;
			apdat_.player_.AddContractSponsorBuildVisit(m);
			if (0 < locker) UseLocker(b, locker);
			switch (m.buildHotelType_)
			{
				case ChipModel.HOTEL_BUILD_TYPE_LOBBY:
					break;
				case ChipModel.HOTEL_BUILD_TYPE_LOCKER:
					if ((locker & LOCKER_BAG_IN) != 0) fee = b.GetVisitFee();
					break;
				case ChipModel.HOTEL_BUILD_TYPE_BEDROOM:
					if (bedRoom == BED_ROOM_SLEEP)
					{
						Heal(new int[] { 100, 0, 0 });
						fee = b.GetVisitFee();
						if (2 <= ++sleepCount_) GoHome();
					}
					else if (bedRoom == BED_ROOM_GO_HOME) ClearBedRoom();
					break;
				case ChipModel.HOTEL_BUILD_TYPE_TICKET:
					ticket_ = true;
					fee = b.GetVisitFee();
					break;
				case ChipModel.HOTEL_BUILD_TYPE_RENTAL:
					fee = Rental() + b.GetVisitFeeBonus();
					break;
				case ChipModel.HOTEL_BUILD_TYPE_ATM:
					money_ = GetMoneyMax();
					break;
				default:
					{
						List<int[]> items = b.GetShopItem();
						if (0 < items.Count)
						{
							food = items[Lib.Random(items.Count)][0];
							FoodHeal(apdat_.foodList_[food], b);
						}
						else if (b.foodStock_ != null) break;	// sold out before they came: nothing served, nothing paid
						else if (m.shopParam_ != null) BuildHeal(b);
						fee = b.GetVisitFee(food);
					}
					break;
			}
			if (0 < fee)
			{
				UseMoney(fee);
				b.SetSaleInfo(food, food == -1 ? fee : 0);
				data.Customer c = GetModel();
				if (b.guestNum_ != null) b.guestNum_[c.age_][c.gender_]++;
			}
			int interest = b.interest_ == null ? 0 : b.GetInterest(this);
			if (0 < interest) AddCommand(new int[] { SCR_ADD_INTEREST, 0, 0, 0, 0, 0, interest });
			int exp = b.GetCharmExp(this);
			if (0 < exp) AddCommand(new int[] { SCR_GET_EXP, 0, 0, exp, Ski.PARAM_CHARM });
		}

		// ロッカー（無ければその場）での動作。LOCKER_* のビット
		private void UseLocker(Building b, int flag)
		{
			bool locker = b != null && b.locker_ != null && 0 < b.locker_.Count;
			if ((flag & LOCKER_BAG_IN) != 0 && locker && bag_ != -1)
			{
				for (int i = 0; i < b.locker_.Count; i++)
				{
					if (b.locker_[i][Building.BAG_RESERVE] == 0) continue;
					b.locker_[i] = new int[] { bag_, 0, 0 };
					bag_ = -1;
					SetRoomInfo(buildID_, buildAx_, buildAy_);
					roomBedIndex_ = i;
					break;
				}
			}
			if ((flag & LOCKER_DRESS) != 0 && IsEquipRental()) wearEquip_ = 0;
			if ((flag & LOCKER_TAKE_OFF) != 0)
			{
				wearEquip_ = 1;
				for (int i = 0; i < equip_.Length; i++) equip_[i] = -1;
			}
			if ((flag & LOCKER_BAG_OUT) != 0 && locker && Lib.CheckLength(b.locker_, roomBedIndex_))
			{
				bag_ = b.locker_[roomBedIndex_][Building.BAG_INDEX];
				b.locker_[roomBedIndex_] = new int[] { -1, 1, 1 };
				SetRoomInfo(-1, -1, -1);
				roomBedIndex_ = -1;
			}
			if ((flag & LOCKER_RUCK_EQUIP) != 0) equipRuck_ = 0;
			if ((flag & LOCKER_RUCK_OUT) != 0) equipRuck_ = 1;
			for (int i = 0; i < paramCache_.Length; i++) paramCache_[i] = -1;
		}

		// 使える道具を借りる（足回りはひとつ）
		private int Rental()
		{
			List<Ski> foot = new List<Ski>();
			foreach (Ski s in apdat_.skiList_)
			{
				if (s == null || s.find_ != 0 || !s.UseCheck(GetModel(), apdat_.IsWinter())) continue;
				if (s.IsFootParts()) foot.Add(s);
				else if (equip_[s.type_] == -1 || Lib.Random(2) == 0) equip_[s.type_] = s.id_;
			}
			if (0 < foot.Count)
			{
				Ski s = Lib.Random(foot);
				equip_[s.type_] = s.id_;
			}
			int price = 0;
			foreach (int id in equip_)
			{
				if (id != -1) { apdat_.skiList_[id].rentCount_++; price += apdat_.skiList_[id].GetRentalPrice(); }
			}
			return price;
		}

		private void AddInterest(bool interest, int add)
		{
			data.Customer c = GetModel();
			if (interest)
			{
				c.interest_ = Math.Min(c.maxInterest_, c.interest_ + add);
				return;
			}
			c.satisfaction_ += add;
			while (c.GetSatisfactionNextExp() <= c.satisfaction_)
			{
				c.satisfaction_ -= c.GetSatisfactionNextExp();
				c.satisfactionLv_++;
			}
		}

		//====================================================================================================
		// 滑走
		//====================================================================================================
		// チケット、レンタル、着替えを済ませてリフトへ
		private void PlaySkiPreparation()
		{
			Building ticket = ticket_ ? null : FindBuild(ChipModel.HOTEL_BUILD_TYPE_TICKET);
			Building rental = IsEquipRental() ? null : FindBuild(ChipModel.HOTEL_BUILD_TYPE_RENTAL);
			if (ticket != null || rental != null)
			{
				GoBuild((ticket ?? rental).parent_, -1, 0);
				AddCommandPlaySkiPreparation();
			}
			else if (!IsEquipRental() || map_.liftSet_.Count <= 0)
			{
				playSkiCount_ = 0;
			}
			else if (wearEquip_ != 0)
			{
				AddCommandGoSkiPreparationBuild(ChipModel.HOTEL_BUILD_TYPE_LOCKER, LOCKER_DRESS);
				AddCommandPlaySkiPreparation();
			}
			else
			{
				playSkiCount_--;
				GoLifts();
			}
		}

		// リフト待ち {SCR_LIFTS_QUEUE, 0=並ぶ 1=移動中 2=乗れる, 待ち時間}
		private int LiftsQueueScript(int[] scr)
		{
			if (GetQueueLifts() == null)
			{
				ForceGoHome(GO_HOME_TYPE_NORMAL);
				return NEXT;
			}
			if (scr[1] == 0)
			{
				liftQueueIndex_ = GetLiftsLastQueueIndex() + 1;
				int[] p = GetLiftsQueuePosition(liftQueueIndex_);
				AddSubMove(p[0], p[1]);
				scr[1] = 1;
				return WAIT;
			}
			scr[1] = 2;
			if (CONGESTION_COUNT < ++scr[2])
			{
				ForceGoHome(GO_HOME_TYPE_CONGESTION);
				return NEXT;
			}
			slowBalloon_ = CONGESTION_COUNT / 2 < scr[2] ? 0 : -1;
			return WAIT;
		}

		// トリックノードを順に滑る
		private int SkiTrickScript(int[] scr)
		{
			apdat_.player_.count_[Player.COUNT_MAX_EXP_MUL] = Math.Max(apdat_.player_.count_[Player.COUNT_MAX_EXP_MUL], scr[TRICK_MUL]);
			if (0 < scr[TRICK_FALL])
			{
				overwriteSeb_ = GetFallSeb(skiAngle_ < 270);
				frame_ = 0;
				if (++scr[TRICK_FALL] < FALL_TIME) return WAIT;
				overwriteSeb_ = -1;
				scr[TRICK_FALL] = 0;
				skiSpeed_ = 0;
				if (IsPhysicalZero()) scr[1] = skiNode_.Count;
			}
			if (jumpEvent_ != null)
			{
				if (jumpEvent_.Update(this, scr, TRICK_EXP + Ski.PARAM_SKILL, TRICK_MUL, 1))
				{
					jumpEvent_ = null;
					overwriteSeb_ = -1;
				}
				return WAIT;
			}
			if (skiNode_.Count <= scr[1])
			{
				AddCommand(new int[] { SCR_SKI_END, scr[TRICK_EXP], scr[TRICK_EXP + 1], scr[TRICK_EXP + 2], scr[TRICK_MUL] });
				return Done(scr);
			}
			TrickNode node = skiNode_[scr[1]];
			skiSpeed_ = Math.Min(GetSpeedMax(), skiSpeed_ + GetAccelSpeed());
			skiAngle_ = ((int)(Math.Atan2(y_ - node.y_, node.x_ - x_) * 180 / Math.PI) + 360) % 360;
			overwriteSeb_ = node.GetSeb();
			frame_ = node.GetFrame(this);
			scr[2]++;
			if (!Move(node.x_, node.y_, skiSpeed_)) return WAIT;
			// ノード通過: 標高に応じた経験値と体力の消費
			int el = map_.GetElevationRank((int)y_) + 1;
			AddExp(scr, TRICK_EXP + Ski.PARAM_PHYSICAL, el * 10);
			AddExp(scr, TRICK_EXP + Ski.PARAM_SKILL, el * 10);
			SubPhysical(PHYSICAL_MUL / 10 * el);
			scr[1]++;
			ChipModel ramp = node.GetChipModel();
			if (ramp != null && ramp.IsJumpRamp())
			{
				jumpEvent_ = new JumpEvent();
				jumpEvent_.modelID_ = ramp.id_;
				jumpEvent_.vx_ = vx_;
				jumpEvent_.vy_ = vy_;
				jumpEvent_.jumpSeb_ = jumpEvent_.landingSeb_ = overwriteSeb_;
				jumpEvent_.jumpPow_ = jumpEvent_.jumpHeight_ = skiSpeed_;
			}
			else if (GetPhysicalRatio() < 50 && GetBreakChip(GetCellLocation()) is MapChip bench && bench != restBench_)
			{
				restBench_ = bench;	// ひと滑りで同じベンチには一度
				skiSpeed_ = 0;
				script_.InsertElementAt(new int[] { SCR_BREAK, 0 }, 0);
				return WAIT;
			}
			else if (IsPhysicalZero() || Lib.Random(1000) < throbbing_)
			{
				// 転倒: 貯めた経験値を落とす
				scr[TRICK_FALL] = 1;
				apdat_.player_.count_[Player.COUNT_FALL_DOWN]++;
				apdat_.player_.AddFallDownEffect(drawX_, drawY_, scr[TRICK_EXP + Ski.PARAM_SKILL], scr[TRICK_EXP + Ski.PARAM_PHYSICAL], scr[TRICK_EXP + Ski.PARAM_CHARM]);
				for (int i = 0; i < 3; i++) scr[TRICK_EXP + i] = 0;
				AddExpMul(scr, TRICK_MUL, 0, true);
			}
			return WAIT;
		}

		private MapChip restBench_;	// 最後に休んだベンチ

		// 立ち止まるマスとその周りの休憩地点（ベンチ）
		private MapChip GetBreakChip(int[] at)
		{
			int ax = at[0], ay = at[1];
			for (int y = ay - 1; y <= ay + 1; y++)
				for (int x = ax - 1; x <= ax + 1; x++)
				{
					MapChip c = map_.GetMapChip(x, y);
					ChipModel m = c != null && c.building_ is Building ? c.building_.GetModel() : null;
					if (m != null && m.type_ == ChipModel.TYPE_PISTE_BUILD && m.buildPisteType_ == ChipModel.PISTE_BUILD_TYPE_BREAK) return c.building_.parent_;
				}
			return null;
		}

		// 滑り終わり {SCR_SKI_END, 経験値(体力,技量,魅力), 倍率}: 経験値を得て、元気ならもう一度リフトへ
		private int SkiEndScript(int[] scr)
		{
			ChangeState(STATE_NORMAL);
			overwriteSeb_ = -1;
			skiSpeed_ = 0;
			skiNode_ = new List<TrickNode>();
			for (int i = 0; i < 3; i++)
			{
				int exp = scr[1 + i] * scr[4] / 100;
				if (0 < exp) AddCommand(new int[] { SCR_GET_EXP, 0, 0, exp, i });
			}
			if (0 < playSkiCount_ && !IsFewPhysical() && !IsPhysicalZero() && 0 < map_.liftSet_.Count)
			{
				playSkiCount_--;
				GoLifts();
			}
			return Done(scr);
		}

		//====================================================================================================
		// ハイキング {SCR_LETS_HIKING, 0=行き先 1=探す, フレーム, 見つけた番号, 表示}
		//====================================================================================================
		private int HikingScript(int[] scr)
		{
			if (scr[1] == 0)
			{
				List<MapChip> list = new List<MapChip>();
				foreach (MapChip[] line in map_.mapchips_)
				{
					foreach (MapChip c in line)
					{
						if (c.develop_ != null || (c.IsBuildParent() && c.building_.GetModel().IsPisteHarvestChip(false))) list.Add(c);
					}
				}
				if (0 < list.Count)
				{
					MapChip c = Lib.Random(list);
					hikingDevelop_ = (sbyte)(c.develop_ != null ? 0 : 1);
					hikingModelID_ = c.develop_ != null ? c.develop_[0] : c.building_.GetModel().id_;
					hikingAx_ = c.ax_;
					hikingAy_ = c.ay_;
					AddCommandMoveRoute(c);
					AddCommand(new int[] { SCR_LETS_HIKING, 1, 0, -1, 0 });
				}
				return Done(scr);
			}
			if (++scr[2] == 1)
			{
				foreach (int[] h in GetHikingInfo())
				{
					if (Lib.Random(100) >= h[1]) continue;
					hikingGetHarvest_.Add(h[0]);
					scr[3] = hikingGetHarvest_.Count - 1;
					scr[4] = 1;
					break;
				}
			}
			if (scr[2] < HIKING_TIME) return WAIT;
			ReturnHiking();
			return Done(scr);
		}
	}
}
