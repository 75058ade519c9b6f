/*
 * Draws a customer, its overhead indicators and its snow trail, advances its state each frame, and
 * picks where it goes next when it is idle. GetDrawInfo builds the sprite index from
 * GetWalkSebHead plus dir_, or uses overwriteSeb_ when set (DrawLiftRide sets it), and wraps
 * frame_. Draw, GetDrawInfo, GetWalkSebHead and GetResource branch on the same wearEquip_,
 * IsSwimsuit and nudeFlag_ order, so the sprite set and its frame count agree. Update advances
 * frame_, equipFrame_, the effect counters, footprints_ and splash_, which Draw and RegistZSort
 * read later. Control calls SelectBuild, which uses ChoiceBuild for a weighted random pick.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Lib = ext.util.Lib;

namespace game
{
	public partial class HumanCustomer : HumanBase
	{
    /// <summary>
    /// Draws the jump shadow first, then the body variant, then the sparkle effect, the
    /// point-pickup icon and expMulObj_ on top.
    /// </summary>
    public override void Draw(bririlin.unity.ui.Graphics g, float px, float py)
		{
			var fscr = GetFirstScript();
			int fscrID = -1;
			if (fscr != null) { fscrID = fscr[0]; }

			var path = GetDrawInfo();

			//
			// ジャンプ先航跡
			//
			float jumpHgt = (jumpEvent_ != null ? jumpEvent_.jumpHeight_ : 0f);
			// The shadow shrinks as the jump rises: t = 20 * (1 - h/15), with a floor of 10. A
			// height of 6 gives t = 12. A height of 12 gives 4, which is raised to 10. The ellipse
			// is drawn jumpHgt below py.
			if (0f < jumpHgt)
			{
				float rt = 1f - (jumpHgt / 15f);
				int t = (int)(20 * rt);
				if (t < 10) { t = 10; }
				var c = apdat_.GetSeasonShadowColor();
				if (1 < t)
				{
					g.SetColor(c[0], c[1], c[2], 160);
					g.FillArc(px - (t/2), py + jumpHgt, t, t / 2, 0f, 360f);
				}
			}

			//
			// キャラクター
			//

      var model = apdat_.customerList_[modelID_];
			// These branches follow the same order as GetResource and GetDrawInfo, so the frame
			// that GetDrawInfo wrapped is valid for the sprite set drawn here.
			if (wearEquip_ == 0)
			{
				if (school_ != null)
				{
					// Inside a school the outfit comes from the school's clerk. Rows 0 to 4 of
					// instructorInfo_ are copied into equip_ slots 0, 4, 5, 6 and 7, using column
					// 0 in winter and column 1 otherwise, and equip_ is overwritten on every draw.
					var clerk = apdat_.clerkList_[school_.GetModel().shopClerk_];
          var cus = clerk.GetCustomer();
          bool winter = apdat_.IsWinter();
          equip_[0] = clerk.instructorInfo_[0][winter ? 0:1];
					equip_[4] = clerk.instructorInfo_[1][winter ? 0:1];
					equip_[5] = clerk.instructorInfo_[2][winter ? 0:1];
					equip_[6] = clerk.instructorInfo_[3][winter ? 0:1];
					equip_[7] = clerk.instructorInfo_[4][winter ? 0:1];
					// equipFrame_ / 1000 % 2 alternates between poses every 1000 units. For
					// example, 1500 gives 1 and 2500 gives 0. AddEquipFrame wraps equipFrame_ to 0
					// once it passes 4000.
					data.Customer.DrawWearBody(
						g, px, py, path[0], path[1],
						clerk.instructorHeadImg_, equip_, cus.age_, cus.gender_, -1,
						equipFrame_ / 1000 % 2, false, apdat_.IsWinter(), -1, -1);
				}
				else
				{
					model.DrawWear(
						g, px, py, path[0], path[1], equip_,
						-1, equipFrame_ / 1000 % 2,
						IsStudent(), apdat_.IsWinter());
				}
			}
			else if (IsSwimsuit())
			{
				model.DrawSwimsuit(g, px, py, path[0], path[1], inWater_ == 0);
			}
			else if (nudeFlag_ == 0)
			{
				model.DrawNude(g, px, py, path[0], path[1], inWater_ == 0);
			}
			else
			{
				var food = currentFood_;
				model.DrawBody(g, px, py, path[0], path[1], apdat_.IsWinter(), 1, bag_, food, goods_, futonColor_, model.gender_, hikingGetHarvest_);
			}

			// A value of -1 means the sparkle is inactive. Update counts it up and clears it after
			// the last frame of effect 15.
			if (kiramekiFrame_ != -1)
			{
				apdat_.DrawEffect(g, px, py, 15, kiramekiFrame_);
			}

			int moveExpMulObj = 0;
			// For the first 10 frames the point icon moves along a Bezier from cy toward cy - 30
			// and back to cy. After frame 10 effect 5 plays from frame 1 at the base position.
			if (kiramekiGetFrame_ != -1)
			{
				int cx = (int)px, cy = (int)py - 40;
				if (kiramekiGetFrame_ <= 10)
				{
					// 4096 / 10 is 409 in integer math, so r reaches 4090 at frame 10.
					int r = 4096 / 10 * kiramekiGetFrame_;
					cy = Lib.Bezier(cy, cy - 30, cy, r);
					Get.Draw(g, cx, cy, 2, Get.Point(1), false, false, true);
				}
				else
				{
					int frm = kiramekiGetFrame_ - 10;
					apdat_.DrawEffect(g, cx - 4, cy, 5, frm);
					apdat_.resCom_.DrawSeb(g, (cx - 15) + 2, cy - 12, 6);
					Get.Draw(g, cx, cy, 2, Get.Point(1), false, false, true);
				}

				// Gives the icon's offset from its base height, minus 12, so expMulObj_ is drawn
				// above the icon. Once the rise ends, cy equals the base and the offset is -12.
				moveExpMulObj = cy - (int)(py - 40) - 12;
			}

			if (expMulObj_ != null)
			{
				expMulObj_.Draw(g, px, py - 40 + moveExpMulObj);
			}
		}

		/// <summary>
		/// Draws above-head overlays chosen by the first script entry, then draws either the red
		/// slow balloon or the normal speech balloon.
		/// </summary>
		public override void DrawOpt(bririlin.unity.ui.Graphics g, float ofX, float ofY)
    {
      int[] pos = this.GetDrawPos();
      int x = pos[0] + (int)ofX;
      int y = pos[1] + (int)ofY;

			int[] lastScr = GetFirstScript();
			if (lastScr != null)
			{
				if (lastScr[0] == SCR_ADD_INTEREST)
				{
					data.Customer model = GetModel();

					// 興味度・満足度ゲージ
					int ya = y - 28 - 10;
					// lastScr[5] == 1 shows the interest ratio in blue. Any other value shows
					// satisfaction in orange.
					int ratio = lastScr[5] != 1 ? model.GetSatisfactionRatio() : model.GetInterestRatio();
					int color = lastScr[5] != 1 ? bririlin.unity.ui.Graphics.GetColorOfRGB(255,126,  0)
						                          : bririlin.unity.ui.Graphics.GetColorOfRGB(  0,126,255);
					data.Customer.DrawMater(
						g, x - (60/2), ya, ratio, 60, color, true);

					// 興味追加を行ったことを示す数値
					int add = lastScr[6];
					// lastScr[2] counts frames. The number stays at lastScr[6] for 10 frames, and
					// after that it is eased toward 0 with frm = lastScr[2] - 10, so frame 15
					// gives frm 5.
					if (10 < lastScr[2])
					{
						int frm = lastScr[2] - 10;
						add = bririlin.unity.graph.Graph.Easing(lastScr[6], 0, 20, frm, 0);
					}

					Lib.DrawCommaNum(g, add, x + 30, ya);
				}

				else if (lastScr[0] == SCR_GET_EXP)
        {
          // lastScr[4] picks both the parameter icon and the lvo_ entry whose level and next-exp
          // ratio are shown. lastScr[3] is the gained amount, and it eases out after frame 10 like
          // the interest number.
          const int ICON_SIZE = 52;

          int ex = x - (ICON_SIZE / 2);
          int ya = y - 28 - 4;

          var lvo = GetModel().lvo_[lastScr[4]];

          data.Customer.DrawParamIcon(g, lastScr[4], ex, ya - 16);
          apdat_.resCom_.DrawSeb(g, (ex + ICON_SIZE - 9) - 2 - 10, ya - 8, 17, 12);
          apdat_.DrawNumImage(
            g, 17, lvo.lv_, ex + ICON_SIZE, ya - 8, 0, 4, null);

          Lib.DrawMater(
            g, 81, ex, ya, lvo.GetNextExpRatio(), null);

          int add;
          add = lastScr[3];
          if (10 < lastScr[2])
          {
            int frm = lastScr[2] - 10;
            add = bririlin.unity.graph.Graph.Easing(lastScr[3], 0, 20, frm, 0);
          }

          Lib.DrawCommaNum(g, add, (ex + ICON_SIZE), ya - 2);
        }
				else if (lastScr[0] == SCR_LETS_HIKING
					&& lastScr[1] == 1 && lastScr[4] == 1)
				{
					// lastScr[3] indexes hikingGetHarvest_, and the stored value then indexes
					// harvestList_ for the icon.
					int harvest = hikingGetHarvest_[lastScr[3]];
					int ya = y - 28 - 4 - 8;

					// For 20 frames the icon hops along a Bezier 0, -40, 0 with r = 204 * frame.
					// After that it stays put while effect 5 plays with frame count minus 20.
					if (lastScr[2] < 20)
					{
						ya += Lib.Bezier(
							0, -40, 0, 4096 / 20 * lastScr[2]);
					}
					else
					{
						int frm = lastScr[2] - 20;
						apdat_.DrawEffect(g, x, ya, 5, frm);
					}

					apdat_.harvestList_[harvest].DrawIcon(g, x - 8, ya - 8);
				}
			}

			// The balloon bobs by (loopCounter_ / 4 % 8) % 4, so the offset steps through 0, 1, 2,
			// 3 and changes every 4 loop ticks.
			if (slowBalloon_ != -1)
			{
				g.SetColor(255, 0, 0);
				data.BalloonData.DrawFukidashi(
					g, 118, x, y - 28 + (apdat_.frmGame_.loopCounter_ / 4 % 8) % 4, false);
			}
			else
			{
        // A swimsuit customer out of the water shifts the balloon x by the left edge of the
        // current sprite frame's bounding rect.
        if (IsSwimsuit() && inWater_ == 0)
        {
          var path = GetDrawInfo();
          var rect = apdat_.resNude_.seb[path[0]].GetBoundingRect(path[1]);
          x += rect[0];
        }
        DrawFukidashi(g, null, x, y);
			}
		}

		/// <summary>
		/// リフトに乗っている状態で描画を行う
		/// </summary>
		public void DrawLiftRide(
			bririlin.unity.ui.Graphics g, float x, float y, game.map.LiftSet.Lift lift)
		{
			// 乗下車の判断
			sbyte rootTimg = (sbyte)lift.GetRootTiming();
			// Styles outside 0 to 2 keep normal = 12 and equip = -1.
			sbyte nextRootTimg = (sbyte)lift.GetNextRootTiming();

			int normal = 12;
			int equip = -1;

			int style = this.GetStyle();
			switch (style)
			{
				case 0:
					normal = 13;
					equip = 14;
					break;

				case 1:
					normal = 25;
					equip = 26;
					break;

				case 2:
					normal = 27;
					equip = 28;
					break;
			}

			// In the WALK section the equip pose is used, with the frame inverted from the lift
			// direction: dir_ 1 gives frame 0, and anything else gives frame 1.
			if (rootTimg == (sbyte)game.map.LiftSet.Node.RootType.WALK)
			{
				this.overwriteSeb_ = equip;
				this.frame_ = lift.dir_ == 1 ? 0 : 1;
			}
			else
			{
				// Approaching a CONNECT node, the equip pose shows only while the next-root ratio
				// is between 0.28 and 0.73 inclusive. Otherwise the seated pose uses lift.dir_ as
				// the frame.
				if (nextRootTimg == (sbyte)game.map.LiftSet.Node.RootType.CONNECT)
				{
					float ratio = lift.GetNextRootRatio();
					const float MIN = 0.28f, MAX = 0.73f;
					if (MIN <= ratio && ratio <= MAX)
					{
						this.overwriteSeb_ = equip;
						this.frame_ = lift.dir_ == 1 ? 0 : 1;
					}
					else
					{
						this.overwriteSeb_ = normal;
						this.frame_ = lift.dir_;
					}
				}
				else
				{
					this.overwriteSeb_ = normal;
					this.frame_ = lift.dir_;
				}
			}

			// overwriteSeb_ stays set after this call, so GetDrawInfo uses it instead of the walk
			// sprite. If equip is -1, the WALK case leaves overwriteSeb_ at -1 and the walk sprite
			// is drawn.
			this.Draw(g, x, y);
		}

		/// <summary>
		/// Returns the shared drawInfoTmp_ array, which is refilled on every call. Callers read [0]
		/// as the sprite index and [1] as the frame before the next call.
		/// </summary>
		internal override int[] GetDrawInfo()
		{
			int walkSeb = this.drawInfoTmp_[0] = this.GetWalkSebHead() + this.dir_;
			this.drawInfoTmp_[1] = this.frame_;

			// An overriding sprite uses frame_ as it is, with no wrap.
			if (this.overwriteSeb_ != -1)
			{
				this.drawInfoTmp_[0] = this.overwriteSeb_;
			}
			else
			{
				int max = 1;
				if (this.wearEquip_ == 0)
				{
					max = apdat_.resWear_.seb[walkSeb].GetMaxFrame();
				}
				else if (this.IsSwimsuit())
				{
					max = apdat_.resSwim_.seb[walkSeb].GetMaxFrame();
				}
				else if (this.nudeFlag_ == 0)
				{
					max = apdat_.resNude_.seb[walkSeb].GetMaxFrame();
				}
				else
				{
					max = apdat_.resBody_.seb[walkSeb].GetMaxFrame();
				}
				// frame_ is wrapped in place. For example, frame_ 7 with 4 frames becomes 3, which
				// keeps Update's counter in range.
				this.drawInfoTmp_[1] = this.frame_ %= max;
			}

			return this.drawInfoTmp_;
		}

		#region リフト

		/// <summary>
		/// Returns the base walk sprite index, and callers add dir_ to it.
		/// </summary>
		int GetWalkSebHead()
		{
			if (this.wearEquip_ == 0)
			{
        game.map.MapChip chip = this.GetUnderChip();

				bool isSchool = false;

        // A null chip counts as school ground. That makes the || below short-circuit before
        // chip.IsFloor() is reached on a null chip.
        if (chip == null) {
          isSchool = true;
        }
        else if (chip.building_ is game.map.LiftSet.Node) {
          var node = ((game.map.LiftSet.Node)chip.building_);
          var mdl = node.liftSet_.GetModel();
          if (node.type_ != 0) { /* nothing */ }
          else if (mdl.type_ != 1) { /* nothing */ }
          else { isSchool = true; }
        }

				int nrm = 100;
				switch (this.GetStyle())
				{
					case 0:
						return (isSchool || chip.IsFloor()) ? 15 : nrm;
					case 1:
						return (isSchool || chip.IsFloor()) ? 21 : 204;
					case 2:
						return (isSchool || chip.IsFloor()) ? 29 : 304;
				}
				return nrm;
			}
			else if (this.IsSwimsuit())
			{
				// Swimsuit and nude customers share the same heads: 8 on land and 4 in water.
				return this.inWater_==0 ? 8 : 4;
			}
			else if (this.nudeFlag_ == 0)
			{
				return this.inWater_==0 ? 8 : 4;
			}
			else
			{
				// With equipRuck_ at 0, a customer carrying any harvest uses 63 and one carrying
				// none uses 58.
				if (this.equipRuck_ == 0)
				{
					if (hikingGetHarvest_ != null && 0 < hikingGetHarvest_.Count)
					{
						return 63;
					}
					else
					{
						return 58;
					}
				}
				else
				{
					// A carried bag uses 16, or 79 when the model's age_ is 3. Otherwise food uses
					// 71, and the fallback is 0.
					if (this.bag_ != -1)
					{
						var mdl = GetModel();
						return (mdl.age_ != 3) ? 16 : 79;
					}
					else
					{
					  if (currentFood_ != null) {
					    return 71;
					  }
						return 0;
					}
				}
			}
		}

		/// <summary>
		/// 降りる
		/// </summary>
		int GetLiftGetOffseb(bool reverse)
		{
			// Returns the get-off sprite for styles 0 to 2, and -1 for any other style.
			switch (this.GetStyle())
			{
				case 0:
					return reverse ? 133 : 121;
				case 1:
					return reverse ? 222 : 221;
				case 2:
					return reverse ? 326 : 325;
			}

			return -1;
		}

		/// <summary>
		/// 転ぶ
		/// </summary>
		int GetFallSeb(bool left)
		{
			// Returns the fall sprite for styles 0 to 2, and -1 for any other style.
			switch (this.GetStyle())
			{
				case 0:
					return left ? 130 : 129;
				case 1:
					return left ? 218 : 217;
				case 2:
					return left ? 316 : 315;
			}

			return -1;
		}

		#endregion

		#region ZSort関連

		/// <summary>
		/// Queues the customer, its footprints and its splashes for depth-sorted drawing. It does
		/// so only when the customer is visible and is on the map being sorted.
		/// </summary>
		public override void RegistZSort(
      game.map.MapBase map, int index, int ofX, int ofY)
		{
			if (!this.Visible() || this.map_ == null || (this.map_ != map)) return;

			int[] pos = this.GetDrawPos();

			//
			// 寝ているならば、その位置に合わせる
			//
			if (IsSleep())
			{
				// A sleeping customer is placed at its bed slot roomBedIndex_, and moved one unit
				// left when overwriteSeb_ is 15.
				var chip = GetRoomChip();
				if (chip != null && chip.building_ is game.map.Building)
				{
					var bld = ((game.map.Building)chip.building_);
					int[] bedPos = bld.GetBedPos(this.roomBedIndex_);
					pos[0] = bedPos[0];
					pos[1] = bedPos[1];
					if (overwriteSeb_ == 15)
					{
						--pos[0];
					}
				}
			}

			//
			// ジャンプ中
			//
			float jumpHgt = (jumpEvent_ != null ? jumpEvent_.jumpHeight_ : 0f);

			// Depth is taken from the position after the bed adjustment.
			this.depth_ = this.map_.GetDepth(pos[0], pos[1], this);

			var chipUnder = GetUnderChip();

			int x = pos[0] + ofX, y = pos[1] + ofY;
			// Jump height raises the sort depth and lifts the drawn y by the same amount.
			apdat_.InsertGameObject(
				0, 5, this.depth_ + (int)jumpHgt,
				x, y - (int)jumpHgt, this, chipUnder
			);

			// Low quality draws only the customer itself.
			if (apdat_.IsQualityLow()) return;

			//
			// 足跡ソート
			//
			// だんだん消えていくもの
			for (int i = 0; i < this.footprints_.Count; ++i)
			{
				// Each mark stores the next mark's position, or the customer's position for the
				// newest one, which links the trail. Traces with seb_ -1 and frame_ 1 were made
				// while airborne and are skipped.
				FootPrints fp = this.footprints_[i];

				// 影のときで
				if (fp.seb_ == -1 && fp.frame_ == 1) continue;

				FootPrints next = null;
				if (i + 1 < this.footprints_.Count)
				{
					next = this.footprints_[i + 1];
					fp.nextX_ = next.x_ + ofX;
					fp.nextY_ = next.y_ + ofY;
				}
				else
				{
					fp.nextX_ = x;
					fp.nextY_ = y;
				}

				apdat_.InsertGameObject(
					0, 11, this.depth_ - 2,
					fp.x_ + ofX, fp.y_ + ofY, fp, chipUnder
				);
			}

			// Splashes sort at depth_ - 1, between the customer and its footprints at depth_ - 2.
			// ary[3] is the frame counter that Update advances.
			for (int i = splash_.Count - 1; 0 <= i; --i)
			{
				var ary = splash_[i];
				apdat_.InsertGameObject(
					0, 0, 0, this.depth_ - 1, ary[0], ary[3], ary[1] + ofX, ary[2] + ofY, 0, chipUnder
				);
			}
		}

		#endregion

		/// <summary>
		/// The effect counters, cold damage, footprint decay and splash frames run before
		/// UpdateStart. That means they advance even when UpdateStart returns 1 (true) or 2 (false)
		/// early.
		/// </summary>
		public override bool Update(int index)
		{
			if (kiramekiFrame_ != -1)
			{
				++kiramekiFrame_;
				// The sparkle ends after the last frame of effect 15.
				if (apdat_.GetEffectMaxFrame(15) - 1 < kiramekiFrame_)
				{
					kiramekiFrame_ = -1;
				}
			}
			if (kiramekiGetFrame_ != -1)
			{
				++kiramekiGetFrame_;
				// This covers the 10 rising frames plus the length of effect 5, matching the split
				// at 10 in Draw.
				if (10 + apdat_.GetEffectMaxFrame(5) - 1 < kiramekiGetFrame_)
				{
					kiramekiGetFrame_ = -1;
				}
			}
			if (expMulObj_ != null && !expMulObj_.Update()) { expMulObj_ = null; }
      // currentFood_ is rebuilt every frame from the first entry of food_, or null when food_ is
      // empty.
      currentFood_ = null;
      if (food_ != null && 0 < food_.Count) {
        currentFood_ = apdat_.foodList_[food_[0]];
      }

      //
      // 雪山演出
      //
      if (apdat_.IsWinter()) {
        if (wearEquip_ == 0) {
          int scr = GetFirstScriptID();

          // Elevation / 10 is scaled by weather (1 gives 125%, 3 gives 150%, 5 gives 250%). Cold
          // guard is clamped to 0 to 100 and inverted. For example, elevation 400 gives 40,
          // weather 3 raises it to 60, and guard 30 becomes 70, so damage = 60 * 70 / 100 = 42.
          if (scr == SCR_SKI_TRICK && apdat_.IsWinter()) {
            int elev = map_.GetElevation(y_);
            elev /= 10;
            int GUARD = this.GetColdGuard();
            int weather = apdat_.player_.weather_;
            if (weather == 1) {
              elev = (elev * 125) / 100;
            }
            else if (weather == 3) {
              elev = (elev * 150) / 100;
            }
            else if (weather == 5) {
              elev = (elev * 250) / 100;
            }
            if (GUARD < 0) GUARD = 0;
            if (100 < GUARD) GUARD = 100;
            GUARD = 100 - GUARD;
            int dmg = (elev * GUARD) / 100;
            this.coldDamage_ = dmg;
            this.coldHeight_ = elev;
            this.coldGuard_ = GUARD;
            if (0 < dmg) {
              this.SubPhysical(dmg);
            }
          }
        }
      }

      // Each footprint loses one life per update, so marks created with 20 last 20 updates.
      // Iterating backwards lets RemoveAt avoid skipping elements.
      for (int i = footprints_.Count - 1; 0 <= i; --i)
			{
				var fp = footprints_[i];
				--fp.life_;
				if (fp.life_ <= 0)
				{
					footprints_.RemoveAt(i);
				}
			}

			// A splash is removed once its counter passes the last frame of effect sprite 0.
			for (int i = splash_.Count - 1; 0 <= i; --i)
			{
				++splash_[i][3];
				if (apdat_.resEffect_.seb[0].GetMaxFrame() - 1 < splash_[i][3])
				{
					splash_.RemoveAt(i);
				}
			}

			switch (this.UpdateStart(index))
			{
				case 1: return true;
				case 2: return false;
			}

			// A customer carrying harvest who stands on a chip with baseType_ 2 and hideID_ -1
			// drops its current script. It is given commands to hand in the harvest and go to the
			// ruck locker.
			if (hikingGetHarvest_
        != null && 0 < hikingGetHarvest_.Count) {
        var chk = GetUnderChip();
        if (chk != null && chk.baseType_ == 2 && chk.hideID_ == -1) {
          ClearScript();
          AddCommandGetCustomerHarvest();
          AddCommandGoSkiPreparationBuild(3, LOCKER_RUCK_OUT);
        }
      }

			if (state_ == 1) // ゲレンデ滑走中
			{
				{
					int scr = GetFirstScriptID();

					const int NORMAL = 10;
					// The pose toggle speeds up with ski speed. div = 20 - 20 * ratio / 100 + 1,
					// so ratio 0 adds 47, ratio 50 adds 90 and ratio 100 adds 1000. The (int) cast
					// means speeds below 1 add nothing.
					if (0 < (int)skiSpeed_)
					{
						int speedRatio = Lib.GetRatio(skiSpeed_, this.GetSpeedMax());
						int div = 20 - 20 * speedRatio / 100 + 1;
						this.AddEquipFrame(1000 / div);
					}

					switch (scr)
					{
						case SCR_SKI_TRICK:
							break;

						case SCR_BREAK:
							break;

						default:
							// Velocity is set from the current speed before acceleration is
							// applied, so the new speed takes effect next frame. The y component
							// is the negated sine of skiAngle_.
							if (0.1f <= skiSpeed_)
							{
								// 現在の速度を求める
								float curSpeed = skiSpeed_;

								// 指定の傾きにおける向きベクトルを求める
								vx_ = curSpeed * Lib.Cos(skiAngle_);
								vy_ = -curSpeed * Lib.Sin(skiAngle_);

								var under = this.GetUnderChip();
								// With no chip underneath the customer stops completely. Slopes
								// add acceleration, flat chips multiply speed by 0.8 each frame,
								// and the result is capped at GetSpeedMax.
								if (under == null)
								{
									vx_ = vy_ = 0.0f;
									skiSpeed_ = 0.0f;
								}
								else
								{
									if (under.IsSlope())
									{
										skiSpeed_ += this.GetAccelSpeed();
									}
									else
									{
										skiSpeed_ *= 0.8f;
									}

									if (this.GetSpeedMax() < skiSpeed_)
									{
										skiSpeed_ = this.GetSpeedMax();
									}
								}
							}
							break;
					}

          // Adds a trail mark on every ski update. AddTrace does nothing outside winter.
          AddTrace();
				}
			}
			else // 通常時
			{
				if (overwriteSeb_ == -1)
				{
					// isStop is true when there is any velocity, so drawInfoIsStop_ ends up true
					// only when the customer is standing still.
					bool isStop = 0f < System.Math.Abs(vx_ * 1000) + System.Math.Abs(vy_ * 1000);
					this.drawInfoIsStop_ = !isStop;
					if (isStop)
					{
						int head = GetWalkSebHead();
						var res = this.GetResource();
						// The walk frame advances and wraps by the frame count of head + dir_ in
						// the current resource.
						int max = res.seb[head + dir_].GetMaxFrame();
						this.frame_ = (frame_ + 1) % max;

						var under = GetUnderChip();
						// Off the floor, adding 125 per step flips the pose every 8 steps.
						if (under != null && !under.IsFloor())
						{
							this.AddEquipFrame(125);
						}

						// たまに登山の言葉
						if (under != null && equipRuck_ == 0 && under.baseType_ == 3)
						{
							// rnd is 0 only when loopCounter_ plus the random offset hits a
							// multiple of 100, which makes the hiking line occasional.
							int rnd = (apdat_.frmGame_.loopCounter_ + Lib.Random(40)) % 100;
							if (rnd == 0) { SetFukidashiRnd(data.BalloonData.HIKING_WALK, 50); }
						}

          	AddFootPrint(head);
        	}
					else
					{
						this.frame_ = 0;
					}
				}
			}

			return this.UpdateEnd();
		}

		/// <summary>
		/// A value above 4000 resets to 0 instead of wrapping by a modulo, so any overshoot is
		/// dropped.
		/// </summary>
		void AddEquipFrame(int add)
		{
			this.equipFrame_ += add;
			if (4000 < this.equipFrame_)
			{
				this.equipFrame_ = 0;
			}
		}

    float GetJumpHeight()
    {
      return (jumpEvent_ != null ? jumpEvent_.jumpHeight_ : 0f);
    }

    /// <summary>
    /// Adds a spriteless mark at the drawn position with a life of 20. Its frame is 1 while
    /// airborne, and RegistZSort skips those marks.
    /// </summary>
    public void AddTrace()
    {
      if (!apdat_.IsWinter()) return;

      this.footprints_.Add(
        new FootPrints(
          -1, (0f < GetJumpHeight()) ? 1 : 0,
          drawX_, drawY_, 20));
    }

    /// <summary>
    /// Adds a mark in winter only, and only on non-floor chips. Walk head 0 or LOCKER_RUCK_EQUIP
    /// uses footprint sprite 22 offset by dir_, and other heads leave a spriteless mark.
    /// </summary>
    void AddFootPrint(int walkSeb)
		{
      if (!apdat_.IsWinter()) return;
      game.map.MapChip chip = GetUnderChip();
      if (chip == null) return;
      if (chip.IsFloor()) return;

      int seb = -1;

      switch (walkSeb) {
        case 0:
        case LOCKER_RUCK_EQUIP:
          seb = 22;
          break;
      }

      if (seb < 0) {
        this.footprints_.Add(
          new FootPrints(
            -1, (0f < GetJumpHeight()) ? 1 : 0,
            drawX_, drawY_, 20));
      }
      else {
        var payload = apdat_.resGame_.seb[seb].GetSprite(frame_, 0);
        // The sprite mark is added only when the sprite at the current frame returns -99 in
        // payload[1].
        if (payload[1] != -99) return;
        this.footprints_.Add(
          new FootPrints(
            seb + dir_, this.frame_, this.drawX_, this.drawY_, 20));
      }
    }

		/// <summary>
		/// Liftstate 3 also holds focus, in addition to the base rules.
		/// </summary>
		public override bool FocusLock()
		{
			return base.FocusLock() || liftState_ == 3;
		}

		/// <summary>
		/// Picks the sprite set using the same branch order as Draw and GetDrawInfo.
		/// </summary>
		public bririlin.unity.ui.ResourceManager GetResource()
		{
			if (this.wearEquip_ == 0)
			{
				return apdat_.resWear_;
			}
			else if (this.IsSwimsuit())
			{
				return apdat_.resSwim_;
			}
			else if (this.nudeFlag_ == 0)
			{
				return apdat_.resNude_;
			}
			else
			{
				return apdat_.resBody_;
			}
		}

		public override void Control(int index)
		{
			// First script ID 100 sets wearEquip_ to 0 before any other check runs.
			if (this.GetFirstScriptID() == 100)
			{
				this.wearEquip_ = 0;
			}

			// 行動事項がある場合
			if (0 < this.script_.Size())
			{
				return;
			}

			// リフトに乗っているなら
			if (liftState_ != 0)
			{
				// A customer on a lift with no queued lifts is sent home.
				if (GetQueueLifts() == null)
				{
					ForceGoHome(0);
				}
				return;
			}
			
			// Type 0 customers choose a destination only in state 0. Type 1 customers queue an
			// instructor wait whenever their script is empty.
			if (type_ == 0)
			{
				if (this.state_ == 0)
				{
					this.SelectBuild();
				}
			}
			else
			if (type_ == 1)
			{
				AddCommandInstructorWait();
			}
		}

		/// <summary>
		/// Returns true when money_ is at most 1000 and hotelBuildTypes_ index 8 has no buildings.
		/// </summary>
		bool IsFewMoney()
		{
			if (money_ <= 1000)
			{
				{
					if (map_.hotelBuildTypes_[8].Count <= 0)
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Tries choices in priority order: hiking, fetching the ruck, skiing, the bank, need-based
		/// healing buildings, interest buildings, and finally the bed or home. Each choice that
		/// queues a command returns at once.
		/// </summary>
		void SelectBuild()
		{
			if (!ScriptObjectBase.apdat_.IsWinter() && (Lib.Random(101) < 25) && this.hikingCount_ == 0)
			{
				this.hikingCount_ = 1;
				this.AddCommandHikingPreparation();
				return;
			}

			if (equipRuck_ == 0)
			{
				this.AddCommandGoSkiPreparationBuild(3, LOCKER_RUCK_OUT);
				return;
			}

			if (CheckPlaySki() && this.hikingCount_ == 0)
			{
				if (Lib.Random(101) < 50)
				{
					int[] lst = new int[] {
						123, 124
					};
					SetFukidashi(lst[Lib.Random(lst.Length)], 20);
				}

				this.AddCommandPlaySkiPreparation();
				return;
			}

			// When no building of type 8 exists, the customer id is recorded once in
			// fewMoneyCustomer_. Event 34 runs when more than 20 ids are listed and CheckEvent on
			// it is false. The code then falls through to the later choices.
			if (money_ <= 1000 && playSkiInterest_)
			{
				var bank = map_.hotelBuildTypes_[8];
				if (0 < bank.Count)
				{
					GoBuild(bank[Lib.Random(bank.Count)].parent_, -1, 0);
					return;
				}
				else
				{
					if (!apdat_.eventList_[34].CheckEvent())
					{
						if (!apdat_.player_.fewMoneyCustomer_.Contains(this.id_))
						{
							apdat_.player_.fewMoneyCustomer_.Add(this.id_);
							bririlin.unity.util.Log.Info(String.Concat("[ few count=",apdat_.player_.fewMoneyCustomer_.Count," ]"));
						}

						if (20 < apdat_.player_.fewMoneyCustomer_.Count)
						{
							apdat_.eventList_[34].ExeEvent(-99, 0, String.Empty);
						}
					}
				}
			}

			// A lower physical, hunger or water ratio gives a higher chance. The three needs are
			// tried in random order against hotelHealTypes_ with the same index.
			int[] rate = new int[]
			{
				100 - GetPhysicalRatio(), 100 - GetHungryRatio(), 100 - GetWaterRatio()
			};
			foreach (int i in Lib.GetRandTable(rate.Length))
			{
				if (Lib.Random(101) < rate[i] && ChoiceBuild(map_.hotelHealTypes_[i]))
				{
					return;
				}
			}

			{
				// School buildings count only for rental customers with equip_[0] set. Waiting
				// places count in winter only for rental customers, and always otherwise. Interest
				// chips always count.
				var list = new List<game.map.Building>();

				for (int i = 0; i < map_.hotelBuild_.Count; ++i)
				{
					var bld = map_.hotelBuild_[i];
					var chip = bld.GetModel();

					if (chip.IsSchool() && IsEquipRental())
					{
						if (equip_[0] != -1) { list.Add(bld); }
					}
					else if (chip.IsWaitingPlace())
					{
						if (apdat_.IsWinter())
						{
							if (IsEquipRental()) { list.Add(bld); }
						}
						else { list.Add(bld); }
					}
					else if (chip.IsInterestChip(true))
					{
						list.Add(bld);
					}
				}

				if (ChoiceBuild(list)) { return; }
			}

			//
			// 宿に戻る
			//
			if (lodging_)
			{
				// Lodging customers return to their room. Other customers show the ski-end line
				// and leave.
				GoBedRoom(roomAx_, roomAy_, roomID_, 1);
			}
			else
			{
				SetFukidashiRnd(SCR_SKI_END, 50);
				GoHome();
			}

			return;
		}

		/// <summary>
		/// Returns false when the visit history holds more than 5 shop buildings. Otherwise it
		/// scores the open, affordable, stocked and unvisited buildings and tries them in random
		/// order.
		/// </summary>
		bool ChoiceBuild(List<game.map.Building> orgList)
		{
      int shopCount = 0;
      for (int i = 0; i < visitBuildHistory_.Count; ++i) {
        int mdlID = visitBuildHistory_[i][0];
        // 宿のお店
        if (apdat_.chipModelList_[mdlID].IsShopBuild()) {
          ++shopCount;
        }
      }
      if (5 < shopCount) return false;

			if (orgList == null || orgList.Count <= 0)
			{
				return false;
			}

			var list = new List<object[]>();
			var baseChip = this.GetBaseChip();
			var model = GetModel();

			for (int i = 0; i < orgList.Count; ++i)
			{
				var bld = orgList[i];
				var mdlb = bld.GetModel();

				if (bld.noWay_) continue;

				if (!bld.IsShopStockOk()) continue;

				if (money_ < bld.GetVisitFee(-1)) continue;

				//
				// 通ったことがあるチップ
				//
				bool go = false;
				for (int j = 0; j < this.visitBuildHistory_.Count; ++j)
				{
					if (this.visitBuildHistory_[j][0] == mdlb.id_)
					{
						go = true;
						break;
					}
				}
				if (go) continue;

				//
				//同じチップの同じブロックに行かないように
				//
				go = true;
				for (int j = 0; j < this.visitBuildHistory_.Count; ++j)
				{
					int mdlID = this.visitBuildHistory_[j][0];
					int ax = this.visitBuildHistory_[j][1];
					int ay = this.visitBuildHistory_[j][2];
					if (mdlb.id_ == mdlID && bld.ax_ == ax && bld.ay_ == ay)
					{
						go = false;
						break;
					}
				}
				if (!go) continue;

				// Manhattan distance from the base chip, with a minimum of 1. It stays 1 when
				// there is no base chip.
				int dist = 1;
				if (baseChip != null)
				{
					int xxx = System.Math.Abs(bld.ax_ - baseChip.ax_);
					int yyy = System.Math.Abs(bld.ay_ - baseChip.ay_);

					dist = xxx + yyy;
					if (dist < 1) dist = 1;
				}

				int interest = 0;

				// A school or waiting place that is not full scores as distance 1 with interest 30
				// + 20 per extra width and height. A 2x3 place gives 30 + 20 + 40 = 90. A full one
				// keeps interest 0 and is skipped.
				if (mdlb.IsSchool() || mdlb.IsWaitingPlace())
				{
					if (!bld.IsFullHouse())
					{
						dist = 1;
						interest = 30 + (mdlb.width_ - 1) * 20 + (mdlb.height_ - 1) * 20;
					}
				}
				else
				{
          interest = bld.interest_[model.age_][model.gender_];
				}

				if (interest <= 0) continue;

				// For example, popularity 10, interest 90 and distance 3 give 10 * 90 / 50 / 3 =
				// 6.
				float rate = (bld.GetPopular() * 1.0f) * interest / 50;
				rate /= dist;

				list.Add(new object[] { bld, rate, new int[1] });
			}

			if (list.Count <= 0)
			{
				return false;
			}

			list = Lib.Sort(true, list, (a, b) => { return ((float)b[1]) < ((float)a[1]) ? -1 : 1; });

			// After the descending sort, each chance is its rate as a percent of the best rate,
			// clamped to 10..75. The top building gets 75, one at half the rate gets 50, and one
			// at 5% gets 10.
			float max = (float)list[0][1];
			for (int i = 0; i < list.Count; ++i)
			{
				float rate = (float)list[i][1];
				int[] plus = (int[])list[i][2];
				plus[0] = (int)(rate / max * 100);

				if (75 < plus[0]) plus[0] = 75;
				if (plus[0] < 10) plus[0] = 10;
			}

			// Each candidate is tried once in random order. If every roll fails, nothing is chosen
			// and the method returns false.
			int[] rand = Lib.GetRandTable(list.Count);
			for (int i = 0; i < rand.Length; ++i)
			{
				var o = list[rand[i % rand.Length]];
				var bld = (game.map.Building)o[0];
				float rate = (float)o[1];
				var plus = (int[])o[2];

				if (Lib.Random(101) < plus[0])
				{
					GoBuild(bld.parent_, -1, 0);
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Needs ski interest, a base chip, water_ and hungry_ above 50, and playSkiCount_ of at
		/// least 1.
		/// </summary>
		bool CheckPlaySki()
		{
			if (!this.playSkiInterest_) return false;
			if (GetBaseChip() == null) return false;

			// Unless event flag 11 is set, skiing is refused in time zone 3. It is also refused
			// when the hour three hours past the saved play time (ints[3] seconds / 3600) falls in
			// zone 3.
			if (!apdat_.player_.CheckEventFlag(11))
			{
				int tz = ScriptObjectBase.apdat_.GetTimeZone();
				if (tz == 3)
				{
          return false;
				}

        int playTimeSec = ScriptObjectBase.apdat_.save_.ints[3];
        int playTimeHour = playTimeSec / (60 * 60);

        int tz2 = main.AppData.GetTimeZone(playTimeHour + 3);
        if (tz2 == 3) {
          return false;
        }
			}

      return 50 < water_ && 50 < hungry_ && 1 <= playSkiCount_;
		}

		internal override int ConvMoveType()
		{
			return moveState_;
		}

		#region オーバーライド

		/// <summary>
		/// Returns 0.1 only when the customer is moving across a type 7 building while its first
		/// script ID is 0 and no sub-script runs. That building must not be its base, its school,
		/// the cell of the first script, the buildAx_/buildAy_ cell or any building in its visit
		/// history. Every other case returns 0.
		/// </summary>
		public override float GetSpeedEffect()
		{
			var under = this.GetUnderChip();

			if (0 < this.subScript_.Count)
			{
				return 0.0f;
			}

			if (under == null || under.building_ == null)
			{
				return 0.0f;
			}

			var base_ = GetBaseChip();
			if (base_ != null && base_.building_ == under.building_)
			{
				return 0.0f;
			}

      float n = 0.1f;

			// お店に興味
			{
				int mdlScr = this.GetFirstScriptID();
				if (mdlScr != 0)
				{
					return 0.0f;
				}
				else
				if (under.building_ is game.map.Building)
				{
					// 学校
					if (school_ != null && under.building_ == school_)
					{
						return 0.0f;
					}
					else
					{
						var mdl = under.building_.GetModel();
						if (mdl.type_ == 7)
						{
							// 何か行動があるまで寄ろうとしない
							if (this.vx_ != 0.0f || this.vy_ != 0.0f)
							{
								// 過去に興味を追加したものは使わない
								var scr = GetFirstScript();
								// Script fields 1 and 2 are converted to a cell so they can be
								// compared with chip coordinates.
								int[] inPos = map_.GetCellLocation(scr[1], scr[2]);
								if (under.ax_ == inPos[0] && under.ay_ == inPos[1]) { return 0.0f; }
								if (this.buildAx_ == inPos[0] && this.buildAy_ == inPos[1]) { return 0.0f; }

								for (int i = 0; i < this.visitBuildHistory_.Count; ++i)
								{
									int[] b = System.Linq.Enumerable.ElementAt(this.visitBuildHistory_, i);

									var t = map_.GetMapChip(b[1], b[2]);
									if (t == null || t.building_ == null) continue;

									if (under.building_ == t.building_)  return 0.0f;
								}

								return n;
							}
						}
				  }
				}
			}

			return 0.0f;
		}

		#endregion
	}
}
