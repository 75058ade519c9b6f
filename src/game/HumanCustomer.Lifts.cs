/*
 * Writes a customer's state to a binary stream and reads it back, and moves the customer through
 * lift rides, leaving the slopes and going home. Save and Load must handle the same fields in the
 * same order and widths, since nothing else marks where a field starts. GoLifts fills liftInfo_
 * with a chain of linked lifts, and HeadForLift walks the customer to the current lift's queue.
 * LiftGetOff drops the finished lift and either heads for the next one or sends the customer to
 * ski, to school or home. GoHome queues a fixed series of commands that ends with the customer
 * being removed.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using ext;
using ext.util;
using bririlin;
using bririlin.unity;
using bririlin.unity.util;

namespace game
{
  public partial class HumanCustomer : HumanBase
  {
    /// <summary>
    /// Base state goes first, then each field in a fixed order. A list is written as its count
    /// followed by its elements. An optional object is written as a presence boolean followed by
    /// its contents.
    /// </summary>
    public override void Save(java.io.OutputStream os) {
      SaveBase(os);

      StreamUtil.WriteInt(os, type_);

      StreamUtil.WriteInt(os, modelID_);

      Lib.WriteIntArray(os, equip_);

      StreamUtil.WriteByte(os, wearEquip_);

      StreamUtil.WriteByte(os, nudeFlag_);

      StreamUtil.WriteByte(os, inWater_);

      StreamUtil.WriteInt(os, groupID_);

      // lodging_ is stored inverted: false is written as 1 and true as 0. Load reverses this with
      // "== 0".
      StreamUtil.WriteByte(os, lodging_ == false ? (sbyte)1 : (sbyte)0);

      StreamUtil.WriteBoolean(os, reserve_);

      StreamUtil.WriteInt(os, bag_);

      StreamUtil.WriteBoolean(os, ticket_);

      StreamUtil.WriteInt(os, buildID_);
      StreamUtil.WriteInt(os, buildAx_);
      StreamUtil.WriteInt(os, buildAy_);
      StreamUtil.WriteInt(os, buildQueueIndex_);
      StreamUtil.WriteInt(os, buildQueueDir_);
      StreamUtil.WriteInt(os, visitBuildIndex_);
      StreamUtil.WriteInt(os, visitBuildHistory_.Count);
      for (int i = 0; i < visitBuildHistory_.Count; ++i)
      {
        Lib.WriteIntArray(os, visitBuildHistory_[i]);
      }

      StreamUtil.WriteInt(os, liftInfo_.Count);
      for (int i = 0; i < liftInfo_.Count; ++i)
      {
        liftInfo_[i].Save(os);
      }

      StreamUtil.WriteInt(os, liftQueueIndex_);
      StreamUtil.WriteInt(os, liftState_);

      // SubScript
      StreamUtil.WriteInt(os, subScript_.Count);
      for (int i = 0; i < subScript_.Count; ++i)
      {
        Lib.WriteIntArray(os, subScript_[i]);
      }

      StreamUtil.WriteInt(os, skiAngle_);
      StreamUtil.WriteFloat(os, skiSpeed_);
      StreamUtil.WriteFloat(os, turnStartSpeed_);
      StreamUtil.WriteInt(os, skiNode_.Count);
      for (int i = 0; i < skiNode_.Count; ++i)
      {
        skiNode_[i].Save(os);
      }

      StreamUtil.WriteInt(os, physical_);
      StreamUtil.WriteInt(os, money_);
      StreamUtil.WriteInt(os, hungry_);
      StreamUtil.WriteInt(os, water_);
      StreamUtil.WriteInt(os, throbbing_);

      StreamUtil.WriteInt(os, splash_.Count);
      for (int i = 0; i < splash_.Count; ++i)
      {
        Lib.WriteIntArray(os, splash_[i]);
      }

      StreamUtil.WriteInt(os, roomID_);
      StreamUtil.WriteInt(os, roomAx_);
      StreamUtil.WriteInt(os, roomAy_);
      StreamUtil.WriteInt(os, roomBedIndex_);

      StreamUtil.WriteBoolean(os, liftRideSpeed_);
      Lib.WriteIntList(os, food_);

      StreamUtil.WriteInt(os, playSkiCount_);
      StreamUtil.WriteBoolean(os, playSkiInterest_);

      StreamUtil.WriteInt(os, futonColor_);
      StreamUtil.WriteInt(os, bedRoomInterest_);
      StreamUtil.WriteInt(os, sleepCount_);
      StreamUtil.WriteInt(os, visitMonth_);

      // The presence flag lets Load tell a null list from an empty one, and Load puts the null
      // back when the flag is false.
      StreamUtil.WriteBoolean(os, chipTrickNode_ != null);
      if (chipTrickNode_ != null)
      {
        StreamUtil.WriteInt(os, chipTrickNode_.Count);
        for (int i = 0; i < chipTrickNode_.Count; ++i)
        {
          Lib.WriteIntArray(os, chipTrickNode_[i]);
        }
      }

      StreamUtil.WriteInt(os, passingPiste_.Count);
      for (int i = 0; i < passingPiste_.Count; ++i)
      {
        Lib.WriteIntArray(os, passingPiste_[i]);
      }

      StreamUtil.WriteInt(os, kiramekiFrame_);
      StreamUtil.WriteInt(os, kiramekiGetFrame_);

      StreamUtil.WriteInt(os, trickEndChip_.Count);
      for (int i = 0; i < trickEndChip_.Count; ++i)
      {
        Lib.WriteIntArray(os, trickEndChip_[i]);
      }

      StreamUtil.WriteBoolean(os, jumpEvent_ != null);
      if (jumpEvent_ != null)
      {
        jumpEvent_.Save(os);
      }

      StreamUtil.WriteBoolean(os, expMulObj_ != null);
      if (expMulObj_ != null)
      {
        expMulObj_.Save(os);
      }

      StreamUtil.WriteInt(os, hikingCount_);

      StreamUtil.WriteByte(os, equipRuck_);
      Lib.WriteIntList(os, goods_);

      StreamUtil.WriteByte(os, rentalSeasonWinter_);
      StreamUtil.WriteByte(os, hikingDevelop_);
      StreamUtil.WriteInt(os, hikingModelID_);
      StreamUtil.WriteInt(os, hikingAx_);
      StreamUtil.WriteInt(os, hikingAy_);
      Lib.WriteIntList(os, hikingGetHarvest_);
    }

    /// <summary>
    /// Reads fields in exactly Save's order, so any field added, removed or retyped in one method
    /// must be changed in the other. Each collection is rebuilt as a new instance rather than
    /// filled in place.
    /// </summary>
    public override void Load(java.io.InputStream ism) {
      LoadBase(ism);

      type_ = StreamUtil.ReadInt(ism);

      modelID_ = StreamUtil.ReadInt(ism);

      equip_ = Lib.ReadIntArray(ism);

      wearEquip_ = StreamUtil.ReadByte(ism);

      nudeFlag_ = StreamUtil.ReadByte(ism);

      inWater_ = StreamUtil.ReadByte(ism);

      groupID_ = StreamUtil.ReadInt(ism);

      // A stored 0 becomes true, matching the inverted write in Save.
      lodging_ = StreamUtil.ReadByte(ism) == 0;

      reserve_ = StreamUtil.ReadBoolean(ism);

      bag_ = StreamUtil.ReadInt(ism);

      ticket_ = StreamUtil.ReadBoolean(ism);

      buildID_ = StreamUtil.ReadInt(ism);
      buildAx_ = StreamUtil.ReadInt(ism);
      buildAy_ = StreamUtil.ReadInt(ism);
      buildQueueIndex_ = StreamUtil.ReadInt(ism);
      buildQueueDir_ = StreamUtil.ReadInt(ism);
      visitBuildIndex_ = StreamUtil.ReadInt(ism);

      visitBuildHistory_ = new List<int[]>();
      int count = StreamUtil.ReadInt(ism);
      for (int i = 0; i < count; ++i)
      {
        visitBuildHistory_.Add(Lib.ReadIntArray(ism));
      }

      liftInfo_ = new List<LiftInfo>();
      count = StreamUtil.ReadInt(ism);
      for (int i = 0; i < count; ++i)
      {
        var info = new LiftInfo();
        info.Load(ism);
        liftInfo_.Add(info);
      }

      liftQueueIndex_ = StreamUtil.ReadInt(ism);
      liftState_ = StreamUtil.ReadInt(ism);

      // SubScript
      count = StreamUtil.ReadInt(ism);
      subScript_ = new CacheArray<int[]>();
      for (int i = 0; i < count; ++i)
      {
        subScript_.Add(Lib.ReadIntArray(ism));
      }

      skiAngle_ = StreamUtil.ReadInt(ism);
      skiSpeed_ = StreamUtil.ReadFloat(ism);
      turnStartSpeed_ = StreamUtil.ReadFloat(ism);
      skiNode_ = new List<TrickNode>();
      count = StreamUtil.ReadInt(ism);
      for (int i = 0; i < count; ++i)
      {
        var node = new TrickNode();
        node.Load(ism);
        skiNode_.Add(node);
      }

      physical_ = StreamUtil.ReadInt(ism);
      money_ = StreamUtil.ReadInt(ism);
      hungry_ = StreamUtil.ReadInt(ism);
      water_ = StreamUtil.ReadInt(ism);
      throbbing_ = StreamUtil.ReadInt(ism);

      splash_ = new List<int[]>();
      count = StreamUtil.ReadInt(ism);
      for (int i = 0; i < count; ++i)
      {
        splash_.Add(Lib.ReadIntArray(ism));
      }

      roomID_ = StreamUtil.ReadInt(ism);
      roomAx_ = StreamUtil.ReadInt(ism);
      roomAy_ = StreamUtil.ReadInt(ism);
      roomBedIndex_ = StreamUtil.ReadInt(ism);

      liftRideSpeed_ = StreamUtil.ReadBoolean(ism);

      food_ = Lib.ReadIntList(ism);

      playSkiCount_ = StreamUtil.ReadInt(ism);
      playSkiInterest_ = StreamUtil.ReadBoolean(ism);

      futonColor_ = StreamUtil.ReadInt(ism);
      bedRoomInterest_ = StreamUtil.ReadInt(ism);
      sleepCount_ = StreamUtil.ReadInt(ism);
      visitMonth_ = StreamUtil.ReadInt(ism);

      // Set to null first so that, when the flag is false, a previously loaded list is not kept.
      chipTrickNode_ = null;
      if (StreamUtil.ReadBoolean(ism))
      {
        chipTrickNode_ = new List<int[]>();
        count = StreamUtil.ReadInt(ism);
        for (int i = 0; i < count; ++i)
        {
          chipTrickNode_.Add(Lib.ReadIntArray(ism));
        }
      }

      passingPiste_ = new List<int[]>();
      count = StreamUtil.ReadInt(ism);
      for (int i = 0; i < count; ++i)
      {
        passingPiste_.Add(Lib.ReadIntArray(ism));
      }

      kiramekiFrame_ = StreamUtil.ReadInt(ism);
      kiramekiGetFrame_ = StreamUtil.ReadInt(ism);

      trickEndChip_ = new List<int[]>();
      count = StreamUtil.ReadInt(ism);
      for (int i = 0; i < count; ++i)
      {
        trickEndChip_.Add(Lib.ReadIntArray(ism));
      }

      jumpEvent_ = null;
      if (StreamUtil.ReadBoolean(ism))
      {
        jumpEvent_ = new JumpEvent();
        jumpEvent_.Load(ism);
      }

      expMulObj_ = null;
      if (StreamUtil.ReadBoolean(ism))
      {
        expMulObj_ = new ExpMulObj();
        expMulObj_.Load(ism);
      }

      hikingCount_ = StreamUtil.ReadInt(ism);

      equipRuck_ = StreamUtil.ReadByte(ism);
      goods_ = Lib.ReadIntList(ism);

      rentalSeasonWinter_ = StreamUtil.ReadByte(ism);
      hikingDevelop_ = StreamUtil.ReadByte(ism);
      hikingModelID_ = StreamUtil.ReadInt(ism);
      hikingAx_ = StreamUtil.ReadInt(ism);
      hikingAy_ = StreamUtil.ReadInt(ism);
      hikingGetHarvest_ = Lib.ReadIntList(ism);
    }

    /// <summary>
    /// map_ is not in the stream. It is reattached from the player's map after loading, so it is
    /// unset until this runs.
    /// </summary>
    public override void DeserializeFinal() {
      map_ = apdat_.player_.map_;
    }

    /**
     * 家に帰る
     */
    public void GoHome() {
      // Marks the customer as done (inWater_ and nudeFlag_ set to 1, goods and food dropped),
      // hides them and switches to DIRECT before queuing commands. The commands then run in the
      // order they are added.
      inWater_ = 1;
      nudeFlag_ = 1;
      goods_ = null;
      food_ = null;

      hide_ = 1;
      ChangeState((int)STATE.DIRECT);

      // 外していないものを探して...
      int flag = 0;
      // flag gathers the items still to be returned. TOWER is added when wearEquip_ is 0. BAND is
      // added for a non-lodging customer with no bag and an existing locker chip. Any set bit
      // queues a take-off command first. Otherwise a non-lodging customer who does hold a bag has
      // their bed room cleared.
      if (wearEquip_ == 0) {
        flag |= (int)ATTR.TOWER;
      }
      if (lodging_ == false && bag_ == -1 && GetLockerChip() != null) {
        flag |= (int)ATTR.BAND;
      }

      if (flag != 0) {
        AddCommandTakeOffWear(flag);
      } else if (lodging_ == false && bag_ != -1) {
        ClearBedRoom();
      }

      // A lodging customer makes a GoBedRoom visit in mode 2 before leaving, but only when the
      // room chip's building has a bedRoomBag_ entry at roomBedIndex_.
      if (IsLodging()) {
        var routeChip = GetRoomChip();
        bool retire = false;
        if (routeChip != null) {
          var routeBuilng = (game.map.Building)routeChip.building_;
          if (Lib.CheckLength(routeBuilng.bedRoomBag_, roomBedIndex_)) {
            retire = true;
          }
        }

        if (retire) {
          GoBedRoom(roomAx_, roomAy_, roomID_, 2);
        }
      }

      // 入り口に向かい、
      AddCommandMoveRoute(map_.GetNearEntrance(x_, y_, false));

      // 出現位置入口に戻る
      var arr = Lib.Random(map_.appearPos_);
      // After walking to the nearest entrance, the customer picks a random appear-position group
      // and a random chip within it, walks to that chip's center, and is then removed.
      var chip = Lib.Random(arr);
      AddCommandMoveRoute(chip.GetCellCenter());
      AddCommandRemove();
    }

    /// <summary>
    /// A negative rank means the customer's own class level is used. Lift sets that pass CheckRank
    /// are collected, and all sets are used if none pass. One set is picked at random, and each
    /// lift linked from it becomes a LiftInfo (id, ax, ay) in ride order.
    /// </summary>
    public void GoLifts(int rank = -1) {
      if (rank < 0) {
        rank = GetClassLevel();
      }

      //ランクが合致するリフト
      var list = new List<game.map.LiftSet>();
      for (int i = 0; i < map_.liftSet_.Count; ++i) {
        if (map_.liftSet_[i].CheckRank(rank)) {
          list.Add(map_.liftSet_[i]);
        }
      }
      //なければリフトすべて
      if (list.Count <= 0) {
        for (int i = 0; i < map_.liftSet_.Count; ++i) {
          list.Add(map_.liftSet_[i]);
        }
      }

      var lifts = Lib.Random(list);

      // 向かう先のリフトを決める
      var linklifts = lifts.GetLink();

      ClearLiftState();
      for (int i = 0; i < linklifts.Count; ++i) {
        liftInfo_.Add(new LiftInfo(linklifts[i].id_, linklifts[i].ax_, linklifts[i].ay_));
      }

      HeadForLift();
    }

    /// <summary>
    /// Relies on liftAx_, liftAy_ and liftID_ already naming a valid lift. If they don't resolve,
    /// it returns false and queues nothing. A queue index of -1 marks the customer as walking
    /// toward the queue rather than standing in it.
    /// </summary>
    bool HeadForLift() {
      var queueLifts = GetQueueLifts();
      if (queueLifts == null) {
        return false;
      }

      liftQueueIndex_ = -1;
      liftState_ = 1;

      var areaChips = queueLifts.parent_.building_.areaChips_;
      game.map.MapChip to = null;
      // The walk target is a corner of the building's area chips, picked by the first node's
      // direction. A normal lift uses the first chip of the last row. A reversed lift uses the
      // last chip of the first row.
      if (queueLifts.node_[0].IsReverse() == false) { // 普通
        to = areaChips[areaChips.Length - 1][0];
      } else { // 逆
        to = areaChips[0][areaChips[0].Length - 1];
      }

      var toPos = to.GetCellCenter();
      AddCommandMoveRoute(toPos[0], toPos[1]);

      AddCommandLiftsQueue();

      return true;
    }

    /// <summary>
    /// Finds the lift by looking up the map chip at liftAx_/liftAy_. It returns null unless that
    /// chip's building is a LiftSet.Node whose set id equals liftID_, so a stale id or a replaced
    /// building gives null.
    /// </summary>
    public game.map.LiftSet GetQueueLifts() {
      var chip = map_.GetMapChip(liftAx_, liftAy_);
      if (chip == null || !(chip.building_ is game.map.LiftSet.Node)) {
        return null;
      }

      var node = chip.building_ as game.map.LiftSet.Node;
      var lifts = node.liftSet_;
      if (lifts.id_ != liftID_) {
        return null;
      }

      return lifts;
    }

    /// <summary>
    /// Scans every customer on the same map aiming at the same lift coordinates and id, this
    /// customer included, and returns the highest liftQueueIndex_. With queue indexes 0, 2 and -1
    /// the result is 2. With no one queued, or only walkers at -1, the result is -1.
    /// </summary>
    int GetLiftsLastQueueIndex() {
      int ret = -1;

      int lax = liftAx_;
      int lay = liftAy_;
      int lid = liftID_;

      for (int i = 0; i < apdat_.humans_[(int)HumanManagerBase.CATEGORY.CUSTOMER].Size(); ++i) {
        var customer = (HumanCustomer)apdat_.humans_[(int)HumanManagerBase.CATEGORY.CUSTOMER].ElementAt(i);
        if (customer.map_ != map_) {
          continue;
        }

        if (customer.liftAx_ != lax || customer.liftAy_ != lay || customer.liftID_ != lid) {
          continue;
        }

        if (ret >= customer.liftQueueIndex_) {
          continue;
        }

        ret = customer.liftQueueIndex_;
      }

      return ret;
    }

    public int[] GetLiftsQueuePosition(int index) {
      var lifts = GetQueueLifts();
      if (lifts == null) {
        return null;
      }

      // The queue direction is 3 for a normal lift and 0 for a reversed one.
      return GetQueuePosition(map_, liftAx_, liftAy_, index, lifts.node_[0].IsReverse() == false ? (sbyte)3 : (sbyte)0);
    }

    int[] GetQueuePosition(game.map.MapBase map, int ax, int ay, int index, sbyte dir) {
      // Positions past index 8 all collapse onto slot 8, so a long queue stacks at its tail.
      if (index > 8) {
        index = 8;
      }

      int[] center = map.GetCellCenter(ax, ay);

      int[] relative = VISIT_QUEUE_OFFSET[0];

      int offsetX;
      int offsetY;
      // Rotates the base offset VISIT_QUEUE_OFFSET[0] in quarter turns and scales it by index. dir
      // 0 gives (rx,ry), 1 gives (-ry,rx), 2 gives (-rx,-ry), and any other value gives (ry,-rx).
      if (dir == 0) {
        offsetX = relative[0] * index;
        offsetY = relative[1] * index;
      } else if (dir == 1) {
        offsetX = -relative[1] * index;
        offsetY = relative[0] * index;
      } else if (dir == 2) {
        offsetX = -relative[0] * index;
        offsetY = -relative[1] * index;
      } else {
        offsetX = relative[1] * index;
        offsetY = -relative[0] * index;
      }

      int x = 0;
      int y = 0;
      x = center[0];
      y = center[1];
      // Converts the grid offset to isometric screen space: x moves by 8*(ox-oy) and y by
      // 4*(ox+oy). An offset of (2,0) moves x by 16 and y by 8. The result is the shared
      // getQueuePositionTmp_ buffer, so every call overwrites the previous one, and a caller must
      // copy it before calling again.
      int[] tmp = getQueuePositionTmp_;
      tmp[0] = x + offsetX * 8 - offsetY * 8;
      tmp[1] = y + offsetX * 4 + offsetY * 4;
      return tmp;
    }

    public void LiftGetOff() {
      hide_ = 1;

      // The lift just ridden is looked up before the route advances and before ClearLiftState runs
      // below.
      var lifts = GetQueueLifts();

      // The first liftInfo_ entry is the lift just finished. If more remain and the next one
      // resolves, the customer walks on to it and nothing else happens here.
      if (0 < liftInfo_.Count) {
        liftInfo_.RemoveAt(0);
        if (0 < liftInfo_.Count && HeadForLift()) {
          return;
        }
      }

      if (lifts == null) {
        ForceGoHome(0);
        return;
      }

      // The last node's direction decides which way the customer sets off.
      bool reverse = lifts.node_[lifts.node_.Count - 1].IsReverse();

      // すぐ後に通る人がいるので(次に乗る人がすぐ乗ってしまう)、
      // 現在向かっているリフトの状態はクリアしておく
      ClearLiftState();
      // 滑り出す場所を決める

      int[] pos = map_.GetPlayAreaCellLocation(x_, y_);

      // A student waits for school. A customer with a school_ who is not a student goes to a
      // meeting spot: a slope start by default, or a random get-off chip's center with a direction
      // of 2 or 1 when one exists. With no spot at all they go home. Everyone else gets off the
      // lift normally, with +1 or -1 following the direction.
      if (IsStudent() || school_ != null) {
        // 学生
        if (IsStudent()) {
          AddCommandSchoolWait();
        } else if (school_ != null) {
          int[] startPos = GetPlaySkiSlopPos(pos, reverse);

          var chips = GetOffPos();
          game.map.MapChip meetingChip = (chips.Count <= 0 ? null : chips[Lib.Random(chips.Count)]);
          if (meetingChip != null) {
            var meetingPos = map_.GetCellCenter(meetingChip.ax_, meetingChip.ay_);
            startPos = new int[] { meetingPos[0], meetingPos[1], (Lib.Random(101) < 50) ? 2 : 1 };
          }

          if (startPos != null) {
            AddCommandSchoolMeeting(startPos);
          } else {
            ForceGoHome(0);
          }
        }
      } else {
        AddCommandGetOffLift(!reverse ? 1 : -1);
      }

    }

    /// <summary>
    /// Tries two neighbor play-area cells of c in random order. The first is one step along x, or
    /// along y when reversed, and the second is the diagonal (1,1). Cells outside the play area are
    /// skipped.
    /// </summary>
    int[] GetPlaySkiSlopPos(int[] c, bool reverse) {
      var nextPositions = new int[][] {
        new int[]{ 0 + (reverse ? 0 : 1), 0 + (reverse ? 1 : 0) },
        new int[]{ 1, 1 },
      };

      int[] randPosRand = Lib.GetRandTable(nextPositions.Length);
      for (int j = 0; j < randPosRand.Length; ++j) {
        int sx = c[0] + nextPositions[randPosRand[j]][0];
        int sy = c[1] + nextPositions[randPosRand[j]][1];
        if (map_.CheckPlayAreaAry(sx, sy) == false) {
          continue;
        }

        // Each play-area cell covers 3x3 map chips. For example, cell (5,5) covers chips x 15..17
        // and y 15..17, and random slot 7 picks chip (15+7%3, 15+7/3) = (16,17).
        sx *= 3;
        sy *= 3;

        int[] randAreaRand = Lib.GetRandTable(3 * 3);
        for (int i = 0; i < randAreaRand.Length; ++i) {
          int x = sx + randAreaRand[i] % 3;
          int y = sy + randAreaRand[i] / 3;
          var tmpChip = map_.GetMapChip(x, y);
          // Chips that are missing or already developed are skipped. The first chip with any slope
          // found supplies a random slope's center and direction. null means no candidate cell
          // produced one.
          if (tmpChip == null || tmpChip.develop_ != null) {
            continue;
          }

          var searchList = SearchSlope(tmpChip.ax_, tmpChip.ay_);
          if (searchList.Count <= 0) {
            continue;
          }

          object[] objs = searchList[Lib.Random(searchList.Count)];
          game.map.MapChip rampChip = (game.map.MapChip)objs[0];
          int dir = (int)objs[1];

          int[] rampPos = rampChip.GetCellCenter();
          return new int[] { rampPos[0], rampPos[1], dir };
        }
      }

      return null;
    }

  } // class HumanCustomer

} // namespace game
