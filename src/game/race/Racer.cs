/*
 * Models one racer in a downhill rally, either a computer entrant built from an entry-list index
 * or the player built from a customer, and advances it by one 50 ms tick for each Play call. Play
 * drives everything in order: scheduled computer boosts, cold damage, effect ageing, trick
 * scoring, falling and recovery, aura tension, trick animation, the jump arc and landing, and then
 * movement toward goalX_/goalY_ in unit steps that check each chip underneath for a jump ramp.
 * Speed is accel_ plus boost_; AddSpeed, AddBoost and StartDash feed it, and SpeedMax caps accel_.
 * Update ages the footprint trail separately, RegistZSort queues the racer and its footprints for
 * depth-sorted drawing, and Draw picks the sprite set from the current state.
 */
using System;
using System.Collections.Generic;
using game.map;
using java.lang;
using bririlin.unity.graph;
using bririlin.unity.m3d4.util3d;
using bririlin.unity.ui;
using bririlin.unity.util;

namespace game.race
{
    public class Racer
    {
        /// <summary>
        /// Full tension. HealTension scales by it and the trick speed bonus in Play divides by it,
        /// while the tension clamps elsewhere use the literal 100, which is the same value.
        /// </summary>
        public const int TENSION_MAX = 100;

        /// <summary>
        /// Span of the skill-based Easing curves in the constructor and SpeedMin.
        /// </summary>
        public const int SKILL_MAX = 800;
        public const int ENEMY_SKILL_MAX = 800;
        public const int CHARM_MAX = 800;

        /// <summary>
        /// Same value as the default type of AddBoost.
        /// </summary>
        public const int BOOST_TYPE_NONE = -1;

        private form.RaceForm parent_;
        public int age_, gender_;
        /// <summary>
        /// Ski id per equipment slot, with -1 for an empty slot; both constructors replace this
        /// initial array.
        /// </summary>
        public int[] equip_ = new int[data.Ski.TYPE_LIST.Length];
        /// <summary>
        /// Progress percentages at which a computer racer fires a boost; -1 marks a spent or unset
        /// entry, and the player constructor leaves the array null.
        /// </summary>
        public int[] enemyDashRatio_;
        /// <summary>
        /// tension_ runs from 0 to 100; computer racers get a stamina maximum of 1,000,000.
        /// </summary>
        public float stamina_, staminaMax_, tension_;
        public int skill_, charm_;
        /// <summary>
        /// Static, so every constructor overwrites it with AppData.GetInstance().
        /// </summary>
        private static main.AppData apdat_;
        private RaceMap map_;
        private data.RallyData rally_;
        /// <summary>
        /// Map position; h_ is the height above ground, and a positive h_ means the racer is in the
        /// air.
        /// </summary>
        public float x_, y_, h_;
        /// <summary>
        /// Move sets these and Play adds them to the position.
        /// </summary>
        public float vx_, vy_; // 移動ベクトル
        /// <summary>
        /// Read by GetRankRatio and GetGoalLength; the goal point is also the target of movement in
        /// Play.
        /// </summary>
        public float startX_, startY_;
        public float goalX_, goalY_;
        public int dir_ = 1;
        public int modelID_;
        public data.Customer customer_;
        public int imgHead_, genre_;
        public int seb_, frame_;
        /// <summary>
        /// -1 means no override; otherwise it holds a one-shot animation, such as landing or dash,
        /// that Play runs once through before clearing.
        /// </summary>
        private int overwriteSeb_ = -1, overwriteFrame_;
        /// <summary>
        /// -1 when no takeoff animation is running.
        /// </summary>
        private int jumpSeb_ = -1, jumpFrame_;
        /// <summary>
        /// Index into apdat_.rallyTrick_ of the aerial trick being performed, or -1 when there is
        /// none.
        /// </summary>
        private int aerialID_ = -1;
        /// <summary>
        /// Spin in degrees, from 0 to 360.
        /// </summary>
        private int jumpAngle_;
        private int jumpRampLevel_; // ジャンプ台レベル
        /// <summary>
        /// accel_ is built up by AddSpeed and capped at SpeedMax; boost_ is set by AddBoost and
        /// decays once boostTime_ runs out.
        /// </summary>
        public float accel_, boost_;
        public int boostTime_;
        private int boostType_;
        public float jumpPow_;
        /// <summary>
        /// gravity_ counts the ticks since takeoff.
        /// </summary>
        public int gravity_, jumpDamage_;
        /// <summary>
        /// Last ramp chip that launched a jump, so that the same chip does not launch the racer
        /// again.
        /// </summary>
        private RaceChip oldJump_;
        /// <summary>
        /// Initial takeoff power, reused as a score multiplier on landing.
        /// </summary>
        public float jumpScore_;
        public int auraTime_;
        public bool goal_;
        /// <summary>
        /// Race time in milliseconds, 50 per Play tick until the goal.
        /// </summary>
        public long time_;
        public int rank_, showRankTime_;
        public int targetMeter_; // 今回かせいだメーター
        public int trickPoint_; // 今回かせいだトリック得点
        /// <summary>
        /// Entries are {points, age}. Play adds the points to trickPoint_ on the first tick, and
        /// Draw shows the entry for about 20 ticks.
        /// </summary>
        public List<int[]> trickPointEffect_ = new List<int[]>();
        public List<HumanCustomer.FootPrints> footprints_ = new List<HumanCustomer.FootPrints>();
        /// <summary>
        /// Entries are {effect sprite index, frame}.
        /// </summary>
        public List<int[]> effect_ = new List<int[]>();
        public int fallDownCount_;
        public int fallSeb_ = -1;
        public int fallFrame_;
        public int fallPenaltyTime_; // 転倒アニメーション終了後のペナルティ時間
        public int fallhealTime_; // リカバリー時間
        public int fallStep_; // 0→転倒中 1→立ち上がり
        private float addSpeedTmp_;

        /// <summary>
        /// Builds a computer racer from apdat_.rallyEntryList_[modelID]; the index must be valid
        /// for that list.
        /// </summary>
        public Racer(RaceMap map, int modelID, data.RallyData rally, form.RaceForm parent)
        {
            parent_ = parent;
            apdat_ = main.AppData.GetInstance();
            map_ = map;
            rally_ = rally;
            modelID_ = modelID;
            data.RallyEntry entry = apdat_.rallyEntryList_[modelID_];
            age_ = entry.age_;
            gender_ = entry.gender_;
            imgHead_ = entry.imgHead_;
            equip_ = new int[entry.equip_.Length];
            // Copies the entry's equipment so the racer has its own array.
            JSystem.Arraycopy(entry.equip_, 0, equip_, 0, equip_.Length);
            // An item in slot 3 forces genre 3. Otherwise the genre comes from the rally, or, when
            // the rally allows all genres, is picked at random among the filled slots 0 to 2.
            if (entry.equip_[3] != -1)
            {
                genre_ = 3;
            }
            else if (rally.genre_ == -1)
            { // 全ジャンル対象の場合
                List<int> list = new List<int>(); // 選択できるジャンルのリスト
                if (entry.equip_[0] != -1) list.Add(0);
                if (entry.equip_[1] != -1) list.Add(1);
                if (entry.equip_[2] != -1) list.Add(2);
                // With no item in slots 0 to 2, genre 0 is used.
                if (list.Count <= 0) list.Add(0);
                genre_ = list[ext.util.Lib.Random(list.Count)];
            }
            else
            {
                genre_ = rally.genre_;
            }
            // Only the player can enter the fall sequence on landing, so this large maximum only
            // affects drawing and ratios.
            stamina_ = staminaMax_ = 1000000f;
            tension_ = 0;
            // Skill follows an Easing curve over rally difficulty from 10 toward SKILL_MAX and is
            // then scaled by GetRand(80, 120) percent, so a curve value of 400 ends up near 320 to
            // 480.
            skill_ = Graph.Easing(10, SKILL_MAX, 75, rally.GetDifficult(), -60);
            skill_ = skill_ * ext.util.Lib.GetRand(80, 120) / 100;
            // Harder rallies get more boost slots, between 3 and 10.
            int num = Graph.Easing(3, 10, 75, rally.GetDifficult(), 0);
            enemyDashRatio_ = new int[num];
            for (int i = 0; i < enemyDashRatio_.Length; i++)
            {
                enemyDashRatio_[i] = -1;
            }
            // Every slot starts at -1 and then takes the next value of GetRandTable(20, 80) while
            // the table lasts; any slots beyond the table's length stay unused.
            int[] table = ext.util.Lib.GetRandTable(20, 80);
            for (int i = 0; i < enemyDashRatio_.Length && i < table.Length; i++)
            {
                enemyDashRatio_[i] = table[i];
            }
        }

        /// <summary>
        /// Builds the player racer from a customer; modelID_ -1 is what IsPlayer tests.
        /// </summary>
        public Racer(RaceMap map, data.Customer model, data.RallyData rally, form.RaceForm parent)
        {
            parent_ = parent;
            apdat_ = main.AppData.GetInstance();
            rally_ = rally;
            map_ = map;
            modelID_ = -1;
            customer_ = model;
            imgHead_ = model.imgHead_;
            age_ = model.age_;
            gender_ = model.gender_;
            // All slots start empty, then each equipped ski goes into the slot of its own type_,
            // so a later ski of the same type overwrites an earlier one.
            equip_ = new int[data.Ski.TYPE_LIST.Length];
            for (int i = 0; i < equip_.Length; i++)
            {
                equip_[i] = -1;
            }
            for (int i = 0; i < data.Customer.EQUIP_LIST.Length; i++)
            {
                data.Ski ski = model.GetEquip(model.GetEquipType(i));
                if (ski == null) continue;
                equip_[ski.type_] = ski.id_;
            }
            genre_ = model.style_;
            // Equipment parameter 0 times 10 gives the stamina maximum, parameter 1 the skill and
            // parameter 2 the charm.
            stamina_ = staminaMax_ = model.GetEquipParam(0) * 10;
            tension_ = 0;
            skill_ = model.GetEquipParam(1);
            // Genres 0, 1 and 2 look up skill types 6, 7 and 8 respectively, each adding a
            // percentage to skill; for example, skill 200 with a value of 10 becomes 220.
            int addType = -1;
            if (genre_ == 0) addType = 6;
            if (genre_ == 1) addType = 7;
            if (genre_ == 2) addType = 8;
            int addSkill = GetSkillValue(addType);
            if (0 < addSkill)
            {
                int addVal = skill_ * addSkill / 100;
                skill_ += addVal;
            }
            charm_ = model.GetEquipParam(2);
        }

        /// <summary>
        /// Ratio of the Lib.Length value from the racer to the goal over the same value from the
        /// start, so it is 1 at the start and falls toward 0 at the goal.
        /// </summary>
        public float GetRankRatio()
        {
            float startLen = ext.util.Lib.Length(startX_, startY_, goalX_, goalY_);
            float goalLen = ext.util.Lib.Length(x_, y_, goalX_, goalY_);
            return goalLen / startLen;
        }

        /// <summary>
        /// Square root of the value Lib.Length returns between the position and the goal.
        /// </summary>
        public float GetGoalLength()
        {
            return (float)System.Math.Sqrt(ext.util.Lib.Length(x_, y_, goalX_, goalY_));
        }

        public string GetName()
        {
            if (IsPlayer()) return customer_.name_;
            return apdat_.rallyEntryList_[modelID_].name_;
        }

        /// <summary>
        /// fallSeb_ -1 is the marker Draw and Play check for not falling, so clearing it ends the
        /// fall sequence.
        /// </summary>
        private void ResetFall()
        {
            fallSeb_ = -1;
            fallFrame_ = 0;
            fallPenaltyTime_ = 0;
            fallhealTime_ = 0;
            fallStep_ = 0;
        }

        public bool IsPlayer()
        {
            return (modelID_ == -1);
        }

        public bool IsAura()
        {
            return 0 < auraTime_;
        }

        public int GetStaminaRatio()
        {
            return ext.util.Lib.GetRatio(stamina_, staminaMax_);
        }

        public int GetTension()
        {
            return ext.util.Lib.GetRatio(tension_, 100);
        }

        /// <summary>
        /// Only the player has a rally skill, and the customer's one skill counts only when its
        /// type_ matches; otherwise the result is 0. In this file type 0 lengthens boosts, 1
        /// strengthens them, 2 cuts landing damage by a percentage, 4 adds tension on landing, 6 to
        /// 8 raise skill per genre, and 9 raises jumps.
        /// </summary>
        public int GetSkillValue(int type)
        {
            if (!IsPlayer())
            {
                return 0;
            }
            data.RallySkill skill = customer_.GetSkill();
            if (skill == null || skill.type_ != type)
            {
                return 0;
            }
            return skill.value_;
        }

        public int GetColdGuard()
        {
            // Computer racers have no cold guard.
            if (!IsPlayer())
            {
                return 0;
            }
            if (customer_ == null)
            {
                return 0;
            }
            return customer_.GetColdGuard();
        }

        /// <summary>
        /// Queues the racer at the map depth of its cell, drawn h_ higher than its ground position,
        /// then queues the footprint trail one depth step lower so it sorts behind the racer.
        /// </summary>
        public void RegistZSort(int ofsX, int ofsY)
        {
            int depth = map_.GetDepth(x_, y_, null);
            int boardObjX = (int)x_ + ofsX;
            int boardObjY = (int)y_ + ofsY - (int)h_;
            RaceChip underChip = GetUnderChip();
            apdat_.InsertGameObject(0, 15, depth, boardObjX, boardObjY, this, underChip);
            for (int i = 0; i < this.footprints_.Count; i++)
            {
                HumanCustomer.FootPrints fp = this.footprints_[i];
                // Footprints whose frame_ is 1 are not queued.
                if (fp.frame_ == 1)
                {
                    continue;
                }
                // Each queued footprint records where the next one lies, and the newest one points
                // at the racer's own drawn position.
                if (i + 1 < this.footprints_.Count)
                {
                    HumanCustomer.FootPrints nextFP = this.footprints_[i + 1];
                    fp.nextX_ = nextFP.x_ + ofsX;
                    fp.nextY_ = nextFP.y_ + ofsY;
                }
                else
                {
                    fp.nextX_ = boardObjX;
                    fp.nextY_ = boardObjY;
                }
                apdat_.InsertGameObject(0, 11, depth - 1, fp.x_ + ofsX, fp.y_ + ofsY, fp, underChip);
            }
        }

        /// <summary>
        /// Picks one animation in priority order: aerial trick, the first fall step, jump, one-shot
        /// override, boost dash, and otherwise the seb_ and frame_ set by Play.
        /// </summary>
        public void Draw(Graphics g, int x, int y)
        {
            int tSeb = seb_;
            int tFrame = frame_;
            int angle = -1;
            if (aerialID_ != -1)
            {
                tSeb = apdat_.rallyTrick_[aerialID_].seb_;
                tFrame = this.jumpFrame_;
                // jumpAngle_ counts up to 360, so the drawn angle runs down from 360.
                angle = 360 - this.jumpAngle_;
            }
            else if (fallSeb_ != -1 && fallStep_ == 0)
            {
                tSeb = fallSeb_;
                tFrame = fallFrame_;
            }
            else if (jumpSeb_ != -1)
            {
                tSeb = jumpSeb_;
                tFrame = this.jumpFrame_;
            }
            else if (overwriteSeb_ != -1)
            {
                tSeb = overwriteSeb_;
                tFrame = this.overwriteFrame_;
            }
            else if (IsBoost())
            {
                tSeb = GetDashSeb();
                tFrame = apdat_.resWear_.seb[tSeb].GetMaxFrame() - 1; // アニメーションの最終フレーム固定
            }

            // Aura ring sprite index: boostType_ + 1 while boosting (0 for the default boost type
            // -1), or the last sprite of sheet 7 during an aura.
            int auraTypeSeb = -1;
            if (IsBoost())
            {
                auraTypeSeb = boostType_ + 1;
            }
            else if (IsAura())
            {
                auraTypeSeb = apdat_.resRaceParts_.seb[7].GetSprites(0).Length - 1;
            }

            if (auraTypeSeb != -1)
            {
                apdat_.resRaceParts_.DrawSeb(g, x, y + 10, 7, apdat_.resRaceParts_.seb[7].GetCurFrame(), auraTypeSeb);
            }
            // The static wearChildTrick_ flag is on only for the wear draw of an aerial trick and
            // is cleared right after, because every customer draw shares it.
            if (aerialID_ != -1)
            {
                data.Customer.wearChildTrick_ = true;
            }
            if (customer_ != null)
            {
                customer_.DrawWear(g, x, y, tSeb, tFrame, equip_, angle, 0, false);
            }
            else
            {
                data.Customer.DrawWearBody(
                    g, x, y, tSeb, tFrame, imgHead_, equip_, age_, gender_,
                    angle, 0, false, true);
            }
            data.Customer.wearChildTrick_ = false;
            for (int i = 0; i < effect_.Count; i++)
            {
                int[] data = effect_[i];
                apdat_.DrawEffect(g, x, y, data[0], data[1]);
            }
            // The rank badge shows only for the player before the goal, while showRankTime_ counts
            // down.
            if (!goal_ && IsPlayer() && 0 < showRankTime_)
            {
                apdat_.resRaceParts_.DrawSeb(g, x, y - 40, 17, rank_);
            }
            // 影を描く
            if (0 < h_)
            {
                // The shadow shrinks with height: its width is 20 × (1 − h_/15) with a floor of
                // 10, so an h_ of 3 gives 16 and any h_ of 7.5 or more gives 10.
                float hRatio = 1f - (h_ / 15f);
                int shadowW = (int)(20 * hRatio);
                if (shadowW < 10) shadowW = 10;
                int[] color = apdat_.GetSeasonShadowColor();
                if (1 < shadowW)
                {
                    g.SetColor(color[0], color[1], color[2], 160);
                    g.FillArc(x - (shadowW / 2), y + h_, shadowW, shadowW / 2, 0, 360);
                }
            }
            if (IsPlayer())
            {
                // 得点エフェクトを表示
                for (int i = 0; i < trickPointEffect_.Count; i++)
                {
                    int[] data = trickPointEffect_[i];
                    // Each score popup rises from 0 to 20 up over its 20 ticks of life, and a mark
                    // is drawn just after the number, at size[1].
                    int ofsY = Graph.Easing(0, -20, 20, data[1], 80);
                    int[] size = ext.util.Lib.DrawCommaNum(g, data[0], x, y - 28 + ofsY, 2,
                        0, 1, 0);
                    apdat_.resCom_.DrawSeb(g, size[1], y - 28 + ofsY + 2, 78);
                }
            }
        }

        // 歩き
        public int GetWalkSeb()
        {
            // Sprite set ids per genre 0 to 3, with -1 for any other genre; genre 3 uses 401 for
            // both walking and gliding.
            if (genre_ == 0)
            {
                return 101;
            }
            if (genre_ == 1)
            {
                return 205;
            }
            if (genre_ == 2)
            {
                return 305;
            }
            if (genre_ == 3)
            {
                return 401;
            }
            return -1;
        }

        // 滑走
        public int GetNormalSeb()
        {
            if (genre_ == 0)
            {
                return 127;
            }
            if (genre_ == 1)
            {
                return 210;
            }
            if (genre_ == 2)
            {
                return 308;
            }
            if (genre_ == 3)
            {
                return 401;
            }
            return -1;
        }

        // ターボ
        public int GetDashSeb()
        {
            if (genre_ == 0)
            {
                return 122;
            }
            if (genre_ == 1)
            {
                return 212;
            }
            if (genre_ == 2)
            {
                return 310;
            }
            if (genre_ == 3)
            {
                return 404;
            }
            return -1;
        }

        // ジャンプ
        public int GetJumpSeb()
        {
            if (genre_ == 0)
            {
                return 125;
            }
            if (genre_ == 1)
            {
                return 213;
            }
            if (genre_ == 2)
            {
                return 311;
            }
            if (genre_ == 3)
            {
                return 405;
            }
            return -1;
        }

        // 着地
        public int GetLandingSeb()
        {
            if (genre_ == 0)
            {
                return 123;
            }
            if (genre_ == 1)
            {
                return 215;
            }
            if (genre_ == 2)
            {
                return 313;
            }
            if (genre_ == 3)
            {
                return 407;
            }
            return -1;
        }

        // 転倒
        public int GetFallSeb()
        {
            // Genre 3 has no fall sprite, which keeps a genre-3 player out of the fall sequence in
            // Play.
            if (genre_ == 0)
            {
                return 129;
            }
            if (genre_ == 1)
            {
                return 217;
            }
            if (genre_ == 2)
            {
                return 315;
            }
            return -1;
        }

        // 大転倒
        public int GetFallDownSeb()
        {
            if (genre_ == 0)
            {
                return 131;
            }
            if (genre_ == 1)
            {
                return 219;
            }
            if (genre_ == 2)
            {
                return 317;
            }
            return -1;
        }

        // 指定された場所に向けて移動
        public bool Move(float x, float y, float rapid)
        {
            // Only sets vx_/vy_ to a step of length rapid toward (x, y), shortened to the
            // remaining distance; Play applies the step. For an offset of (30, 40) and rapid 10,
            // the velocity is (6, 8).
            float values = x - x_;
            float valuex = y - y_;
            // A negative rapid places the racer on the target at once.
            if (rapid < 0)
            {
                x_ = x;
                y_ = y;
                return true;
            }
            float len2 = values * values + valuex * valuex;
            // Within 0.5 units counts as arrived and leaves the velocity unchanged.
            if (len2 < 0.5f * 0.5f)
            {
                return true;
            }
            float len = FastMath.Sqrt(len2);
            if (len < rapid && (0 <= FastMath.FloatToInnerInt(len2)))
            {
                rapid = len;
            }
            this.vx_ = values * rapid / len;
            this.vy_ = valuex * rapid / len;
            return false;
        }

        public void Update()
        {
            // Runs backward so that RemoveAt does not skip the entry after a removed one.
            for (int i = this.footprints_.Count - 1; 0 <= i; i--)
            {
                HumanCustomer.FootPrints next = this.footprints_[i];
                next.life_--;
                if (next.life_ <= 0)
                {
                    this.footprints_.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Offers an aerial trick only if none is running and the racer is boosting or in an aura.
        /// </summary>
        private data.RallyTrick GetMoveAerial()
        {
            if (aerialID_ != -1)
            {
                // すでにやってる
                return null;
            }
            if (!IsBoost() && !IsAura())
            {
                return null;
            }
            List<data.RallyTrick> list = new List<data.RallyTrick>();
            for (int i = 0; i < apdat_.rallyTrick_.Length; i++)
            {
                data.RallyTrick trick = apdat_.rallyTrick_[i];
                bool isRyaku = false;
                // Only tricks whose type_ equals the genre qualify, so genre 3 never gets one; a
                // trick's tension_ is its cost and must not exceed the current tension.
                if (genre_ == 0 && trick.type_ == 0) isRyaku = true;
                if (genre_ == 1 && trick.type_ == 1) isRyaku = true;
                if (genre_ == 2 && trick.type_ == 2) isRyaku = true;
                if (!isRyaku)
                {
                    continue;
                }
                if (trick.tension_ <= tension_)
                {
                    list.Add(trick);
                }
            }
            if (0 < list.Count)
            {
                // Candidates are sorted by tension_ through Lib.Sort and the first one is taken.
                ext.util.Lib.Sort(true, list, delegate(object obj)
                {
                    data.RallyTrick tr = (data.RallyTrick)obj;
                    return tr.tension_;
                });
                return list[0];
            }
            return null;
        }

        /// <summary>
        /// Counts with the same genre and tension test as GetMoveAerial but ignores the boost, aura
        /// and running-trick conditions.
        /// </summary>
        public int GetMoveAerialCount()
        {
            int result = 0;
            for (int i = 0; i < apdat_.rallyTrick_.Length; i++)
            {
                data.RallyTrick trick = apdat_.rallyTrick_[i];
                bool isRyaku = false;
                if (genre_ == 0 && trick.type_ == 0) isRyaku = true;
                if (genre_ == 1 && trick.type_ == 1) isRyaku = true;
                if (genre_ == 2 && trick.type_ == 2) isRyaku = true;
                if (!isRyaku)
                {
                    continue;
                }
                if (trick.tension_ <= tension_)
                {
                    result++;
                }
            }
            return result;
        }

        /// <summary>
        /// One 50 ms tick. The order of steps matters, because the fall branch returns early and
        /// freezes boost decay, aura, jumping, movement and footprints until recovery ends.
        /// </summary>
        public bool Play()
        {
            // The first unspent threshold at or below the current progress percent fires AddBoost
            // and is spent: at most one per tick, and never while a boost runs. With thresholds
            // {35, 62}, the first boost comes at 35 percent and the second at 62 percent or once
            // the first boost has ended.
            if (enemyDashRatio_ != null && !IsBoost())
            {
                int ratio = (int)(ProgressRatio() * 100f);
                for (int i = 0; i < this.enemyDashRatio_.Length; i++)
                {
                    if (enemyDashRatio_[i] == -1) continue;
                    if (enemyDashRatio_[i] <= ratio)
                    {
                        enemyDashRatio_[i] = -1;
                        AddBoost();
                        break;
                    }
                }
            }
            if (!goal_)
            {
                time_ += 50; // ミリ秒
                // Only the player takes cold damage: rally cold minus cold guard, applied at a
                // tenth per tick when positive.
                if (IsPlayer())
                {
                    int dmg = rally_.GetColdDamage(customer_.GetSkillValue(5));
                    int grd = customer_.GetColdGuard();
                    int damage = dmg - grd;
                    if (0 < damage)
                    {
                        stamina_ -= damage / 10f;
                    }
                }
            }
            showRankTime_--;
            if (showRankTime_ < 0)
            {
                showRankTime_ = 0;
            }
            // Effects advance one frame per tick and are dropped after their sprite's last frame.
            for (int i = effect_.Count - 1; 0 <= i; i--)
            {
                int[] data = effect_[i];
                data[1]++;
                if (apdat_.resEffect_.seb[data[0]].GetMaxFrame() - 1 < data[1])
                    effect_.RemoveAt(i);
            }
            for (int i = trickPointEffect_.Count - 1; 0 <= i; i--)
            {
                int[] data = trickPointEffect_[i];
                // A popup's points are added once, at age 0, and trickPoint_ never goes below 0; a
                // fall adds -trickPoint_/2, so 51 points become 26.
                if (data[1] == 0)
                {
                    trickPoint_ += data[0];
                    if (trickPoint_ < 0) trickPoint_ = 0;
                }
                data[1]++;
                if (20 < data[1])
                {
                    trickPointEffect_.RemoveAt(i);
                }
            }
            // Fall step 0 holds the fall animation on its second-to-last frame, then waits
            // fallPenaltyTime_ ticks plus one more before standing up; a penalty of 5 holds for 6
            // ticks.
            if (fallSeb_ != -1)
            {
                if (fallStep_ == 0)
                {
                    int maxFrame = apdat_.resWear_.seb[fallSeb_].GetMaxFrame() - 1;
                    fallFrame_++;
                    if (maxFrame - 1 < fallFrame_)
                    {
                        fallFrame_ = maxFrame - 1;
                        fallPenaltyTime_--; // ペナルティの時間を減らす
                        if (fallPenaltyTime_ < 0) fallStep_++;
                    }
                }
                else
                {
                    // Step 1 refills stamina along an Easing curve from 0 over 10 ticks. Once it
                    // reaches staminaMax_, the fall is cleared and the racer restarts from zero
                    // accel_ with StartDash.
                    fallhealTime_++;
                    stamina_ = Graph.Easing(0, staminaMax_, 10, fallhealTime_, 80);
                    if (staminaMax_ <= stamina_)
                    {
                        ResetFall();
                        accel_ = 0;
                        StartDash();
                    }
                }
                return true;
            }
            // While auraTime_ is still non-negative after the decrement, tension rises by 1 per
            // tick up to 100; once it has run down to 0, it stays at 0.
            auraTime_--;
            if (auraTime_ < 0)
            {
                auraTime_ = 0;
            }
            else
            {
                tension_ += 1f;
                if (100 < tension_)
                {
                    tension_ = 100;
                }
            }
            if (aerialID_ != -1)
            {
                data.RallyTrick trick = apdat_.rallyTrick_[aerialID_];
                int maxFrame = apdat_.resWear_.seb[trick.seb_].GetMaxFrame();
                // Tricks with rotate_ 0 spin 30 degrees per tick, a full turn in 12 ticks.
                if (trick.rotate_ == 0)
                {
                    jumpAngle_ += 30;
                    if (360 < jumpAngle_)
                    {
                        jumpAngle_ = 360;
                    }
                }
                this.jumpFrame_++;
                if (maxFrame - 1 < this.jumpFrame_)
                {
                    this.jumpFrame_ = maxFrame - 1;
                }
            }
            else if (jumpSeb_ != -1)
            {
                int maxFrame = apdat_.resWear_.seb[this.jumpSeb_].GetMaxFrame();
                this.jumpFrame_++;
                // Once the takeoff animation reaches its last frame, an aerial trick starts if
                // GetMoveAerial offers one, and its tension_ is paid out of tension_.
                if (maxFrame - 1 < this.jumpFrame_)
                {
                    this.jumpFrame_ = maxFrame - 1;
                    // 空中トリック発動
                    data.RallyTrick movTrick = GetMoveAerial();
                    if (movTrick != null)
                    {
                        aerialID_ = movTrick.id_;
                        jumpFrame_ = 0;
                        jumpAngle_ = 0;
                        tension_ -= movTrick.tension_;
                        if (tension_ < 0) tension_ = 0;
                    }
                }
            }
            if (overwriteSeb_ != -1)
            { // すでに上書きが開始されていれば一通り終わるまで待つ
                int maxFrame = apdat_.resWear_.seb[overwriteSeb_].GetMaxFrame();
                // Wraps to 0 after the last frame, which ends the override.
                overwriteFrame_ = (overwriteFrame_ + 1) % maxFrame;
                if (overwriteFrame_ == 0)
                {
                    overwriteSeb_ = -1;
                }
            }
            else if (parent_.IsPlayState())
            {
                // The normal gliding loop advances only while the parent form is in its play
                // state.
                seb_ = GetNormalSeb();
                int maxFrame = apdat_.resWear_.seb[this.seb_].GetMaxFrame();
                frame_ = (frame_ + 1) % maxFrame;
            }
            // After boostTime_ runs out, boost_ loses 10 percent per tick, so 5 becomes 4.5 and
            // then 4.05.
            boostTime_--;
            if (boostTime_ < 0)
            {
                boostTime_ = 0;
                boost_ *= 0.9f;
            }
            if (0 < h_)
            { // ジャンプ中
                // The pull grows with the square of ticks airborne, 0.0735 after one tick and
                // 0.294 after two, and is taken from jumpPow_ before jumpPow_ is added to h_.
                gravity_++;
                float y = gravity_ * gravity_ * 0.098f * 0.75f;
                jumpPow_ -= y;
                h_ += jumpPow_;
                if (h_ < 0)
                {
                    // 着地した瞬間
                    // 着地ダメージを算出
                    float rand = ext.util.Lib.GetRand(80, 120) / 100f;
                    float mul = Graph.Easing(0.8f, 0.2f, 800, skill_, -60) * rand;
                    jumpDamage_ = (int)(y * mul) * 2;
                    int subDamage = GetSkillValue(2);
                    if (0 < subDamage)
                    {
                        int subVal = jumpDamage_ * subDamage / 100;
                        jumpDamage_ -= subVal;
                    }
                    if (IsAura())
                    {
                        jumpDamage_ = jumpDamage_ * 70 / 100;
                    }
                    // Tension is earned only on landings without an aerial trick: an Easing factor
                    // from 0.5 to 2 over charm, times y squared, truncated and halved, plus skill
                    // type 4, capped at 100.
                    if (aerialID_ == -1)
                    {
                        int addition = (int)(Graph.Easing(0.5f, 2, 800, charm_, -60) * (y * y));
                        addition = addition / 2;
                        if (IsPlayer())
                        {
                            Log.Info("テンション:" + addition, null);
                        }
                        tension_ += addition;
                        tension_ += GetSkillValue(4);
                        if (100 < tension_)
                        {
                            tension_ = 100;
                        }
                    }
                    // Base points are the trick's point_, plus 2, 4 or 10 for ramp levels 1, 2 and
                    // 3.
                    int trickPoint = 0;
                    if (aerialID_ != -1)
                    { // ジャンプ中に空中トリックを行っていれば
                        data.RallyTrick trick = apdat_.rallyTrick_[aerialID_];
                        trickPoint = trick.point_;
                    }
                    if (jumpRampLevel_ == 1) //スモールジャンプなら
                    {
                        trickPoint += 2;
                    }
                    if (jumpRampLevel_ == 2) //ミドルジャンプなら
                    {
                        trickPoint += 4;
                    }
                    if (jumpRampLevel_ == 3) //ラージジャンプなら
                    {
                        trickPoint += 10;
                    }

                    if (IsPlayer())
                    {
                        // The player's points are scaled by takeoff power plus half the speed,
                        // then by the charm multiplier, then by 1.5 in an aura, and rounded; 4
                        // points with jumpScore_ 5, speed 10 and multiplier 1 give 40.
                        float trickMul = (jumpScore_ + (GetSpeed() / 2));
                        float charmMul = HumanCustomer.GetCharmExpMul(charm_);
                        float newTrickPointF = trickPoint * trickMul * charmMul;
                        if (IsAura())
                        {
                            newTrickPointF *= 1.5f;
                        }
                        trickPoint = (int)(newTrickPointF + 0.5f); //結果を四捨五入
                    }
                    aerialID_ = -1;
                    jumpSeb_ = -1;
                    jumpFrame_ = 0;
                    jumpAngle_ = 0;
                    // Stamina drops by 20 per damage point.
                    stamina_ -= jumpDamage_ * 20;
                    // A player whose stamina reaches 0 falls and loses half the score. Ramp level
                    // 1 gives a short fall, level 2 a 5-tick penalty, and level 3 the big fall
                    // with 20; with any other ramp level fallSeb_ stays -1 and no fall sequence
                    // runs.
                    if (stamina_ <= 0 && IsPlayer()
                       && GetFallSeb() != -1 && GetFallDownSeb() != -1)
                    {
                        stamina_ = 0;
                        fallDownCount_++;
                        // 現在の得点の半分を減らす
                        trickPointEffect_.Add(new int[] {
							-trickPoint_ / 2, 0
						});
                        ResetFall();
                        if (jumpRampLevel_ == 1) //スモールジャンプなら
                        {
                            fallSeb_ = GetFallSeb();
                            fallPenaltyTime_ = 0;
                        }
                        else if (jumpRampLevel_ == 2) //ミドルジャンプなら
                        {
                            fallSeb_ = GetFallSeb();
                            fallPenaltyTime_ = 5;
                        }
                        else if (jumpRampLevel_ == 3) //ラージジャンプなら
                        {
                            fallSeb_ = GetFallDownSeb();
                            fallPenaltyTime_ = 20;
                        }
                    }
                    else
                    {
                        if (0 < trickPoint)
                        {
                            trickPointEffect_.Add(new int[] {
								trickPoint, 0
							});
                        }
                        // A safe landing queues the points, plays the landing animation once and
                        // loses speed equal to the damage; if accel_ ends below SpeedMin,
                        // StartDash restarts it.
                        overwriteSeb_ = GetLandingSeb();
                        overwriteFrame_ = 0;
                        accel_ -= jumpDamage_ / 1;
                        if (accel_ < SpeedMin())
                        {
                            StartDash();
                        }
                    }
                    // Resetting the jump state here keeps h_ from staying negative.
                    h_ = 0;
                    gravity_ = 0;
                    jumpPow_ = 0;
                }
            }
            else if (!goal_)
            {
                // Grounded racers accelerate each tick; airborne ones do not.
                AddSpeed();
            }
            if (goal_)
            {
                // After the goal, the racer keeps drifting along its last velocity.
                x_ += vx_;
                y_ += vy_;
            }
            else
            {
                // On arrival, the velocity is re-aimed one chip width and height past the goal so
                // the racer runs on through it.
                if (Move(goalX_, goalY_, GetSpeed()))
                {
                    Move(goalX_ + RaceMap.CHIP_W, goalY_ + RaceMap.CHIP_H, GetSpeed());
                    goal_ = true;
                    x_ += vx_;
                    y_ += vy_;
                    return true;
                }
                // Moves in unit-length steps until the distance covered reaches the speed,
                // checking the chip under every step so a fast racer cannot pass over a ramp; a
                // speed of 3.5 takes 4 steps.
                float baseLen = vx_ * vx_ + vy_ * vy_;
                float baseMovSpeed = (float)java.lang.JMath.Sqrt(baseLen);
                float stepX = vx_ / baseMovSpeed;
                float stepY = vy_ / baseMovSpeed;
                float moveX = 0;
                float moveY = 0;
                while (true)
                {
                    RaceChip chip = GetUnderChip();
                    // A ramp chip launches the racer only once in a row through oldJump_, and only
                    // if the racer is lower than the ramp height read from element 5 of the sprite
                    // data.
                    if (null != chip && (object)oldJump_ != (object)chip)
                    {
                        data.RaceChipModel chipModel = chip.GetModel();
                        if (chipModel != null && chipModel.IsJump())
                        {
                            int[] size = apdat_.resRace_.seb[chipModel.seb_].GetSprite(0, 2);
                            int cX = chip.x_ + size[6];
                            int cY = chip.y_ + size[7];
                            int jumpHeight = size[5]; // 大きさに応じてジャンプ
                            if (h_ < jumpHeight)
                            {
                                this.oldJump_ = chip;
                                this.h_ = jumpHeight;
                                // Takeoff power is (height + 3 × skill type 9) × speed/SpeedMax,
                                // with the ratio floored at 0.3; a height of 10 at speed 12 gives
                                // 5.
                                float per = GetSpeed() / SpeedMax(); // スピードに応じてジャンプ力向上
                                if (per < 0.3f)
                                    per = 0.3f;
                                jumpHeight += GetSkillValue(9) * 3;
                                jumpScore_ = jumpPow_ = jumpHeight * per;
                                gravity_ = 0;
                                jumpSeb_ = GetJumpSeb();
                                jumpFrame_ = 0;
                                jumpRampLevel_ = chipModel.GetJumpLevel(); //ジャンプ台モデルのジャンプレベルを取得し、空中トリック判定に利用する
                                // If an aerial trick will be available, the racer also gains
                                // SpeedMin × 2 × the trick's tension_ / TENSION_MAX.
                                data.RallyTrick movTrick = GetMoveAerial();
                                if (movTrick != null)
                                {
                                    AddSpeed(SpeedMin() * (movTrick.tension_ * 2) / TENSION_MAX);
                                }
                            }
                        }
                    }
                    x_ += stepX;
                    y_ += stepY;
                    moveX += stepX;
                    moveY += stepY;
                    if (baseLen <= moveX * moveX + moveY * moveY)
                        break;
                }
            }
            // Adds one footprint per tick at the current position; the second argument is 1 while
            // airborne and 0 on the ground.
            footprints_.Add(new HumanCustomer.FootPrints(-1, (0 < h_) ? 1 : 0, (int)x_, (int)y_, 10));
            return true;
        }

        /// <summary>
        /// Returns the chip under the racer, or null when the cell lies outside the chip array; the
        /// array is indexed row first.
        /// </summary>
        public RaceChip GetUnderChip()
        {
            int[] pos = map_.GetCellLocation(x_, y_);
            ChipBase[][] chips = map_.GetMapChips();
            if (ext.util.Lib.CheckLength(chips, pos[0], pos[1]))
            {
                return (RaceChip)chips[pos[1]][pos[0]];
            }
            return null;
        }

        /// <summary>
        /// An aura adds 5, and the result never drops below 1; accel_ 3 and boost_ 0 in an aura
        /// give 8.
        /// </summary>
        public float GetSpeed()
        {
            float spd = accel_ + boost_;
            if (IsAura()) //オーラがある状態ならスピード底上げ
            {
                spd += 5;
            }
            if (spd < 1)
            {
                spd = 1;
            }
            return spd;
        }

        /// <summary>
        /// Plays the dash animation once and adds SpeedMin to accel_.
        /// </summary>
        public void StartDash()
        {
            overwriteSeb_ = GetDashSeb();
            overwriteFrame_ = 0;
            AddSpeed(SpeedMin());
        }

        private void AddSpeed()
        {
            // Per-tick acceleration rises from 0.025 toward 0.2 as skill nears 800.
            float add = Graph.Easing(0.025f, 0.2f, 800, skill_, -60);
            AddSpeed(add);
        }

        private void AddSpeed(float add)
        {
            // Negative accel_ left by landing damage is cleared before adding, and the total is
            // capped at SpeedMax.
            if (accel_ < 0)
                accel_ = 0;
            this.addSpeedTmp_ = add;
            accel_ += add;
            if (SpeedMax() < accel_)
            {
                accel_ = SpeedMax();
            }
        }

        public void AddBoost(int type = -1)
        {
            overwriteSeb_ = GetDashSeb();
            overwriteFrame_ = 0;
            // boost_ is set, not added, to add × (type + 2): 2.5 plus skill type 1 / 1000 for the
            // default type -1, 5 for type 0 and 7.5 for type 1. boostTime_ accumulates, by 20
            // ticks plus skill type 0 for the default type and by 20 otherwise.
            float add = 2.5f;
            int addTime = 20;
            if (type == -1)
            {
                add += GetSkillValue(1) / 1000f;
                addTime += GetSkillValue(0);
            }
            boost_ = add * (type + 2);
            boostTime_ += addTime;
            // Draw uses boostType_ + 1 as the aura ring sprite.
            boostType_ = type;
        }

        public bool IsBoost()
        {
            return 0 < boostTime_;
        }

        public void HealStamina(int ratio)
        {
            // Heals a percentage of staminaMax_, capped at the maximum, and shows effect 3; ratio
            // 25 of a 1000 maximum heals 250.
            int heal = (int)(staminaMax_ * ratio / 100f);
            stamina_ += heal;
            if (staminaMax_ < stamina_)
            {
                stamina_ = staminaMax_;
            }
            effect_.Add(new int[] { 3, 0 });
        }

        public void HealTension(int ratio)
        {
            // Integer percent of TENSION_MAX, so ratio 25 adds 25, capped at 100; effect 4 is
            // shown.
            int heal = TENSION_MAX * ratio / 100;
            tension_ += heal;
            if (100 < tension_)
            {
                tension_ = 100;
            }
            effect_.Add(new int[] { 4, 0 });
        }

        public void MoveAura(int time)
        {
            // Replaces rather than extends any remaining aura time.
            auraTime_ = time;
        }

        public float SpeedMax()
        {
            return 24;
        }

        private float SpeedMin()
        {
            // Rises from 3 toward 8 as skill nears SKILL_MAX.
            return Graph.Easing(3, 8, SKILL_MAX, skill_, -60);
        }

        public float ProgressRatio()
        {
            // Progress is the chip's ax_ placed between the map's start and goal ax_ values,
            // clamped to 0..1; off the map it is 1 after the goal and 0 otherwise.
            RaceChip chip = GetUnderChip();
            if (chip == null)
            {
                if (goal_)
                {
                    return 1f;
                }
                return 0;
            }
            float s = chip.ax_ - map_.startAX_;
            float g = map_.goalAX_ - map_.startAX_;
            float r = s / g;
            if (r < 0) r = 0;
            if (1f < r) r = 1f;
            return r;
        }

        public float ProgressRatio2()
        {
            // Straight-line distance from the start cell's centre divided by the start-to-goal
            // distance; unlike ProgressRatio it is not clamped and can pass 1 beyond the goal.
            int[] start = map_.GetCellCenter(map_.startAX_, map_.startAY_);
            float sx = start[0];
            float sy = start[1];
            int[] goal = map_.GetCellCenter(map_.goalAX_ + 4, map_.goalAY_); //ゴール地点はチップの手前に設置するため余白追加
            float gx = goal[0];
            float gy = goal[1];
            float lenS2G = gx - sx;
            float lenSX = gy - sy;
            float max = (float)System.Math.Sqrt(lenS2G * lenS2G + lenSX * lenSX);
            float lenSR = x_ - sx;
            float lenSY = y_ - sy;
            float len =(float)System.Math.Sqrt(lenSR * lenSR + lenSY * lenSY);
            return len / max;
        }
    }
}
