/*
 * Runs one ski rally as a form, from the walk to the start line through to the results. Init loads
 * the race sprite sets and builds the RaceMap course. It places the player and randomly drawn
 * entrants in shuffled start lanes and prepares the item slots and the dash stock. Update moves
 * the integer processStep_ through eight steps: fade-in, countdown, play, finish effect, race
 * result, sponsor points, experience and end fade. It can run _update several times per call when
 * frame skipping or the debug key asks for it. CheckRank reorders the racers on every play frame,
 * writes rank_ and the player's gap meter, and the HUD and result panels read both. Draw overlays
 * the HUD and the current step's panel on the offscreen image that RenderScreen fills with the
 * z-sorted map, racers and snow, while frame_, sponsorStep_ and sponsorFrame_ are counters shared
 * by the steps and reset at each handover.
 */
using System;

using System.Collections.Generic;

using ext.ui;
using ext.util;
using form;
using bririlin.common.cfg;
using bririlin.unity;
using bririlin.unity.graph;
using bririlin.unity.graphics;
using bririlin.unity.io;
using bririlin.unity.m3d4.util3d;
using bririlin.unity.surface;
using bririlin.unity.ui;
using bririlin.unity.util;
using game.map;
using game.race;
using surface;
using data;
using game;
using main;


namespace form
{
	
	
	public class RaceForm : MapFormBase
	{
		/// <summary>
		/// These are the values of processStep_, in the order the race runs through them. Update,
		/// _update, Draw and RenderScreen compare processStep_ against the literals 0 to 7, so
		/// changing a constant here does not change behaviour.
		/// </summary>
		private const int STEP_FADE = 0;
		
		private const int STEP_COUNT_DOWN = 1;
		
		private const int STEP_PLAY = 2;
		
		private const int STEP_FINISH_EFFECT = 3;
		
		private const int STEP_RESULT = 4;
		
		private const int STEP_SPONSOR = 5;
		
		private const int STEP_EXP = 6;
		
		private const int STEP_END_FADE = 7;
		
		/// <summary>
		/// Length in frames of the opening fade. Init stores it in fadeFrame_, while _update and
		/// Draw use the literal 24 for the same span.
		/// </summary>
		public const int START_FADE_LENGTH = 24;
		
		/// <summary>
		/// Height of the bottom action strip. Draw and DrawActionBox use the literal 48 rather than
		/// this constant.
		/// </summary>
		private const int ACTION_BOX_H = 48;
		
		private RaceMap map_;
		
		private RallyData rally_;
		
		/// <summary>
		/// Index into the player's contractSponsor_ list of the sponsor whose panel is shown during
		/// the sponsor step.
		/// </summary>
		private int sponsorIndex_;
		
		/// <summary>
		/// Set to 0 while a result panel opens and waits for confirm, and to 1 while points or
		/// experience are counted in. The sponsor and experience steps share it, and it is back at
		/// 0 whenever a panel is left.
		/// </summary>
		private int sponsorStep_;
		
		/// <summary>
		/// Frames spent in the counting phase. Counting runs over 20 frames, and confirm is
		/// accepted only after that.
		/// </summary>
		private int sponsorFrame_;
		
		/// <summary>
		/// Holds one counter per skill parameter. A value of -1 means no level-up; otherwise it
		/// counts frames since that parameter levelled up, is ticked in the experience step and
		/// makes DrawExpResult blink a marker.
		/// </summary>
		private int[] lvupEffect_;
		
		/// <summary>
		/// Set when the player confirms the give-up dialog. The end fade then skips record keeping
		/// and goes straight back to the game form.
		/// </summary>
		private bool abstentionFlag_;
		
		/// <summary>
		/// Lists finished racers by time, then unfinished ones in lane order. CheckRank rebuilds
		/// it, and it is handed to the ceremony form.
		/// </summary>
		private List<Racer> ranks_ = new List<Racer>();
		
		private Snow snows_;
		
		private Customer customer_;
		
		/// <summary>
		/// Holds all racers in lane order. Lane i starts at row startAY_ + i, so this order also
		/// decides start and goal positions.
		/// </summary>
		private List<Racer> racer_;
		
		/// <summary>
		/// Position of the player inside racer_, fixed by the second shuffle in Init.
		/// </summary>
		private int playerIndex_;

		private int processStep_;
		
		/// <summary>
		/// Counts down from 24 during the opening fade, so 24 - fadeFrame_ is the number of elapsed
		/// frames.
		/// </summary>
		private int fadeFrame_;
		
		/// <summary>
		/// Camera pan endpoints. They are used first for the fade pan and then reused for the
		/// countdown pan to the player.
		/// </summary>
		private int startCamX_;
		
		private int startCamY_;
		
		private int endCamX_;
		
		private int endCamY_;
		
		/// <summary>
		/// Frame counter of the current step. Every step resets it to 0 when it hands over to the
		/// next.
		/// </summary>
		private int frame_;
		
		private int step_;
		
		private List<StartEffect> startEffect_;
		
		/// <summary>
		/// Holds one entry per item slot taken from the player's rallyItem_, as [item id or -1, 1
		/// while unused and 0 once used]. Slots map to KEY_LIST entries 1 to 3, so there must be no
		/// more than three.
		/// </summary>
		private List<int[]> items_;
		
		/// <summary>
		/// Dashes left. The dash key spends them one at a time, and dash-refill items add to them
		/// after their flight.
		/// </summary>
		private int dashNum_;
		
		/// <summary>
		/// Pending dash refills, stored as [amount, item slot, frame, phase]. Phase 0 is the flight
		/// from the slot to the dash button; phase 1 plays the arrival effect.
		/// </summary>
		private List<int[]> dashHeal_ = new List<int[]>();
		
		private MyFormBase.Button button_;
		
		public bool touchSkip_;
		
		public bool touchCursorRevision_;
		
		internal bool touchDragCamera_;
		
		/// <summary>
		/// Only looks the rally up by modelID in rallyDataList_. The map, racers and resources are
		/// built in Init, so GetPlayer and the other members need Init to have run first.
		/// </summary>
		public RaceForm(int modelID, Customer customer) : base(7)
		{
			this.rally_ = MyFormBase.apdat_.rallyDataList_[modelID];

			this.customer_ = customer;
		}
		
		/// <summary>
		/// Reused buffer returned by SnowCreateInfo, so each call overwrites the previous result.
		/// </summary>
		private int[] SnowCreateInfoTmp_ = new int[2];
		
		/// <summary>
		/// Ranking built by CheckRank: finished racers by time, then unfinished ones by
		/// GetRankRatio. A racer's position in this list becomes its rank_.
		/// </summary>
		private List<Racer> runRank_ = new List<Racer>();
		
		internal Vector3D touchCameraSpeed_ = new Vector3D();
		
		internal Vector3D touchCameraDecimal_ = new Vector3D();
		
		internal FastVector touchCameraPoint_ = new FastVector();
		
		/// <summary>
		/// Shared result buffer for GetPlayerCameraPos. A caller that still needs the values after
		/// another call must copy them first.
		/// </summary>
		private static int[] GetPlayerCameraPosTmp_ = new int[]{
			0, 
			0};
		
		/// <summary>
		/// Input table in which each pair is [id passed to MyFormBase.Click for the on-screen
		/// button, key mask tested by CheckKeyPulse]. Entry 0 is the dash button, and entries 1 to
		/// 3 are item slots 0 to 2.
		/// </summary>
		private static int[][] KEY_LIST = new int[][]
		{
			new int[] { 2, 4 },
			new int[] { 3, 8 },
			new int[] { 5, 32 },
			new int[] { 6, 64 }
		};
		
		/// <summary>
		/// Returns true from the play step onward, including the finish and result steps. Only the
		/// opening fade and the countdown count as not playing.
		/// </summary>
		public bool IsPlayState()
		{
			return(processStep_ != 0 && processStep_ != 1/*STEP_COUNT_DOWN*/);
		}
		
		private int[] GetPlayerCameraPos()
		{
			Racer player = GetPlayer();
			// Writes into the shared static buffer instead of allocating a new array on each call.
			int[] output = GetPlayerCameraPosTmp_;
			output[0] = (int)player.x_;
			output[1] = (int)player.y_;
			// Moves the camera target 60 pixels to the right of the player in side mode and 36
			// pixels otherwise.
			if(MyFormBase.view_.IsSideMode())
			{
				output[0] += 60;
			}
			else
			{
				output[0] += 36;
			}
			// Once the player is higher than 50, the target rises by the excess. For example, at
			// h_ 80 it moves up 30.
			if(50f < player.h_)
			{
				output[1] -= (int)player.h_ - 50;
			}
			return GetPlayerCameraPosTmp_;
		}
		
		/// <summary>
		/// Returns viewing-rate points, eased between 50 and 1000 with the rally difficulty as the
		/// position over a span of 75, using Graph.Easing with curve 0.
		/// </summary>
		private int ViewingRatePoint()
		{
			return Graph.Easing(50, 1000, 75, rally_.GetDifficult(), 0);
		}
		
		/// <summary>
		/// Counts used items and equipped skis tied to the sponsor at contractIndex. Each used item
		/// is worth 200 and each equipped ski 100, so one used item plus two matching skis give
		/// 400.
		/// </summary>
		private int GetSponsorPoint(int contractIndex)
		{
			Sponsor sponsor = MyFormBase.apdat_.player_.contractSponsor_[contractIndex];
			int itemNum = 0;
			int equipNum = 0;
			for (int i = 0; i < this.items_.Count; i++)
			{
				int id = this.items_[i][0];
				int num4 = this.items_[i][1];
				// num4 != 1 means the slot was used in this race, so unused items do not count.
				// Sponsors are compared by reference, not by value.
				if (id >= 0 && num4 != 1)
				{
					if ((object) MyFormBase.apdat_.rallyItemList_[id].GetContractSponsor() == (object) sponsor)
					{
						itemNum++;
					}
				}
			}
			int[] equip = GetPlayer().equip_;
			for (int j = 0; j < equip.Length; j++)
			{
				if (equip[j] >= 0)
				{
					if ((object) MyFormBase.apdat_.skiList_[equip[j]].GetContractSponsor() == (object) sponsor)
					{
						equipNum++;
					}
				}
			}
			return itemNum * 200 + equipNum * 100;
		}
		
		/// <summary>
		/// Sums trick points, viewing-rate points and sponsor points, scales the sum by the rank
		/// multiplier and rounds half up. For example, 1000 points in third place give 1000 * 0.5 +
		/// 0.5 = 500.5, which truncates to 500.
		/// </summary>
		private int GetAllPoint(int contractIndex)
		{
			int num = 0;
			num += GetPlayer().trickPoint_;
			num += ViewingRatePoint();
			num += GetSponsorPoint(contractIndex);
			float num2 = GetRankMul();
			return (int)((float)num * num2 + 0.5f);
		}
		
		/// <summary>
		/// Sponsor multiplier by finishing place: first 5, second 1, third 0.5, fourth 0.25, and
		/// 0.1 for anything lower.
		/// </summary>
		private float GetRankMul()
		{
			int num = GetPlayerRank() - 1;
			if (num == 0)
			{
				return 5f;
			}
			if (num == 1)
			{
				return 1f;
			}
			if (num == 2)
			{
				return 0.5f;
			}
			if (num == 3)
			{
				return 0.25f;
			}
			return 0.1f;
		}
		
		/// <summary>
		/// Experience multiplier by finishing place: first 2, second 1.25, third 1, fourth and
		/// below 0.5.
		/// </summary>
		private float GetExpRankMul()
		{
			int num = GetPlayerRank() - 1;
			if (num == 0)
			{
				return 2f;
			}
			if (num == 1)
			{
				return 1.25f;
			}
			if (num == 2)
			{
				return 1f;
			}
			if (num == 3)
			{
				return 0.5f;
			}
			return 0.5f;
		}
		
		/// <summary>
		/// Returns the 1-based place; rank_ itself starts at 0 for the leader.
		/// </summary>
		private int GetPlayerRank()
		{
			return GetPlayer().rank_ + 1;
		}
		
		public Racer GetPlayer()
		{
			return racer_[playerIndex_];
		}
		
		/// <summary>
		/// Decides whether an item would have an effect right now. Boost (type 0) works only while
		/// not boosting, stamina (1) and tension (3) only below 100, and aura (2) only when none is
		/// active. Dash refill (4) always works, and any other type is refused.
		/// </summary>
		private bool UseItemCheck(RallyItem item)
		{
			Racer player = GetPlayer();
			if (item.type_ == 0)
			{
				return !player.IsBoost();
			}
			if (item.type_ == 1)
			{
				return player.GetStaminaRatio() < 100;
			}
			if (item.type_ == 2)
			{
				return !player.IsAura();
			}
			if (item.type_ == 3)
			{
				return player.GetTension() < 100;
			}
			return item.type_ == 4;
		}
		
		private void CreateButton()
		{
			// A single Button object serves every slot of the action box. Its object argument is
			// an int pair [kind, slot]: kind 0 is the dash button and kind 1 is item slot `slot`.
			this.button_ = new MyFormBase.Button(this, null);
			this.button_.SetActive(new MyFormBase.Button.Active(this.UpdateButtonActive));
			this.button_.SetArea(
				delegate(object obj)
				{
					int[] array = (int[])obj;
					int num = array[0];
					int num2 = array[1];
					int[] result = null;
					if (num == 0)
					{
						// The hit area is the sprite's bounding rect; any other kind gets null.
						result = MyFormBase.apdat_.resRaceParts_.seb[6].GetBoundingRect();
					}
					else if (num == 1)
					{
						result = MyFormBase.apdat_.resWindow_.seb[40].GetBoundingRect();
					}
					return result;
				}
			);
			this.button_.SetRender(delegate(Graphics g, float x, float y, object obj)
			{
				int[] array = (int[])obj;
				int num = array[0];
				int num2 = array[1];
				if (num == 0)
				{
					MyFormBase.apdat_.resRaceParts_.DrawSeb(g, x, y, 6, 0, 0);
					// Up to three dashes are shown as pips 10 pixels apart. More than three are
					// shown as one pip followed by a ':'-prefixed count.
					if (3 < this.dashNum_)
					{
						MyFormBase.apdat_.resRaceParts_.DrawSeb(g, x + 4f, y + 33f, 5, 0, 0);
						MyFormBase.apdat_.DrawNumImage(g, 57, ":" + this.dashNum_, x + 4f + 9f + 2f, y + 33f, 0, 1);
					}
					else
					{
						for (int j = 0; j < this.dashNum_; j++)
						{
							MyFormBase.apdat_.resRaceParts_.DrawSeb(g, x + 4f + (float)(j * 10), y + 33f, 5, 0, 0);
						}
					}
					// The jump hint below is drawn only for a player who has not finished, is on
					// the ground and still has aerial moves left.
					Racer player = this.GetPlayer();
					if (player.goal_)
					{
						return;
					}
					if (0f < player.h_)
					{
						return;
					}
					int moveAerialCount = player.GetMoveAerialCount();
					if (moveAerialCount <= 0)
					{
						return;
					}
					// The look-ahead scans between 8 and 20 cells ahead in the player's row, eased
					// by current speed against SpeedMax, so a faster player scans further ahead.
					int num3 = (int)Graph.Easing(8f, 20f, player.SpeedMax(), player.GetSpeed(), 0f);
					bool flag = false;
					RaceChip underChip = player.GetUnderChip();
					if (underChip == null)
					{
						return;
					}
					for (int k = 0; k < num3; k++)
					{
						RaceChip mapChip = this.map_.GetMapChip(underChip.ax_ + k, underChip.ay_);
						if (mapChip != null)
						{
							RaceChipModel model = mapChip.GetModel();
							if (model != null && model.IsJump())
							{
								flag = true;
								break;
							}
						}
					}
					if (!flag)
					{
						return;
					}
					// Sprites 0 and 1 of seb 18's current frame are drawn as they are; the other
					// sprites only supply the position where the remaining aerial count is
					// printed. Entries with a negative second field are skipped.
					int[][] array2 = MyFormBase.apdat_.resRaceParts_.seb[18].GetSprites(MyFormBase.apdat_.resRaceParts_.seb[18].GetCurFrame());
					for (int l = 0; l < array2.Length; l++)
					{
						int[] array3 = array2[l];
						if (array3[1] >= 0)
						{
							if (l == 0 || l == 1)
							{
								ext.util.Lib.DrawSprite(g, MyFormBase.apdat_.resRaceParts_, array3, x, y, 1f);
							}
							else
							{
								int x2 = array3[6];
								int y2 = array3[7];
								MyFormBase.apdat_.DrawNumImage(g, 14, string.Concat(new object[]
								{
									string.Empty,
									moveAerialCount
								}), x2 + x, y2 + y, 0, 1);
							}
						}
					}
				}
				else if (num == 1)
				{
					int num4 = this.items_[num2][0];
					int num5 = this.items_[num2][1];
					// Empty or used slots draw the blank slot frame; otherwise the item draws its
					// own button.
					if (num4 == -1 || num5 == 0)
					{
						MyFormBase.apdat_.resWindow_.DrawSeb(g, x, y, 40, 0, 0);
					}
					else
					{
						MyFormBase.apdat_.rallyItemList_[num4].DrawButton(g, x, y);
					}
				}
			}
			);
		}
		
		/// <summary>
		/// Snow callback that reports snow as visible at every position.
		/// </summary>
		private bool ShowSnow(int px, int py)
		{
			return true;
		}
		
		/// <summary>
		/// Snow callback for wind, which blows against the run and grows with player speed. At
		/// speed 3, for example, it returns -5.
		/// </summary>
		private float WindPow()
		{
			return -2f - this.GetPlayer().GetSpeed();
		}
		
		/// <summary>
		/// Snow callback that returns two values from Lib.GetRand(10, 20) in a reused buffer.
		/// </summary>
		private int[] SnowCreateInfo()
		{
			this.SnowCreateInfoTmp_[0] = Lib.GetRand(10, 20);
			this.SnowCreateInfoTmp_[1] = Lib.GetRand(10, 20);
			return this.SnowCreateInfoTmp_;
		}
		
		/// <summary>
		/// Loads the race resources and builds the race. It must run before Update, Draw or
		/// GetPlayer are used.
		/// </summary>
		public override bool Init()
		{
			base.Init();
			// Race sprite sets left from an earlier race are disposed before they are replaced.
			if (MyFormBase.apdat_.resRace_ != null)
			{
				MyFormBase.apdat_.resRace_.Dispose();
			}
			MyFormBase.apdat_.resRace_ = new ResourceManager(null, null, null, null, null, null, null);
			MyFormBase.apdat_.resRace_.Load(RecordStore.ReadRecord(1, 22), 3);
			if (MyFormBase.apdat_.resRaceParts_ != null)
			{
				MyFormBase.apdat_.resRaceParts_.Dispose();
			}
			MyFormBase.apdat_.resRaceParts_ = new ResourceManager(null, null, null, null, null, null, null);
			MyFormBase.apdat_.resRaceParts_.Load(RecordStore.ReadRecord(1, 23), 3);
			// Snow pulls scale, visibility, wind strength and spawn data from this form through
			// the four delegates.
			this.snows_ = new Snow(new Snow.GetScale(this.GetScale), new Snow.ShowSnow(this.ShowSnow), new Snow.WindPow(this.WindPow), new Snow.CreateInfo(this.SnowCreateInfo));
			RallyData rally = this.rally_;
			this.map_ = new RaceMap(this.rally_.id_);
			this.map_.CreateCourse(rally);
			// The player's racer is built from customer_ and added first; the entrants follow.
			List<Racer> list = new List<Racer>();
			list.Add(new Racer(this.map_, this.customer_, this.rally_, this));
			int[] randTable = Lib.GetRandTable(4);
			for (int i = 0; i < randTable.Length; i++)
			{
				// Adds one entrant per entry of a random table over 4. An index past the end of
				// rally.entry_ picks a random entry instead, so an entrant can appear more than
				// once.
				int num = randTable[i];
				Racer item = null;
				if (num < rally.entry_.Length)
				{
					item = new Racer(this.map_, rally.entry_[num], rally, this);
				}
				else
				{
					item = new Racer(this.map_, rally.entry_[Lib.Random(rally.entry_.Length)], rally, this);
				}
				list.Add(item);
			}
			// A second shuffle spreads the player and the entrants over the lanes, and
			// playerIndex_ records where the player landed.
			randTable = Lib.GetRandTable(list.Count);
			this.racer_ = new List<Racer>();
			for (int i = 0; i < randTable.Length; i++)
			{
				Racer racer = list[randTable[i]];
				if (racer.IsPlayer())
				{
					this.playerIndex_ = i;
				}
				this.racer_.Add(racer);
			}
			// For lane i, the racer appears two columns before startAX_ in row startAY_ + i and
			// walks to startAX_ in that row during the fade. Its goal is at goalAX_, with the same
			// row offset from goalAY_.
			for (int i = 0; i < this.racer_.Count; i++)
			{
				int num2 = this.map_.startAX_ - 2;
				int num3 = this.map_.startAY_ + i;
				int[] cellCenter = this.map_.GetCellCenter(num2, num3);
				Racer racer2 = this.racer_[i];
				racer2.x_ = (float)cellCenter[0];
				racer2.y_ = (float)cellCenter[1];
				cellCenter = this.map_.GetCellCenter(num2 + 2, num3);
				racer2.startX_ = cellCenter[0];
				racer2.startY_ = cellCenter[1];
				cellCenter = this.map_.GetCellCenter(this.map_.goalAX_, this.map_.goalAY_ + i);
				racer2.goalX_ = (float)cellCenter[0];
				racer2.goalY_ = (float)cellCenter[1];
				racer2.seb_ = racer2.GetWalkSeb();
				racer2.frame_ = 0;
			}
			// The opening pan runs from one column past the start to the start column, two rows
			// down.
			int[] cellCenter2 = this.map_.GetCellCenter(this.map_.startAX_ + 1, this.map_.startAY_ + 2);
			this.startCamX_ = cellCenter2[0];
			this.startCamY_ = cellCenter2[1];
			this.SetCursor(this.startCamX_, this.startCamY_);
			cellCenter2 = this.map_.GetCellCenter(this.map_.startAX_, this.map_.startAY_ + 2);
			this.endCamX_ = cellCenter2[0];
			this.endCamY_ = cellCenter2[1];
			this.fadeFrame_ = START_FADE_LENGTH;
			this.CreateOffScreen();
			// Every item slot starts unused, with its second field set to 1.
			this.items_ = new List<int[]>();
			for (int i = 0; i < MyFormBase.apdat_.player_.rallyItem_.Length; i++)
			{
				this.items_.Add(new int[]
				{
					MyFormBase.apdat_.player_.rallyItem_[i],
					1
				});
			}
			this.dashNum_ = this.customer_.GetBoostPoint(null);
			this.CreateButton();
			MyFormBase.apdat_.PlayBgm(4);
			// -1 marks each parameter as having no level-up effect.
			this.lvupEffect_ = new int[Ski.PARAM_LIST.Length];
			for (int n = 0; n < this.lvupEffect_.Length; n++)
			{
				this.lvupEffect_[n] = -1;
			}
			// The FPS catch-up state starts clean for the race.
			Lib.InitFpsBoost();
			return true;
		}
		
		/// <summary>
		/// Per-frame entry point. It applies the result of a closed dialog, handles the play-step
		/// soft labels, then runs _update once or several times while this form stays on top.
		/// </summary>
		public override bool Update()
		{
			int result;
			// dialog_ is set only by the give-up prompt. Result 0 means the player gave up, which
			// jumps straight to the end fade with abstentionFlag_ set; any other answer just drops
			// the dialog.
			if (this.dialog_ != null)
			{
				result = this.dialog_.result_;
				this.dialog_ = null;
				if (result == 0)
				{
					this.abstentionFlag_ = true;
					this.processStep_ = 7;
					this.frame_ = 0;
				}
			}
			MyFormBase.apdat_.resRaceParts_.seb[18].Frame();
			base.Update();
			// Wraps to 0 before reaching int.MaxValue, so blink timings based on loopCounter_ / 12
			// never see a negative value.
			this.loopCounter_ = (this.loopCounter_ + 1) % int.MaxValue;
			// num is the number of logic steps to run in this call. It is 20 while the debug key
			// is held; during play it comes from Lib.GetFpsSkipNum after Lib.CheckFpsBoost;
			// otherwise it is 1 and the boost state is reset.
			int num = 1;
			if (Config.DEBUG && this.canvas_.CheckKeyState(16))
			{
				num = 20;
			}
			if (num == 1)
			{
				if (this.processStep_ == 2)
				{
					Lib.CheckFpsBoost();
					num = Lib.GetFpsSkipNum();
				}
				else
				{
					Lib.InitFpsBoost();
				}
			}
			// Soft labels exist only during play: 26 opens SubForm(4) and 70 opens the give-up
			// dialog. Both return at once, so no logic step runs in that frame.
			if (this.processStep_ == 2)
			{
				SetSoftLabel(70, 26);
				if (MyFormBase.apdat_.IsPushSoftLabel(26))
				{
					return Push(new SubForm(4));
				}
				if (MyFormBase.apdat_.IsPushSoftLabel(70))
				{
					this.dialog_ = SubForm.MakeDialog(MyFormBase.LT("棄権しますか"), SubForm.BUTTONSTR_HAI_IIE);
					return Push(this.dialog_);
				}
			}
			else
			{
				SetSoftLabel(0, 0);
			}
			// Stops early once another form, such as an event or the ceremony, has been pushed on
			// top. _update as shown always returns true, so the top-form check is the only early
			// exit.
			for (int i = 0; i < num; i++)
			{
				if (!MyFormBase.apdat_.IsTopForm(this))
				{
					break;
				}
				if (!this._update(i))
				{
					break;
				}
			}
			return true;
		}
		
		/// <summary>
		/// Runs one logic frame. It animates shared sprites, updates every racer, ranks them once
		/// play has begun, advances dash refills, then runs the current step.
		/// </summary>
		private bool _update(int frameCount)
		{
			MyFormBase.apdat_.resRaceParts_.seb[7].Frame();
			MyFormBase.apdat_.resRaceParts_.seb[16].Frame();
			for (int i = 0; i < this.racer_.Count; i++)
			{
				this.racer_[i].Update();
			}
			if (this.processStep_ != 0 && this.processStep_ != 1/*STEP_COUNT_DOWN*/)
			{
				this.CheckRank();
			}
			// Walks the list backwards so RemoveAt does not skip the next entry. Phase 0 lasts 11
			// frames before its amount is added to dashNum_; phase 1 then lasts as long as effect
			// 5, after which the entry is removed.
			for (int i = this.dashHeal_.Count - 1; 0 <= i; i--)
			{
				int[] array = this.dashHeal_[i];
				if (array[3] == 0)
				{
					array[2]++;
					if (10 < array[2])
					{
						this.dashNum_ += array[0];
						array[2] = 0;
						array[3] = 1;
					}
				}
				else if (array[3] == 1)
				{
					array[2]++;
					if (MyFormBase.apdat_.GetEffectMaxFrame(5) - 1 < array[2])
					{
						this.dashHeal_.RemoveAt(i);
					}
				}
			}
			// During the opening fade, racers walk to their start cells at speed 2.23 while the
			// camera pans. The countdown begins only when the fade has run out and every racer has
			// arrived.
			if (this.processStep_ == 0/*STEP_FADE*/)
			{
				this.fadeFrame_--;
				bool flag = true;
				for (int j = 0; j < this.racer_.Count; j++)
				{
					Racer racer = this.racer_[j];
					// When Move returns true, the racer is at its start cell. Otherwise it steps
					// by its velocity, leaves a footprint and advances its walk animation.
					if (racer.Move((float)racer.startX_, (float)racer.startY_, 2.23f))
					{
						racer.frame_ = 0;
					}
					else
					{
						racer.x_ += racer.vx_;
						racer.y_ += racer.vy_;
						racer.footprints_.Add(new HumanCustomer.FootPrints(-1, 0, (int)racer.x_, (int)racer.y_, 5));
						int maxFrame = MyFormBase.apdat_.resWear_.seb[racer.seb_].GetMaxFrame();
						racer.frame_ = (racer.frame_ + 1) % maxFrame;
						flag = false;
					}
				}
				// fadeFrame_ is held at 0 and decremented again on the next frame, so this branch
				// re-checks arrival every frame until all racers are in place.
				if (this.fadeFrame_ < 0)
				{
					this.fadeFrame_ = 0;
					
					if (flag)
					{
						// The countdown pan runs from wherever the camera is now to the player's
						// camera position.
						int[] cursor = this.GetCursor();
						this.startCamX_ = cursor[0];
						this.startCamY_ = cursor[1];
						cursor = this.GetPlayerCameraPos();
						this.endCamX_ = cursor[0];
						this.endCamY_ = cursor[1];
						this.startEffect_ = new List<StartEffect>();
						for (int k = 0; k < 4; k++)
						{
							this.startEffect_.Add(new StartEffect(k));
						}
						// When event 36 runs, the step stays at the fade. The next frame takes
						// this branch again, rebuilds the start effects and calls the event again.
						if (MyFormBase.apdat_.eventList_[36].ExeEvent(-99, 0, string.Empty))
						{
							return true;
						}
						this.frame_ = 0;
						this.processStep_ = 1/*STEP_COUNT_DOWN*/;
						return true;
					}
				}
				else
				{
					// Number of elapsed fade frames; at fadeFrame_ 23, num is 1 out of 24.
					int num = 24 - this.fadeFrame_;
					int x = Graph.Easing(this.startCamX_, this.endCamX_, 24, num, 80);
					int y = Graph.Easing(this.startCamY_, this.endCamY_, 24, num, 80);
					this.SetCursor(x, y);
				}
			}
			else if (this.processStep_ == 1)
			{
				// During the countdown, the camera reaches the player over 10 frames. Racers start
				// only when every StartEffect reports that it is done.
				this.frame_++;
				int x2 = Graph.Easing(this.startCamX_, this.endCamX_, 10, this.frame_, 80);
				int y2 = Graph.Easing(this.startCamY_, this.endCamY_, 10, this.frame_, 80);
				this.SetCursor(x2, y2);
				bool flag2 = true;
				for (int l = 0; l < this.startEffect_.Count; l++)
				{
					if (!this.startEffect_[l].Update())
					{
						flag2 = false;
					}
				}
				if (flag2)
				{
					// All racers start together and switch from walk to normal sprites, and then
					// the play BGM starts.
					for (int m = 0; m < this.racer_.Count; m++)
					{
						this.racer_[m].StartDash();
						this.racer_[m].seb_ = this.racer_[m].GetNormalSeb();
						this.racer_[m].frame_ = 0;
					}
					MyFormBase.apdat_.PlayBgm(3);
					this.processStep_ = 2/*STEP_PLAY*/;
					return true;
				}
			}
			else if (this.processStep_ == 2)
			{
				// During play, all racers move, but input is read only until the player reaches
				// the goal.
				for (int n = 0; n < this.racer_.Count; n++)
				{
					this.racer_[n].Play();
				}
				Racer player = this.GetPlayer();
				
				if (!player.goal_)
				{
					int[] playerCameraPos = this.GetPlayerCameraPos();
					this.SetCursor(playerCameraPos[0], playerCameraPos[1]);
					// KEY_LIST entry 0 spends a dash if one is left and no boost is running.
					// Entries 1 to 3 use item slots 0 to 2.
					for (int i = 0; i < KEY_LIST.Length; i++)
					{
						if (this.canvas_.CheckKeyPulse(KEY_LIST[i][1]))
						{
							if (i == 0)
							{
								if (0 < this.dashNum_)
								{
									if (!player.IsBoost())
									{
										this.dashNum_--;
										player.AddBoost(-1);
									}
								}
							}
							else
							{
								int num2 = i - 1;
								int num3 = this.items_[num2][0];
								int num4 = this.items_[num2][1];
								// An item is used only if the slot holds one, the slot is still
								// unused and UseItemCheck approves. The slot is then marked used
								// for the rest of the race, and Add(-1) is called on the item.
								if (num3 != -1 && num4 != 0)
								{
									RallyItem rallyItem = MyFormBase.apdat_.rallyItemList_[num3];
									if (this.UseItemCheck(rallyItem))
									{
										this.items_[num2][1] = 0;
										rallyItem.Add(-1);
										if (rallyItem.type_ == 0)
										{
											player.AddBoost(rallyItem.value_);
										}
										else if (rallyItem.type_ == 1)
										{
											player.HealStamina(rallyItem.value_);
										}
										else if (rallyItem.type_ == 2)
										{
											player.MoveAura(rallyItem.value_);
										}
										else if (rallyItem.type_ == 3)
										{
											player.HealTension(rallyItem.value_);
										}
										else if (rallyItem.type_ == 4)
										{
											// Dash-refill items do not act at once. The entry
											// [value, slot, 0, 0] flies to the dash button and
											// adds its value when phase 0 ends.
											this.dashHeal_.Add(new int[]
											{
												rallyItem.value_,
												num2,
												0,
												0
											});
										}
									}
								}
							}
						}
					}
				}
				else
				{
					// Once the player has finished, the racers keep moving underneath the finish
					// effect.
					this.frame_ = 0;
					this.processStep_ = 3/*STEP_FINISH_EFFECT*/;
				}
			}
			else if (this.processStep_ == 3)
			{
				
				for (int n = 0; n < this.racer_.Count; n++)
				{
					this.racer_[n].Play();
				}
				
				this.frame_++;
				
				// The finish effect lasts 21 frames before the result panel appears.
				if(this.frame_ > 20)
				{
					this.step_ = 0;
					this.frame_ = 0;
					this.processStep_ = 4/*STEP_RESULT*/;
				}
			}
			else if (this.processStep_ == 4/*STEP_RESULT*/)
			{
				for (int n = 0; n < this.racer_.Count; n++)
				{
					this.racer_[n].Play();
				}
				this.frame_++;
				// Confirm (key 1048576) is accepted only after 60 frames. Players with sponsor
				// contracts go through the sponsor step; everyone else goes straight to
				// experience.
				if (60 < this.frame_ && this.canvas_.CheckKeyPulse(1048576))
				{
					this.frame_ = 0;
					if (MyFormBase.apdat_.player_.IsContractSponsor())
					{
						this.sponsorIndex_ = 0;
						this.sponsorStep_ = 0;
						this.sponsorFrame_ = 0;
						this.processStep_ = 5/*STEP_SPONSOR*/;
					}
					else
					{
						this.processStep_ = 6/*STEP_EXP*/;
					}
				}
			}
			else if (this.processStep_ == 5/*STEP_SPONSOR*/)
			{
				// In the sponsor step, each contracted sponsor gets a panel. Phase 0 opens the
				// panel, phase 1 counts friendship points in, and confirm moves on.
				bool flag3 = this.canvas_.CheckKeyPulse(1048576);
				if (this.sponsorIndex_ < MyFormBase.apdat_.player_.contractSponsor_.Count)
				{
					if (this.sponsorStep_ == 0)
					{
						// A confirm during the 36-frame opening jumps frame_ to 36. The increment
						// then makes it 37, so the same press also starts the counting.
						if (flag3 && this.frame_ < 36)
						{
							this.frame_ = 36;
						}
						this.frame_++;
						if (36 < this.frame_ && flag3)
						{
							this.sponsorFrame_ = 0;
							this.sponsorStep_ = 1;
						}
					}
					else if (this.sponsorStep_ == 1)
					{
						this.frame_++;
						this.sponsorFrame_++;
						// The total is recomputed on every frame as GetAllPoint plus the skill-3
						// percentage bonus. For example, 600 points with skill 10 give 660.
						int num5 = this.GetAllPoint(this.sponsorIndex_);
						int skillValue = this.GetPlayer().GetSkillValue(3);
						if (0 < skillValue)
						{
							int num6 = num5 * skillValue / 100;
							num5 += num6;
						}
						Sponsor sponsor = MyFormBase.apdat_.player_.contractSponsor_[this.sponsorIndex_];
						// Only the increase of the eased curve since the last frame is added. The
						// increments telescope, so across frames 1 to 20 the sponsor receives the
						// eased value at 20 minus the value at 0.
						int num7 = Graph.Easing(0, num5, 20, this.sponsorFrame_ - 1, 0);
						int num8 = Graph.Easing(0, num5, 20, this.sponsorFrame_, 0);
						int num9 = num8 - num7;
						if (0 < num9)
						{
							sponsor.AddFriendPoint(num9);
						}
						if (20 < this.sponsorFrame_ && flag3)
						{
							this.frame_ = 0;
							this.sponsorFrame_ = 0;
							this.sponsorStep_ = 0;
							this.sponsorIndex_++;
							// After the last contracted sponsor, the experience step follows, and
							// sponsorStep_ is already back at 0 for it.
							if (MyFormBase.apdat_.player_.contractSponsor_.Count - 1 < this.sponsorIndex_)
							{
								this.processStep_ = 6/*STEP_EXP*/;
							}
						}
					}
				}
				else
				{
					// No sponsor is left at this index, so the form goes to the experience step
					// directly.
					this.frame_ = 0;
					this.processStep_ = 6/*STEP_EXP*/;
				}
			}
			else if (this.processStep_ == 6/*STEP_EXP*/)
			{
				// Experience equals trick points times the experience rank multiplier, truncated;
				// 400 points in second place give 500. The same two phases and sponsor counters as
				// in the sponsor step drive this step.
				int num10 = this.GetPlayer().trickPoint_;
				float mul = this.GetExpRankMul();
				num10 = (int)((float)num10 * mul);
				// Active level-up markers keep counting, while -1 entries stay inactive.
				for (int i = 0; i < this.lvupEffect_.Length; i++)
				{
					if (0 <= this.lvupEffect_[i])
					{
						this.lvupEffect_[i]++;
					}
				}
				bool flag4 = this.canvas_.CheckKeyPulse(1048576);
				if (this.sponsorStep_ == 0)
				{
					if (flag4 && this.frame_ < 36)
					{
						this.frame_ = 36;
					}
					this.frame_++;
					if (36 < this.frame_ && flag4)
					{
						this.sponsorFrame_ = 0;
						this.sponsorStep_ = 1;
					}
				}
				else if (this.sponsorStep_ == 1)
				{
					this.frame_++;
					this.sponsorFrame_++;
					int num12 = Graph.Easing(0, num10, 20, this.sponsorFrame_ - 1, 0);
					int num13 = Graph.Easing(0, num10, 20, this.sponsorFrame_, 0);
					int num14 = num13 - num12;
					if (0 < num14)
					{
						// Each increment goes to every skill parameter, and a positive AddExp
						// result starts that parameter's level-up marker. lvupEffect_ must be at
						// least as long as lvo_.
						for (int j = 0; j < this.customer_.lvo_.Length; j++)
						{
							if (0 < this.customer_.lvo_[j].AddExp(num14))
							{
								this.lvupEffect_[j] = 0;
							}
						}
					}
					if (20 < this.sponsorFrame_ && flag4)
					{
						this.frame_ = 0;
						this.sponsorFrame_ = 0;
						this.sponsorStep_ = 0;
						this.sponsorIndex_++;
						// After the experience step, the race ends with the end fade.
						this.processStep_ = 7/*STEP_END_FADE*/;
					}
				}
			}
			else if (this.processStep_ == 7/*STEP_END_FADE*/)
			{
				// After a give-up there is no record update, and the form returns to the game form
				// after 10 frames.
				if (this.abstentionFlag_)
				{
					this.frame_++;
					if (10 < this.frame_)
					{
						this.formMan_.ChangeCurrentForm(MyFormBase.apdat_.frmGame_, false);
					}
				}
				else
				{
					Racer player2 = this.GetPlayer();
					// A first clear (clearTime_ below 0) or a faster time stores the rank, time,
					// customer and style. The record is written only here, after the result panel
					// has compared the player's time against the old one.
					if (this.rally_.clearTime_ < 0L || (long)player2.time_ < this.rally_.clearTime_)
					{
						this.rally_.bestRank_ = player2.rank_;
						this.rally_.clearTime_ = (long)player2.time_;
						this.rally_.clearCustomer_ = this.customer_.id_;
						this.rally_.clearStyle_ = this.customer_.style_;
					}
					// A rank_ of 3 or more, meaning fourth place or lower, runs the rally's result
					// event once, on the first end-fade frame.
					if (this.frame_ == 0 && 3 <= player2.rank_)
					{
						this.rally_.ExeResultEvent(player2.rank_);
					}
					this.frame_++;
					if (10 < this.frame_)
					{
						// The top three (rank_ 0 to 2) go to the ceremony with the final ranks_.
						// Everyone else returns to the game form and starts event 27.
						if (this.GetPlayer().rank_ < 3)
						{
							return Push(SubForm.CreateRallyCeremony(this.rally_, this.ranks_));
						}
						this.formMan_.ChangeCurrentForm(MyFormBase.apdat_.frmGame_, false);
						MyFormBase.apdat_.StartEvent(27);
					}
				}
			}
			return true;
		}
		
		/// <summary>
		/// Builds two orderings on each play frame. ranks_ lists finished racers by time, then
		/// unfinished ones in lane order. runRank_ lists finished racers by time, then unfinished
		/// ones by ascending GetRankRatio; its positions become rank_ and drive the player's gap
		/// meter.
		/// </summary>
		private void CheckRank()
		{
			this.ranks_.Clear();
			int i;
			for (i = 0; i < this.racer_.Count; i++)
			{
				Racer racer = this.racer_[i];
				if (racer.goal_)
				{
					this.ranks_.Add(racer);
				}
			}
			// Exchange sort in which each pass moves the smallest remaining time to position i;
			// equal times are not swapped.
			for (i = 0; i < this.ranks_.Count - 1; i++)
			{
				for (int j = this.ranks_.Count - 1; j > i; j--)
				{
					Racer racer2 = this.ranks_[i];
					Racer racer3 = this.ranks_[j];
					if (racer2.time_ > racer3.time_)
					{
						this.ranks_[i] = racer3;
						this.ranks_[j] = racer2;
					}
				}
			}
			for (i = 0; i < this.racer_.Count; i++)
			{
				Racer racer4 = this.racer_[i];
				if (!racer4.goal_)
				{
					this.ranks_.Add(racer4);
				}
			}
			this.runRank_.Clear();
			for (i = 0; i < this.racer_.Count; i++)
			{
				if (!this.racer_[i].goal_)
				{
					this.runRank_.Add(this.racer_[i]);
				}
			}
			for (i = 0; i < this.runRank_.Count - 1; i++)
			{
				for (int j = this.runRank_.Count - 1; j > i; j--)
				{
					Racer racer5 = this.runRank_[i];
					Racer racer6 = this.runRank_[j];
					if (racer5.GetRankRatio() > racer6.GetRankRatio())
					{
						this.runRank_[i] = racer6;
						this.runRank_[j] = racer5;
					}
				}
			}
			// Finished racers are inserted at the front, taken from the back of ranks_, so they
			// end up first and in time order.
			for (i = this.ranks_.Count - 1; 0 <= i; i--)
			{
				Racer racer7 = this.ranks_[i];
				if (racer7.goal_)
				{
					this.runRank_.Insert(0, racer7);
				}
			}
			for (i = 0; i < this.runRank_.Count; i++)
			{
				Racer racer8 = this.runRank_[i];
				// When a racer's place changes, its rank display is shown for 20 frames.
				if (racer8.rank_ != i)
				{
					racer8.showRankTime_ = 20;
				}
				racer8.rank_ = i;
			}
			for (i = 0; i < this.runRank_.Count; i++)
			{
				Racer racer9 = this.runRank_[i];
				// targetMeter_ is cleared for every racer; only the player's value is set below.
				racer9.targetMeter_ = 0;
				if (racer9.IsPlayer())
				{
					Racer racer10 = null;
					// The leader is compared with the racer behind and gets a positive gap; anyone
					// else is compared with the racer ahead and gets a negative one. No gap is
					// shown when there is no neighbour or that neighbour has finished.
					if (i == 0)
					{
						if (this.runRank_.Count - 1 >= i + 1)
						{
							racer10 = this.runRank_[i + 1];
						}
					}
					else
					{
						racer10 = this.runRank_[i - 1];
					}
					if (racer10 != null && !racer10.goal_)
					{
						// The difference in goal length is scaled by 10 before
						// RallyData.GetMaterLength converts it.
						int num = (int)Math.Abs((double)(racer9.GetGoalLength() - racer10.GetGoalLength()));
						racer9.targetMeter_ = RallyData.GetMaterLength(num * 10);
						if (i != 0)
						{
							racer9.targetMeter_ *= -1;
						}
					}
				}
			}
		}
		
		
		/// <summary>
		/// Draws the offscreen course view scaled to the whole game area, then the HUD and the
		/// overlay for the current step. The VIEW_* globals are set here to the full game size, and
		/// RenderScreen changes them only temporarily.
		/// </summary>
		public override void Draw(Graphics g)
		{
			base.Draw(g);
			
			MapFormBase.VIEW_X = 0;
			MapFormBase.VIEW_Y = 0;
			MapFormBase.VIEW_W = MyFormBase.view_.GetGameWidth() - MapFormBase.VIEW_X;
			MapFormBase.VIEW_H = MyFormBase.view_.GetGameHeight() - MapFormBase.VIEW_Y;
			int offScreenX = MapFormBase.VIEW_X - this.camX_;
			int offScreenY = MapFormBase.VIEW_Y - this.camY_;
			
			g.DrawScaledImage(this.offScreen_.Image, MapFormBase.VIEW_X, MapFormBase.VIEW_Y, MapFormBase.VIEW_W, MapFormBase.VIEW_H, MapFormBase.VIEW_X, MapFormBase.VIEW_Y, this.GetGameWidth(), this.GetGameHeight());
			
			Racer player = this.GetPlayer();
			int num = this.rally_.GetMeterLength();
			float num2 = player.ProgressRatio2();
			// The remaining distance shows the full course before play and zero after it. During
			// play it is the course length times 1 minus ProgressRatio2, clamped at 0; for
			// example, a length of 2000 at ratio 0.25 shows 1500 before unit conversion.
			if (this.processStep_ == 0)
			{
				num2 = 0f;
			}
			else if (this.processStep_ == 1)
			{
				num2 = 0f;
			}
			else if (this.processStep_ != 2)
			{
				num2 = 1f;
			}
			int num3 = (int)((float)num - (float)num * num2);
			if (num3 < 0)
			{
				num3 = 0;
			}
			g.PushFont(10);
			this.DrawShadowString(g, MyFormBase.LT("ゴールまで"), 6f, 4f, 1);
			Lib.DrawCommaNumSeb_ = 38;
			ext.util.Lib.DrawCommaNum(g, (long)((int)Lib.ChangeFt((double)num3)), 89f, 4f, 4, 1, 1);
			this.DrawShadowString(g, Lib.GetFtUnit(), 91f, 4f, 1);
			g.PopFont();
			this.DrawMiniCourse(g, 3, 20);
			int offsetY = 2;
			int gameWidth = MyFormBase.view_.GetGameWidth();
			DrawTime(g, player.time_, gameWidth, offsetY);
			
			// Speed is kept in tenths after unit conversion, so a value of 123 is drawn as 12 and
			// 3 on either side of a separator sprite. Before play it is forced to 0.
			int speed = (int)Lib.ChangeMile((double)(player.GetSpeed() * 2.5f * 10f));
			if (this.processStep_ == 0 || this.processStep_ == 1)
			{
				speed = 0;
			}
			// The unit sprite uses frame 1 when miles are in use and frame 0 otherwise.
			MyFormBase.apdat_.resRaceParts_.DrawSeb(g, (float)(gameWidth - 12 - 2 - 4), 18f, 14, (!ext.util.Lib.IsMile()) ? 0 : 1);
			int spedX = gameWidth - 12 - 2 - 1 - 4;
			int spedY = 18;
			MyFormBase.apdat_.DrawNumImage(g, MyFormBase.apdat_.resCom_, 14, string.Empty + (speed % 10), (float)spedX, (float)spedY, 0, 4);
			MyFormBase.apdat_.resCom_.DrawSeb(g, (float)(spedX - 10 - 1), (float)(spedY + 10 - 3), 14, 11);
			MyFormBase.apdat_.DrawNumImage(g, MyFormBase.apdat_.resCom_, 14, string.Empty + (speed / 10), (float)(spedX - 14 + 3), (float)spedY, 0, 4);
			
			ext.util.Lib.DrawCommaNum(g, (long)player.trickPoint_, (float)(gameWidth - 10 - 2), 30f, 4, 1, 1);
			MyFormBase.apdat_.resCom_.DrawSeb(g, (float)(gameWidth - 10), 32f, 78);
			int sideSoftWidth = MyFormBase.view_.GetSideSoftWidth(false);
			int matWidth = sideSoftWidth * 1;
			int matX = MyFormBase.view_.GetGameWidth() - matWidth - 94;
			int matY = MyFormBase.view_.GetGameHeight() - 48 - 29;
			// The Japanese layout puts the labels to the left of the meters. Other languages draw
			// the labels with anchor 4 just before the meter's left edge.
			if (MyFormBase.Jp())
			{
				this.DrawShadowString(g, MyFormBase.LT("ｽﾀﾐﾅ"), (float)matX, (float)matY, 1);
				Lib.DrawMater(g, MyFormBase.apdat_.resRaceParts_, 1, (float)(matX + 26), (float)(matY + 1), player.GetStaminaRatio(), null);
				this.DrawShadowString(g, MyFormBase.LT("ﾃﾝｼｮﾝ"), (float)(matX - 4), (float)(matY + 14 + 1), 1);
				Lib.DrawMater(g, MyFormBase.apdat_.resRaceParts_, 2, (float)(matX + 26), (float)(matY + 12), player.GetTension(), null);
			}
			else
			{
				this.DrawShadowString(g, MyFormBase.LT("ｽﾀﾐﾅ"), (float)(matX + 26 - 4), (float)matY, 4);
				Lib.DrawMater(g, MyFormBase.apdat_.resRaceParts_, 1, (float)(matX + 26), (float)(matY + 1), player.GetStaminaRatio(), null);
				this.DrawShadowString(g, MyFormBase.LT("ﾃﾝｼｮﾝ"), (float)(matX + 26 - 4), (float)(matY + 14 + 1), 4);
				Lib.DrawMater(g, MyFormBase.apdat_.resRaceParts_, 2, (float)(matX + 26), (float)(matY + 12), player.GetTension(), null);
			}
			this.DrawActionBox(g, MyFormBase.view_.GetGameHeight() - 48);
			
			// The screen fades in over 24 frames. From the first elapsed frame a title band with
			// the rally name is drawn, and after 12 frames the band fades out over the next 12.
			if (this.processStep_ == 0 /*STEP_FADE*/)
			{
				Lib.FillFade(g, this.fadeFrame_, 24);
				int num5 = 24 - this.fadeFrame_;
				if (0 < num5)
				{
					int num6 = 12;
					int num7 = -1;
					if (num6 < num5)
					{
						num7 = num5 - num6;
						num7 = Graph.Easing(255, 0, num6, num7, 80);
						Lib.SetAlpha(g, num7);
					}
					int width = MyFormBase.view_.GetGameWidth();
					int num8 = 17;
					g.SetColor(23, 101, 174);
					g.FillRect(0f, (float)((MyFormBase.view_.GetGameHeight() - num8) / 2), (float)width, (float)num8);
					int num9 = MyFormBase.view_.GetGameHeight() / 2;
					g.SetColor(255, 255, 255);
					g.DrawString(this.rally_.name_, (float)(width / 2), (float)num9, 34);
					int width2 = g.StringWidth(this.rally_.name_);
					MyFormBase.apdat_.DrawStateIcon(g, (width - width2) / 2 - 18, num9 - 8, 14);
					MyFormBase.apdat_.DrawStateIcon(g, width - (width - width2) / 2 + 1, num9 - 8, 14);
					if (num7 != -1)
					{
						Lib.ClearAlpha(g);
					}
				}
			}
			else if (this.processStep_ == 1/*STEP_COUNT_DOWN*/)
			{
				// Each StartEffect draws only after its wait has run out. Step 0 slides in from
				// the right edge to the centre, and steps 1 and 2 hold at the centre. Step 3
				// slides out to the left edge, except for the last effect, which stays centred and
				// fades out; nothing is drawn beyond step 3.
				for (int i = 0; i < this.startEffect_.Count; i++)
				{
					StartEffect startEffect = this.startEffect_[i];
					if (0 >= startEffect.wait_)
					{
						int num10 = 0;
						int num11 = 0;
						int gameWidth2 = MyFormBase.view_.GetGameWidth();
						bool flag = false;
						bool flag2 = false;
						if (startEffect.step_ == 0)
						{
							num10 = gameWidth2;
							num11 = gameWidth2 / 2;
						}
						else if (startEffect.step_ == 1 || startEffect.step_ == 2)
						{
							num10 = gameWidth2 / 2;
							num11 = gameWidth2 / 2;
							flag = true;
						}
						else if (startEffect.step_ == 3)
						{
							if (i == this.startEffect_.Count - 1)
							{
								num10 = gameWidth2 / 2;
								num11 = gameWidth2 / 2;
								flag = true;
								flag2 = true;
							}
							else
							{
								num10 = gameWidth2 / 2;
								num11 = 0;
							}
						}
						else
						{
							continue;
						}
						if (flag2)
						{
							int alpha = Graph.Easing(255, 0, 5, startEffect.frame_, 80);
							g.SetRenderMode(1, alpha, 255 - alpha);
						}
						int x2 = Graph.Easing(num10, num11, 5, startEffect.frame_, 80);
						// Frame id*2 is the held image, and frame id*2+1 is the sliding one.
						MyFormBase.apdat_.resRaceParts_.DrawSeb(g, (float)x2, (float)(MyFormBase.view_.GetGameHeight() / 2), 0, startEffect.id_ * 2 + ((!flag) ? 1 : 0), 0);
						if (flag2)
						{
							g.SetRenderMode();
						}
					}
				}
			}
			else if (this.processStep_ == 3/*STEP_FINISH_EFFECT*/)
			{
				// The finish sprite advances every 2 frames and holds on its last frame.
				int maxFrame = MyFormBase.apdat_.resRaceParts_.seb[8].GetMaxFrame();
				int num12 = this.frame_ / 2;
				if (maxFrame - 1 < num12)
				{
					num12 = maxFrame - 1;
				}
				MyFormBase.apdat_.resRaceParts_.DrawSeb(g, (float)(MyFormBase.view_.GetGameWidth() / 2), (float)(MyFormBase.view_.GetGameHeight() / 2), 8, num12, 0);
			}
			else if (this.processStep_ == 4/*STEP_RESULT*/)
			{
				this.DrawRaceResult(g);
			}
			else if (this.processStep_ == 5/*STEP_SPONSOR*/)
			{
				this.DrawSponsorResult(g, this.sponsorIndex_);
			}
			else if (this.processStep_ == 6/*STEP_EXP*/)
			{
				this.DrawExpResult(g);
			}
			else if (this.processStep_ == 7/*STEP_END_FADE*/)
			{
				Lib.FillFade(g, this.frame_, 10);
			}
		}
		
		/// <summary>
		/// Draws a time given in milliseconds, right-aligned at x, as minutes, seconds and
		/// hundredths; 83450 gives 1, 23 and 45. Seconds and hundredths are zero-padded, and
		/// minutes with their separator appear only when above 0. Negative times are shown as 0.
		/// </summary>
		public static void DrawTime(Graphics g, long time, float x, float y)
		{
			MyFormBase.apdat_.resCom_.DrawSeb(g, x - 1f - 16f - 5f, y, 63, 10, 0);
			if (time < 0L)
			{
				time = 0L;
			}
			int n = (int)(time % 1000L / 10L);
			int n2 = (int)(time / 1000L % 60L);
			int num = (int)(time / 60L / 1000L);
			MyFormBase.apdat_.DrawNumImage(g, 63, (n >= 10) ? string.Empty : "0", (long)n, string.Empty, x - 1f, y, 0, 4, null, 1f);
			if (0 < num)
			{
				MyFormBase.apdat_.resCom_.DrawSeb(g, x - 1f - 32f - 11f, y, 63, 10, 0);
			}
			MyFormBase.apdat_.DrawNumImage(g, 63, (n2 >= 10) ? string.Empty : "0", (long)n2, string.Empty, x - 1f - 16f - 6f, y, 0, 4, null, 1f);
			if (0 < num)
			{
				MyFormBase.apdat_.DrawNumImage(g, 63, string.Empty, (long)num, string.Empty, x - 1f - 32f - 12f, y, 0, 4, null, 1f);
			}
		}
		
		/// <summary>
		/// Centres a 217 by 132 panel and unrolls its background over 12 frames. It then slides in
		/// a header and up to five rank rows from x 217 to 45, each row starting 4 frames after the
		/// previous one.
		/// </summary>
		private void DrawRaceResult(Graphics g)
		{
			g.PushOrigin((MyFormBase.view_.GetGameWidth() - 217) / 2, (MyFormBase.view_.GetGameHeight() - 132) / 2, false);
			int[] sprite = MyFormBase.apdat_.resRaceParts_.seb[12].GetSprite(0, 0, null);
			float num = 0f;
			float num2 = 0f;
			float width = (float)sprite[4];
			float height = (float)Graph.Easing(0, sprite[5], 12, this.frame_, 80);
			g.PushClip(num, num2, width, height);
			MyFormBase.apdat_.resRaceParts_.DrawSeb(g, num, num2, 12, 0, 0);
			g.PopClip();
			for (int i = 0; i < 6; i++)
			{
				int num3 = this.frame_ - i * 4;
				if (i == 0)
				{
					sprite = MyFormBase.apdat_.resRaceParts_.seb[13].GetSprite(0, 0, null);
					num = 6f;
					num2 = -9f;
					width = (float)Graph.Easing(0, sprite[4], 12, num3, 80);
					height = (float)sprite[5];
					g.PushClip(num, num2, width, height);
					MyFormBase.apdat_.resRaceParts_.DrawSeb(g, num, num2, 13, 0, 0);
					g.SetColor(255, 255, 255);
					g.DrawString("Result Final", num + 11f, num2 + 4f);
					g.PopClip();
				}
				else if (i - 1 < this.ranks_.Count)
				{
					int num4 = i - 1;
					Racer racer = this.ranks_[num4];
					num = 6f;
					num2 = 12f;
					width = 205f;
					height = 114f;
					g.PushClip(num, num2, width, height);
					int num5 = Graph.Easing(217, 45, 12, num3, 80);
					int num6 = 12 + num4 * 22;
					MyFormBase.apdat_.resRaceParts_.DrawSeb(g, (float)num5, (float)num6, 11, i - 1, 0);
					Customer.DrawWearBody(g, num5 + 13, num6 + 15 + 3, 19, 1, racer.imgHead_, racer.equip_, racer.age_, racer.gender_, 0, 0, false, true, -1, -1);
					if (racer.IsPlayer())
					{
						MyFormBase.apdat_.resCom_.DrawSeb(g, (float)(num5 + 6), (float)num6, 80);
					}
					g.SetColor(AppData.COLOR_FONT_BLACK);
					g.DrawString(racer.GetName(), (float)(num5 + 24), (float)(num6 + 5));
					if (racer.goal_)
					{
						RaceForm.DrawTime(g, racer.time_, (float)(num5 + 163), (float)(num6 + 12));
						if (racer.IsPlayer())
						{
							// Blinks the record marker every 12 frames while the player's time
							// beats the stored clear time, or while no time is stored.
							if (this.rally_.clearTime_ < 0L || (long)racer.time_ < this.rally_.clearTime_)
							{
								if (this.loopCounter_ / 12 % 2 == 0)
								{
									MyFormBase.apdat_.resWindow_.DrawSeb(g, (float)(num5 + 163 - 18), (float)(num6 + 12 - 8 - 5), 80);
								}
							}
						}
					}
					else
					{
						g.SetColor(0, 0, 255);
						g.DrawStringBold(MyFormBase.LT("計測中"), (float)(num5 + 143), (float)(num6 + 11), Graphics.GetColorOfRGB(255, 255, 255), 2);
					}
					g.PopClip();
					// The place badge appears once the row's 12-frame slide has finished.
					if (12 < num3)
					{
						MyFormBase.apdat_.resRaceParts_.DrawSeb(g, 6f, (float)(12 + num4 * 22), 10, 0, 0);
						g.SetColor(AppData.COLOR_FONT_BLACK);
						g.DrawString((long)(i - 1 + 1), 22f, (float)(12 + num4 * 22 + 10), 34);
					}
				}
			}
			// After 72 frames the confirm prompt blinks, and touch area 4 is registered.
			if (72 < this.frame_)
			{
				if (this.frame_ / 12 % 2 == 0)
				{
					MyFormBase.apdat_.resCom_.DrawSeb(g, 200f, 132f, 4, 0, 0);
				}
				GameView.AddTouch(4);
			}
			g.PopOrigin();
		}
		
		/// <summary>
		/// Sponsor panel with the same layout as the result panel but a 9-frame opening. Rows show
		/// trick, viewing-rate and sponsor-item points, the place and multiplier, the total and the
		/// friendship value. Each row starts 3 frames after the previous one, and its value appears
		/// once its bar is full.
		/// </summary>
		private void DrawSponsorResult(Graphics g, int contractIndex)
		{
			g.PushOrigin((MyFormBase.view_.GetGameWidth() - 217) / 2, (MyFormBase.view_.GetGameHeight() - 132) / 2, false);
			int[] sprite = MyFormBase.apdat_.resRaceParts_.seb[12].GetSprite(0, 0, null);
			float num = 0f;
			float num2 = 0f;
			float width = (float)sprite[4];
			float height = (float)Graph.Easing(0, sprite[5], 9, this.frame_, 80);
			g.PushClip(num, num2, width, height);
			MyFormBase.apdat_.resRaceParts_.DrawSeb(g, num, num2, 12, 0, 0);
			g.PopClip();
			sprite = MyFormBase.apdat_.resRaceParts_.seb[13].GetSprite(0, 0, null);
			num = 6f;
			num2 = -9f;
			width = (float)Graph.Easing(0, sprite[4], 9, this.frame_, 80);
			height = (float)sprite[5];
			g.PushClip(num, num2, width, height);
			MyFormBase.apdat_.resRaceParts_.DrawSeb(g, num, num2, 13, 0, 0);
			g.SetColor(255, 255, 255);
			g.DrawString(MyFormBase.LT("ｽﾎﾟﾝｻｰ宣伝効果"), num + 11f, num2 + 4f);
			g.PopClip();
			Sponsor sponsor = MyFormBase.apdat_.player_.contractSponsor_[contractIndex];
			int num3 = this.GetAllPoint(contractIndex);
			string text = string.Empty;
			int skillValue = this.GetPlayer().GetSkillValue(3);
			// The skill bonus text is built only when skill 3 gives a positive bonus. The total
			// shown beside it excludes the bonus, while Update adds it to the points that are
			// granted.
			if (0 < skillValue)
			{
				int num4 = num3 * skillValue / 100;
				if (0 < num4)
				{
					text = MyFormBase.LT("", (long)num4);
				}
			}
			string[][] array = new string[][]
			{
				new string[]
				{
					MyFormBase.LT("トリックポイント"),
					this.GetPlayer().trickPoint_ + "pt"
				},
				new string[]
				{
					MyFormBase.LT("視聴率ポイント"),
					this.ViewingRatePoint() + "pt"
				},
				new string[]
				{
					MyFormBase.LT("スポンサーアイテム"),
					this.GetSponsorPoint(contractIndex) + "pt"
				},
				new string[]
				{
					MyFormBase.LT("順位倍率"),
					MyFormBase.LT("<0>位  <1>倍", this.GetPlayerRank() + "\t" + this.GetRankMul())
				},
				new string[]
				{
					MyFormBase.LT("合計"),
					num3 + "pt" + text
				},
				new string[]
				{
					MyFormBase.LT("友好度"),
					string.Empty + sponsor.friendship_
				}
			};
			int num5 = 3;
			int num6 = 13;
			int num7 = 210;
			int num8 = Graph.Easing(0, 114, 9, this.frame_, 80);
			MyFormBase.apdat_.DrawBox(g, num5, num6, num7, num8, false);
			g.PushClip((float)(num5 + 8), (float)num6, (float)(num7 - 16), (float)num8);
			g.SetColor(AppData.COLOR_FONT_BLACK);
			g.DrawString(sponsor.name_, (float)(num5 + num7 / 2), (float)(num6 + 4), 2);
			for (int i = 0; i < array.Length; i++)
			{
				int num9 = this.frame_ - i * 3;
				int num10 = num5 + 8;
				int num11 = num6 + 4 + 12 + 4 + 6 + i * 16;
				int num12 = Graph.Easing(0, num7 - 16, 9, num9, 80);
				int num13 = 6;
				if (0 < num12)
				{
					g.SetColor(223, 239, 255);
					g.FillRect((float)num10, (float)num11, (float)num12, (float)num13);
				}
				g.SetColor(AppData.COLOR_FONT_BLACK);
				g.DrawString(array[i][0], (float)(num10 + 4 - Graph.Easing(num7 - 8 - 4, 0, 9, num9, 80)), (float)(num11 - 6), 0);
				if (9 < num9)
				{
					g.DrawString(array[i][1], (float)(num10 + num12 - 4), (float)(num11 - 6), 4);
					if (i == array.Length - 1)
					{
						// The friendship meter is drawn on the last row.
						sponsor.DrawMater(g, num10 + num12 - 4 - 46 - 50, num11 - 6 + 2);
					}
				}
			}
			g.PopClip();
			// The prompt blinks under the same conditions that Update uses to accept confirm.
			bool flag = false;
			if (this.sponsorStep_ == 0)
			{
				if (36 < this.frame_)
				{
					flag = true;
				}
			}
			else if (this.sponsorStep_ == 1 && 20 < this.sponsorFrame_)
			{
				flag = true;
			}
			if (flag && this.frame_ / 12 % 2 == 0)
			{
				MyFormBase.apdat_.resCom_.DrawSeb(g, 206f, 126f, 12, 0, 0);
			}
			GameView.AddTouch(4);
			g.PopOrigin();
		}
		
		/// <summary>
		/// Experience panel with rows for earned points, place multiplier and total. It then shows
		/// one row per skill parameter with an icon, the level, a next-experience meter, a
		/// max-level mark and a blinking level-up mark. It reads lvo_ entries 0 to 2.
		/// </summary>
		private void DrawExpResult(Graphics g)
		{
			g.PushOrigin((MyFormBase.view_.GetGameWidth() - 217) / 2, (MyFormBase.view_.GetGameHeight() - 132) / 2, false);
			int[] sprite = MyFormBase.apdat_.resRaceParts_.seb[12].GetSprite(0, 0, null);
			float num = 0f;
			float num2 = 0f;
			float width = (float)sprite[4];
			float height = (float)Graph.Easing(0, sprite[5], 9, this.frame_, 80);
			g.PushClip(num, num2, width, height);
			MyFormBase.apdat_.resRaceParts_.DrawSeb(g, num, num2, 12, 0, 0);
			g.PopClip();
			sprite = MyFormBase.apdat_.resRaceParts_.seb[13].GetSprite(0, 0, null);
			num = 6f;
			num2 = -9f;
			width = (float)Graph.Easing(0, sprite[4], 9, this.frame_, 80);
			height = (float)sprite[5];
			g.PushClip(num, num2, width, height);
			MyFormBase.apdat_.resRaceParts_.DrawSeb(g, num, num2, 13, 0, 0);
			g.SetColor(255, 255, 255);
			g.DrawString(MyFormBase.LT("経験値獲得"), num + 11f, num2 + 4f);
			g.PopClip();
			int num3 = this.GetPlayer().trickPoint_;
			float expRankMul = this.GetExpRankMul();
			int num4 = (int)((float)num3 * expRankMul);
			LvupObject[] array = this.customer_.lvo_;
			string[][] array2 = new string[][]
			{
				new string[]
				{
					MyFormBase.LT("獲得経験値"),
					num3 + "pt"
				},
				new string[]
				{
					MyFormBase.LT("順位倍率"),
					MyFormBase.LT("<0>位  <1>倍", this.GetPlayerRank() + "\t" + expRankMul)
				},
				new string[]
				{
					MyFormBase.LT("合計"),
					num4 + "pt"
				},
				new string[]
				{
					Ski.PARAM_LIST[0],
					string.Empty + array[0].GetNextExp()
				},
				new string[]
				{
					Ski.PARAM_LIST[1],
					string.Empty + array[1].GetNextExp()
				},
				new string[]
				{
					Ski.PARAM_LIST[2],
					string.Empty + array[2].GetNextExp()
				}
			};
			int num5 = 3;
			int num6 = 13;
			int num7 = 210;
			int num8 = Graph.Easing(0, 114, 9, this.frame_, 80);
			MyFormBase.apdat_.DrawBox(g, num5, num6, num7, num8, false);
			g.PushClip((float)(num5 + 8), (float)num6, (float)(num7 - 16), (float)num8);
			g.SetColor(AppData.COLOR_FONT_BLACK);
			g.DrawString(this.customer_.name_, (float)(num5 + num7 / 2), (float)(num6 + 4), 2);
			for (int i = 0; i < array2.Length; i++)
			{
				int num9 = this.frame_ - i * 3;
				int num10 = num5 + 8;
				int num11 = num6 + 4 + 12 + 4 + 6 + i * 16;
				int num12 = Graph.Easing(0, num7 - 16, 9, num9, 80);
				int num13 = 6;
				if (0 < num12)
				{
					g.SetColor(223, 239, 255);
					g.FillRect((float)num10, (float)num11, (float)num12, (float)num13);
				}
				g.SetColor(AppData.COLOR_FONT_BLACK);
				// Rows from index 3 onward are parameter rows for lvo_[i - 3].
				if (0 <= i - 3)
				{
					int num14 = Graph.Easing(num7 - 8 - 4, 0, 9, num9, 80);
					g.DrawString(array2[i][0], (float)(num10 + 4 - num14 + 16), (float)(num11 - 6), 0);
					Customer.DrawParamIcon(g, i - 3, num10 + 4 - num14, num11 - 6);
					LvupObject lvupObject = this.customer_.lvo_[i - 3];
					int x = num10 + 4 - num14 + 16 + 48 + 6 - 32;
					int num15 = num11 - 6 - 2;
					MyFormBase.apdat_.resCom_.DrawSeb(g, (float)(x + 16), (float)(num15 + 4), 73);
					MyFormBase.apdat_.DrawNumImage(g, 15, (long)lvupObject.lv_, (float)(x + 16 + 16 + 12 + 4), (float)(num15 + 2), 0, 4, null, 1f);
				}
				else
				{
					g.DrawString(array2[i][0], (float)(num10 + 4 - Graph.Easing(num7 - 8 - 4, 0, 9, num9, 80)), (float)(num11 - 6), 0);
				}
				if (9 < num9)
				{
					if (0 <= i - 3)
					{
						LvupObject lvupObject2 = this.customer_.lvo_[i - 3];
						int x2 = num10 + num12 - 4 - 46 - 50;
						int x3 = num11 - 6 + 2;
						Lib.DrawMater(g, 44, (float)x2, (float)x3, lvupObject2.GetNextExpRatio(), null);
						if (lvupObject2.IsLvMax())
						{
							MyFormBase.apdat_.resCom_.DrawSeb(g, (float)(x2 + 10), (float)x3, 7, 0, 0);
						}
						g.DrawString(array2[i][1], (float)(num10 + num12 - 4), (float)(num11 - 6), 4);
						int num16 = this.lvupEffect_[i - 3];
						if (0 <= num16 && this.loopCounter_ / 12 % 2 == 0)
						{
							MyFormBase.apdat_.resCom_.DrawSeb(g, (float)(x2 + 6), (float)(x3 - 4), 76, 0, 0);
						}
					}
					else
					{
						g.DrawString(array2[i][1], (float)(num10 + num12 - 4), (float)(num11 - 6), 4);
					}
				}
			}
			g.PopClip();
			bool flag = false;
			if (this.sponsorStep_ == 0)
			{
				if (36 < this.frame_)
				{
					flag = true;
				}
			}
			else if (this.sponsorStep_ == 1 && 20 < this.sponsorFrame_)
			{
				flag = true;
			}
			if (flag && this.frame_ / 12 % 2 == 0)
			{
				MyFormBase.apdat_.resCom_.DrawSeb(g, 206f, 126f, 12, 0, 0);
			}
			GameView.AddTouch(4);
			g.PopOrigin();
		}
		
		/// <summary>
		/// Draws the shadow first, one pixel to the right, then the text on top of it.
		/// </summary>
		private void DrawShadowString(Graphics g, String text, float x, float y, int anchor = 1)
		{
			g.SetColor(166, 147, 124);
			g.DrawString(text, x + 1f, y, anchor);
			g.SetColor(AppData.COLOR_FONT_BLACK);
			g.DrawString(text, x, y, anchor);
		}
		
		/// <summary>
		/// Draws the course bar with a progress marker at the bar width times ProgressRatio. It
		/// adds a mark for every chip with model id 11 on course 0, placed by its column between
		/// start and goal. The /100 treats Lib.GetRatio's result as a percentage, so a column
		/// offset of 30 out of 120 on a 100-wide bar lands at 25.
		/// </summary>
		private void DrawMiniCourse(Graphics g, int px, int py)
		{
			Racer player = this.GetPlayer();
			int num = MyFormBase.apdat_.resRaceParts_.seb[3].GetSprite(0, 2, null)[4];
			MyFormBase.apdat_.resRaceParts_.DrawSeb(g, (float)px, (float)py, 3, 0, 0);
			num = (int)((float)num * player.ProgressRatio());
			MyFormBase.apdat_.resRaceParts_.DrawSeb(g, (float)(px + num), (float)py, 3, 0, 1);
			num = MyFormBase.apdat_.resRaceParts_.seb[3].GetSprite(0, 2, null)[4];
			for (int i = 0; i < this.map_.courseList_[0].Count; i++)
			{
				RaceChipModel model = this.map_.courseList_[0][i].GetModel();
				if (model != null)
				{
					if (model.id_ == 11)
					{
						int num2 = this.map_.courseList_[0][i].ax_ - this.map_.startAX_;
						int num3 = this.map_.goalAX_ - this.map_.startAX_;
						int num4 = num * Lib.GetRatio((long)num2, (long)num3) / 100;
						MyFormBase.apdat_.resRaceParts_.DrawSeb(g, (float)(px + num4), (float)py, 9, 0, 0);
					}
				}
			}
		}
		
		/// <summary>
		/// Draws the bottom action strip as a white gradient of 24 two-pixel bands, going from
		/// alpha 255 at the bottom to 32 at the top. On it go the dash button, then one button per
		/// item slot 48 pixels apart, then any dash refills in flight.
		/// </summary>
		private void DrawActionBox(Graphics g, int ofsY)
		{
			int sideSoftWidth = MyFormBase.view_.GetSideSoftWidth(false);
			int num = MyFormBase.view_.GetGameWidth() - sideSoftWidth * 2;
			g.PushOrigin(sideSoftWidth, ofsY, false);
			for (int i = 0; i < 48; i += 2)
			{
				g.SetColor(255, 255, 255, Graph.Easing(255, 32, 48, i, 80));
				g.FillRect(0f, (float)(48 - i), (float)num, 2f);
			}
			Racer player = this.GetPlayer();
			int num2 = MyFormBase.apdat_.resRaceParts_.seb[3].GetSprite(0, 2, null)[4];
			int num3 = num - num2 - 2;
			int num4 = -7;
			int num5 = 216;
			int num6 = (num - 216) / 2;
			// Each button passes MyFormBase.Click the KEY_LIST id of its slot. Item slot i uses
			// KEY_LIST[i + 1], so items_ must have no more than three slots.
			this.button_.Draw(g, (float)num6, 4f, MyFormBase.Click(KEY_LIST[0][0], 1, 1), new int[2]);
			num6 += 85;
			for (int i = 0; i < this.items_.Count; i++)
			{
				this.button_.Draw(g, (float)num6, 9f, MyFormBase.Click(KEY_LIST[i + 1][0], 1, 1), new int[]
				{
					1,
					i
				});
				num6 += 48;
			}
			for (int j = 0; j < this.dashHeal_.Count; j++)
			{
				int[] array = this.dashHeal_[j];
				int sx = num - 216 + 85 + array[1] * 48 + 17;
				int sy = 9;
				int ex = (num - 216) / 2 + 32;
				int ey = 18;
				if (array[3] == 0)
				{
					// A refill in flight moves on a curve whose control point is 80 pixels above
					// the midpoint. The curve parameter grows by 409 per frame and is capped at
					// 4096, which it reaches on the 11th frame.
					int num7 = 409 * array[2];
					if (4096 < num7)
					{
						num7 = 4096;
					}
					int[] array2 = Graph.Bezier(sx, sy, sx + (ex - sx) / 2, sy + (ey - sy) / 2 - 80, ex, ey, num7, null);
					Lib.DrawSignNum(g, array[0], array2[0], array2[1], 2, 38, 14);
				}
				else if (array[3] == 1)
				{
					MyFormBase.apdat_.DrawEffect(g, (float)ex, (float)ey, 5, array[2]);
					Lib.DrawSignNum(g, array[0], ex, ey, 2, 38, 14);
				}
			}
			g.PopOrigin();
		}
		
		/// <summary>
		/// Drops the map and disposes resRace_. resRaceParts_ stays loaded until the next Init
		/// replaces it.
		/// </summary>
		public override bool Finish()
		{
			base.Finish();
			this.map_ = null;
			if (MyFormBase.apdat_.resRace_ != null)
			{
				MyFormBase.apdat_.resRace_.Dispose();
			}
			MyFormBase.apdat_.resRace_ = null;
			return true;
		}
		
		public override MapBase GetCurrentMap()
		{
			return this.map_;
		}
		
		/// <summary>
		/// The offscreen is sized for the smallest scale; for example, a 480-wide view with a scale
		/// minimum of 50 gives 961 pixels.
		/// </summary>
		public override void ScreenLayout(out int width, out int height, out Image.Format format, out Image.Filter filterMode)
		{
			width = MyFormBase.view_.GetGameWidth() * 100 / this.GetScaleMin() + 1;
			height = MyFormBase.view_.GetGameHeight() * 100 / this.GetScaleMin() + 1;
			format = Image.Format.ARGB32;
			filterMode = Image.Filter.Point;
		}
		
		/// <summary>
		/// The offscreen's static layer is the map's own off-screen drawing.
		/// </summary>
		public override bool StaticRender(Graphics g, Offscreen offscreen)
		{
			MapBase currentMap = this.GetCurrentMap();
			currentMap.DrawOffScreen(g, 0, 0, 0, 0, 0, 0);
			return true;
		}
		
		/// <summary>
		/// Fills the offscreen. The camera offset shifts the map and the racers, which are z-sorted
		/// together, and during the fade and countdown a marker floats 40 pixels above the player.
		/// VIEW_W and VIEW_H are switched to this form's size and restored in the finally block, so
		/// Draw's values survive even if drawing throws.
		/// </summary>
		public override bool RenderScreen(Graphics g, Offscreen offscreen)
		{
			MapBase currentMap = this.GetCurrentMap();
			int num = MapFormBase.VIEW_X - this.camX_;
			int num2 = MapFormBase.VIEW_Y - this.camY_;
			bool flag = MyFormBase.apdat_.CheckQuality();
			int vIEW_W = MapFormBase.VIEW_W;
			int vIEW_H = MapFormBase.VIEW_H;
			try
			{
				MapFormBase.VIEW_W = this.GetGameWidth();
				MapFormBase.VIEW_H = this.GetGameHeight();
				g.SetColor(0, 0, 0);
				g.FillRect((float)MapFormBase.VIEW_X, (float)MapFormBase.VIEW_Y, (float)MapFormBase.VIEW_W, (float)MapFormBase.VIEW_H);
				currentMap.SetDrawArea(MapFormBase.VIEW_X, MapFormBase.VIEW_Y, MapFormBase.VIEW_W, MapFormBase.VIEW_H, -(MapFormBase.VIEW_X - this.camX_), -(MapFormBase.VIEW_Y - this.camY_), this.GetScale());
				offscreen.SetStaticsTransform(num, num2, 0, 1f, 1f);
				// Statics are re-rendered only when resetOffscreen_ is set.
				if (this.resetOffscreen_)
				{
					offscreen.RenderStatics();
				}
				MyFormBase.apdat_.ClearZSortObjects();
				currentMap.RegistZSort(num, num2);
				for (int i = 0; i < this.racer_.Count; i++)
				{
					this.racer_[i].RegistZSort(num, num2);
				}
				MyFormBase.apdat_.Zsort(0);
				MyFormBase.apdat_.DrawZSortObjects(g, 0, -1, false, 0, 0);
				if (this.processStep_ == 0/*STEP_FADE*/ || this.processStep_ == 1/*STEP_COUNT_DOWN*/)
				{
					Racer player = this.GetPlayer();
					MyFormBase.apdat_.resRaceParts_.DrawSeb(g, (float)player.x_ + (float)num, (float)player.y_ + (float)num2 - 40f, 16, 0, 0);
				}
				this.snows_.Draw(g);
			}
			finally
			{
				MapFormBase.VIEW_W = vIEW_W;
				MapFormBase.VIEW_H = vIEW_H;
			}
			return true;
		}
		
		/// <summary>
		/// Starts a camera drag with no recorded points and zero speed.
		/// </summary>
		public void InitTouchInfo(int x, int y)
		{
			this.touchCameraPoint_.RemoveAllElements();
			this.touchCameraSpeed_.Set(0f, 0f, 0f);
			this.touchDragCamera_ = true;
		}
		
		/// <summary>
		/// Only the upper 16 bits of type are used. A type with none of those bits set returns 0
		/// instead of reaching the base form.
		/// </summary>
		public override int GetTouchValue(int type, int index)
		{
			type = (int)((long)type & 4294901760L);//0xffff0000
			if (type == 0)
			{
				return 0;
			}
			return base.GetTouchValue(type, index);
		}
		
		/// <summary>
		/// Applies the same masking, so types with no upper bits set are ignored. Exceptions thrown
		/// by the base are swallowed and logged only when Config.DEBUG is set.
		/// </summary>
		public override void SetTouchValue(int type, int value)
		{
			type = (int)((long)type & 4294901760L);//0xffff0000
			if (type == 0)
			{
				return;
			}
			int num = type;
			try
			{
				base.SetTouchValue(type, value);
			}
			catch (Exception ex)
			{
				if (Config.DEBUG)
				{
					Log.Info(ex);
				}
			}
		}
		
		/// <summary>
		/// Component 17 is the camera surface: its events are handled here and return false. Events
		/// from any other component return true.
		/// </summary>
		public override bool OnTouchEvent(TouchEvent e)
		{
			if (e.component.id == 17)
			{
				this.OnTouchCamera(e.type, e.component.value, e);
				return false;
			}
			return true;
		}
		
		/// <summary>
		/// A pinch (type 12) accumulates in pinchScaleValue_, clamped between the scale minimum and
		/// the scale maximum plus PINCH_SACLE_PADDING. Values above 100 lose the padding, floored
		/// at 100, which leaves a dead zone where the scale stays at 100. With a padding of 20, 110
		/// maps to 100 and 130 maps to 110.
		/// </summary>
		public void OnTouchCamera(int type, int v, TouchEvent e)
		{
			TouchComponent component = e.component;
			if (type == 12)
			{
				this.pinchScaleValue_ = AppData.Clamp(this.pinchScaleValue_ + (int)e.pinch, this.GetScaleMin(), this.GetScaleMax() + MapFormBase.PINCH_SACLE_PADDING);
				int num = this.pinchScaleValue_;
				if (100 < num)
				{
					num = AppData.ClampMin(num - MapFormBase.PINCH_SACLE_PADDING, 100);
				}
				this.SetScale(num);
			}
		}
		
		/// <summary>
		/// The dash button is active and lit while dashes remain. Empty or used item slots stay
		/// active but unlit. Other slots are active when UseItemCheck allows the item, and light is
		/// left as it was passed in.
		/// </summary>
		private void UpdateButtonActive(ref bool active, ref bool light, object obj)
		{
			int[] array = (int[])obj;
			int num = array[0];
			int num2 = array[1];
			if (num == 0)
			{
				active = (0 < this.dashNum_);
				light = active;
			}
			else if (num == 1)
			{
				int num3 = this.items_[num2][0];
				int num4 = this.items_[num2][1];
				if (num3 == -1 || num4 == 0)
				{
					active = true;
					light = false;
				}
				else
				{
					RallyItem item = MyFormBase.apdat_.rallyItemList_[num3];
					active = this.UseItemCheck(item);
				}
			}
		}
		
		/// <summary>
		/// Represents one countdown sign. It waits 15 frames per id, then counts 5 frames per step,
		/// and Update reports it done once step_ passes 3.
		/// </summary>
		private class StartEffect
		{
			public const int WAIT = 5;
			
			public int id_;
			
			public int step_;
			
			public int frame_;
			
			public int wait_;
			
			public StartEffect(int id)
			{
				this.id_ = id;
				// The waits are 0, 15, 30 and 45 for ids 0 to 3.
				this.wait_ = 5 * id * 3;
			}
			
			/// <summary>
			/// wait_ keeps decreasing past 0, and Draw treats any value of 0 or less as started. Id
			/// 0 finishes on its 20th update and id 3 on its 64th, which ends the countdown.
			/// </summary>
			public bool Update()
			{
				this.wait_--;
				if (0 < this.wait_)
				{
					return false;
				}
				this.frame_ = (this.frame_ + 1) % 5;
				if (this.frame_ == 0)
				{
					this.step_++;
				}
				return 3 < this.step_;
			}
		}
	}
}
