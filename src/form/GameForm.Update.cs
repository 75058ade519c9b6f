/*
 * Runs the game screen's per-frame logic and its drawing. _update advances one frame: it bails out
 * while a dialog is open or another form is on top, advances effects, runs one queued popup per
 * frame on the first sub-frame, then runs events, map, humans and time progress. On the first
 * sub-frame only it calls Key, which turns touch and cursor input into state changes, focus and
 * camera pursuit, harvesting and build commands. Draw wraps _draw, which registers touch regions,
 * draws the top bar and map, then layers popups, alerts, worker rows, the build panel, weather and
 * the capture button.
 */
using System;

using bririlin.unity.ui;
using main;
using surface;
using java.lang;
using java.util;
using ext.util;
using game;
using game.map;
using bririlin.unity;
using bririlin.unity.surface;

namespace form
{
	
	public partial class GameForm : MapFormBase
	{
		/// <summary>
		/// Returns true when the frame completed or a dialog is open, and false when another form
		/// took over or an event consumed the frame. frameCount 0 marks the first sub-frame of a
		/// tick; popups, input and soft labels run only then, while later sub-frames only simulate.
		/// </summary>
		private bool _update(int frameCount, bool normalFrame)
		{
			errLine_ = 1;
			errLine_ = 2;
			if (dialog_ != null)
			{
				return true;
			}
			// On later sub-frames, stop simulating once another form is on top; frameCount 0 skips
			// this check.
			if (frameCount > 0 && formMan_.GetTopForm() != this)
			{
				return false;
			}
			errLine_ = 5;
			int hour = apdat_.save_.ints[3] / 3600;
			// The modulo keeps the counter from overflowing into negative values.
			frame_ = (frame_ + 1) % System.Int32.MaxValue;
			errLine_ = 6;
			apdat_.UpdataEffect();
			if (frameCount == 0)
			{
				apdat_.eventList_[0].ExeEvent(- 99, 0, string.Empty);
				if (state_ != STATE_CAPTURE)
				{
					apdat_.UpdataPopup(true);
				}
				// Only one popup source advances per frame, in priority order, so a later popup
				// waits until every earlier one is gone.
				if (IsMainState())
				{
					if (apdat_.player_.ProWairoTicketInfo())
					{
					}
					else if (apdat_.player_.ProMenuOpen())
					{
					}
					else if (apdat_.player_.ProSponsorSupport())
					{
					}
					else if (apdat_.frmGame_.pisteScoreEffect_ != null)
					{
						int[] effect = apdat_.frmGame_.pisteScoreEffect_;
						// Two phases of 41 frames each: effect[1] counts 1..41, and at 41 it
						// resets to 0 and the phase steps. After 82 frames effect[0] is 2, and the
						// next frame clears the effect.
						if (effect[0] == 0 || effect[0] == 1)
						{
							effect[1]++;
							if (40 < effect[1])
							{
								effect[1] = 0;
								effect[0]++;
							}
						}
						else
						{
							apdat_.frmGame_.pisteScoreEffect_ = null;
						}
					}
					else if (apdat_.player_.monthlyReport_ != null)
					{
						apdat_.player_.ProMonthlyReport();
					}
					else if (0 < apdat_.player_.achievePopup_.Count)
					{
						int[] data = apdat_.player_.achievePopup_[0];
						// Same scheme with 61 frames per step: data[1] goes 0, 1, 2, and at 2 the
						// head entry is removed so the next achievement is shown.
						if (data[1] < 2)
						{
							data[2]++;
							if (60 < data[2])
							{
								data[2] = 0;
								data[1]++;
							}
						}
						else
						{
							int[] prize = apdat_.achieveList_[data[0]].prize_;
							apdat_.player_.achievePopup_.RemoveAt(0);
						}
					}
					else
					{
						apdat_.UpdateGetPopup();
					}
				}
			}
			((Map) apdat_.player_.GetCurrentMap()).ProScoreEffect();
			if (IsMainState())
			{
				Lib.BeginSample("event");
				// A running event consumes the rest of the frame; map, human and progress updates
				// wait until it finishes.
				if (apdat_.ExeEvent(GetId()))
				{
					return false;
				}
				Lib.EndSample();
				Lib.BeginSample("map");
				apdat_.player_.MapFrame(frameCount);
				Lib.EndSample();
				Lib.BeginSample("human");
				{
					for (int j = 0; j < apdat_.humans_.Length; j++)
					{
						Vector<HumanBase> humanList = apdat_.humans_[j];
						{
							// All humans get Control before any gets Update, so each Update sees
							// every human's control step for this frame.
							for (int i2 = humanList.Size() - 1; 0 <= i2; i2--)
							{
								HumanBase human = humanList.ElementAt(i2);
								human.Control(i2);
							}
							// Walking backwards lets RemoveElementAt(i) drop a finished human
							// without shifting the indices still to be visited.
							for (int i = humanList.Size() - 1; 0 <= i; i--)
							{
								HumanBase human = humanList.ElementAt(i);
								if (!human.Update(i))
								{
									human = null;
									humanList.RemoveElementAt(i);
								}
								else
								{
									human.RecordPosition();
								}
							}
						}
					}
				}
				Lib.EndSample();
				int lastProgressNo = 19;
				Lib.BeginSample("progress");
				ProgressTime(lastProgressNo, frameCount);
				Lib.EndSample();
				// Progress can push a form such as a report; when that happens the frame is
				// reported as not completed.
				if (!apdat_.IsTopForm(this))
				{
					return false;
				}
			}
			else if (IsBuildState())
			{
				if (buildEffectWait_ > 0)
				{
					buildEffectWait_--;
				}
			}
			bool mouse1Pulse = true;
			if (frameCount == 0)
			{
				mouse1Pulse = Key();
				SetStateSoftLabel();
			}
			return true;
		}
		
		public bool Key()
		{
			// diffKeyTime_ is the gap since the previous Key call in milliseconds, clamped to
			// 0..1000 so a long pause counts as at most one second.
			long now = JSystem.CurrentTimeMillis();
			diffKeyTime_ = AppData.Clamp(now - lastKeyTime_, 0, 1000);
			lastKeyTime_ = now;
			if (IsMainState())
			{
				if (canvas_.CheckKeyPulse(2) || canvas_.CheckKeyPulse(4))
				{
					// Toggles between the normal state 0 and the mini-map state 9.
					ChangeState(state_ == 0?9:0);
				}
			}
			if (state_ == 9)
			{
				UpdateMiniMapInfo();
				if (apdat_.IsPushSoftLabel(3) || canvas_.CheckKeyPulse(1048576))
				{
					ChangeState(0);
					return true;
				}
			}
			else if (state_ == 0)
			{
				int[] drugPos = GetDrugPos();
				int cursorX = drugPos[0];
				int cursorY = drugPos[1];
				bool mouse1Pulse = canvas_.CheckKeyPulse(1048576);
				bool updateCursor = MoveCursor();
				if (updateCursor)
				{
					focus_ = null;
					cameraMode_ = CAMERA_MODE_NORMAL;
				}
				// The build panel targets the focused object if any, otherwise the chip under the
				// cursor. A click type of 6 keeps the panel open and only resets the click; any
				// other handled click closes it and ends this input pass.
				if (buildCommand_ != null)
				{
					object obj = null;
					if (focus_ != null)
					{
						obj = focus_;
					}
					else
					{
						obj = (MapChip) GetCursorChip();
					}
					if (buildCommand_.Update(obj))
					{
						if (buildCommand_.clickButtonType_ != 6)
						{
							buildCommand_ = null;
							return true;
						}
						buildCommand_.clickButtonType_ = - 1;
					}
				}
				// While a drag is in progress, focus and camera pursuit are left as they are.
				if (drugPos_ != null || drugEndPos_ != null)
				{
				}
				else
				{
					// フォーカスのロック
					bool focusLock = false;
					// A focused lift stays locked only while one of the current map's lift sets
					// still holds it; any other focus stays only if it allows locking, is on the
					// current map and is still in one of the human lists.
					if ((focus_ is LiftSet.Lift))
					{
						Map currentMap = ((Map) apdat_.player_.GetCurrentMap());
						for (int i = 0; i < currentMap.liftSet_.Count && !focusLock; i++)
						{
							var ls = currentMap.liftSet_[i];
							if (ls.lift_.Contains((LiftSet.Lift) focus_))
							{
								focusLock = true;
								break;
							}
						}
					}
					else if (focus_ != null && focus_.FocusLock() && focus_.map_ == GetCurrentMap())
					{
						for (int i = 0; i < apdat_.humans_.Length && !focusLock; i++)
						{
							if (apdat_.humans_[i].IndexOf(focus_) != - 1)
							{
								focusLock = true;
							}
						}
					}
					if (! focusLock)
					{
						focus_ = null;
						cameraMode_ = CAMERA_MODE_NORMAL;
					}
					// 新規にフォーカス
					if (focus_ == null && 0 < cursorHideWait_)
					{
						int w = 20;
						int h = 30;
						for (int i = 0; i < apdat_.humans_.Length && focus_ == null; i++)
						{
							for (int j = 0; j < apdat_.humans_[i].Size() && focus_ == null; j++)
							{
								HumanBase human = apdat_.humans_[i].ElementAt(j);
								int[] drawPos = human.GetDrawPos();
								int x = drawPos[0] - w / 2;
								int y = drawPos[1] - human.GetHeight()[0] - h;
								bool flag0 = (x < cursorX && cursorX < x + w && y < cursorY && cursorY < y + h);
								bool flag1 = (human is HumanCustomer) && ((HumanCustomer) human).liftState_ == 3;
								if ((flag0) && human.FocusLock())
								{
									focus_ = human;
									// This break leaves only the inner loop; the outer loop stops
									// through its focus_ == null condition.
									break;
								}
							}
						}
						// Lifts are tried only when no human was hit, using the same hit box.
						if (focus_ == null)
						{
							Map currentMap = ((Map) apdat_.player_.GetCurrentMap());
							for (int i = 0; i < currentMap.liftSet_.Count && focus_ == null; i++)
							{
								var ls = currentMap.liftSet_[i];
								for (int j = 0; j < ls.lift_.Count; j++)
								{
									LiftSet.Lift lift = ls.lift_[j];
									int[] drawPos = lift.GetDrawPos();
									int x = drawPos[0] - w / 2;
									int y = drawPos[1] - lift.GetHeight()[0] - h;
									if (x < cursorX && cursorX < x + w && y < cursorY && cursorY < y + h)
									{
										focus_ = lift;
										break;
									}
								}
							}
						}
					}
					// カメラレンズをドラッグする
					if (cameraMode_ == CAMERA_MODE_PURSUIT)
					{
						if (focus_ != null)
						{
							// The camera eases toward the focus. When the squared distance is over
							// 64, the cursor moves halfway, e.g. an offset of (20, 0) gives 400
							// and moves 10; otherwise it snaps onto the target.
							if (!mouse1Pulse)
							{
								int[] fromPos = GetDrugPos();
								int[] humanPos = focus_.GetDrawPos();
								int diffX = humanPos[0] - fromPos[0];
								int diffY = humanPos[1] - focus_.GetHeight()[0] - fromPos[1];
								int dist = diffX * diffX + diffY * diffY;
								if (64 < dist)
								{
									DirectSetCursor(fromPos[0] + diffX / 2, fromPos[1] + diffY / 2);
								}
								else
								{
									DirectSetCursor(humanPos[0], humanPos[1] - focus_.GetHeight()[0]);
								}
								fromPos = GetDrugPos();
								SetCursor(fromPos[0], fromPos[1]);
							}
						}
						else
						{
							cameraMode_ = CAMERA_MODE_NORMAL;
						}
					}
				}
				if (mouse1Pulse)
				{
					if (focus_ != null)
					{
						// The first click on a focus starts pursuit and pans the camera to it. A
						// click while already pursuing opens the customer detail form, but only
						// for customers whose school_ is null.
						if (cameraMode_ == CAMERA_MODE_NORMAL)
						{
							cameraMode_ = CAMERA_MODE_PURSUIT;
							int[] drawPos = focus_.GetDrawPos();
							AddCommandCamera(drawPos[0], drawPos[1], 5, true);
						}
						else if (cameraMode_ == CAMERA_MODE_PURSUIT)
						{
							drugEndPos_ = null;
							drugPos_ = null;
							if ((focus_ is HumanCustomer) && ((HumanCustomer) focus_).school_ == null)
							{
								return Push(SubForm.CreateCustomerDetail((HumanCustomer) focus_));
							}
						}
					}
					else
					{
						ChipBase cb = GetCursorChip();
						if (!((cb is MapChip)))
						{
							return true;
						}
						MapChip mc = (MapChip) cb;
						// Harvest collection comes first: stored output of a building is moved
						// into harvestList_, an effect is spawned above the building's first area
						// chip, and the building's stored amount is zeroed.
						if ((mc.building_ is Building) && buildCommand_ == null)
						{
							Building building = (Building) mc.building_;
							int[] harvest = building.GetFirstHarvest();
							if (harvest != null)
							{
								apdat_.harvestList_[harvest[0]].Add(harvest[2]);
								int x = building.areaChips_[0][0].x_ + Map.STEP_X - 4;
								int y = building.areaChips_[0][0].y_ + Map.STEP_Y - 20 - 16 - 4 - 4;
								apdat_.AddHarvestGetEffect(x, y, harvest[0], harvest[2]);
								harvest[2] = 0;
								apdat_.AddPopup(LT("施設から資源を回収しました"), null);
								return true;
							}
						}
						// A click on the object the open panel already targets opens the info form
						// for a building or a destructible lift node; otherwise the click is
						// ignored.
						if (buildCommand_ != null && buildCommand_.CheckObject(mc))
						{
							if ((mc.building_ is Building))
							{
								buildCommand_ = null;
								return Push(SubForm.CreateMapChipInfo(mc));
							}
							else if ((mc.building_ is LiftSet.Node) && ((LiftSet.Node) mc.building_).IsDestruct())
							{
								buildCommand_ = null;
								return Push(SubForm.CreateLiftInfo(mc));
							}
							return true;
						}
						// Otherwise a fresh panel is built for the chip. If Init fails it is
						// dropped, and for develop-area or harvest chips the camera also moves to
						// the chip.
						buildCommand_ = new BuildCommand(this);
						if (!buildCommand_.Init(mc))
						{
							buildCommand_ = null;
						}
						else
						{
							if (mc.GetDevelopArea() != null || mc.IsHarvestChip(false))
							{
								AddCommandMoveToChip(mc);
								return true;
							}
						}
					}
				}
			}
			else if (state_ == 1 || state_ == 3 || state_ == 2 || state_ == 4 || state_ == 6 || state_ == 7 || state_ == STATE_DEVELOP_RESERVE)
			{
				ProcessBuild();
			}
			else if (state_ == 5)
			{
				MoveCursor();
			}
			else if (state_ == STATE_CAPTURE)
			{
				ProCapture();
			}
			return true;
		}
		
		/// <summary>
		/// Refreshes the current map's chip view and map info, then reapplies the cursor and scale
		/// through their setters and rebuilds the offscreen. flag is passed through to
		/// UpdataMapInfo.
		/// </summary>
		public void MapChangeUpdate(bool flag = false)
		{
			MapBase mapBase = GetCurrentMap();
			mapBase.UpdateMapChipView(false);
			apdat_.player_.UpdataMapInfo(flag, true);
			int[] cursor = GetCursor();
			SetCursor(cursor[0], cursor[1]);
			SetScale(GetScale());
			ResetOffscreen();
		}
		
		public void UpdateOffscreenTopBar(Graphics g, bool offscreen = false)
		{
			ext.util.Lib.DrawWide(g, apdat_.resGame_, 2, 0, 0, view_.GetGameWidth());
			apdat_.resCom_.DrawSeb(g, 2, 4, 41, apdat_.GetSeason(apdat_.save_.ints[2]));
			// addX moves the two currency counters right; the second counter and its icon sit 34
			// pixels after the first.
			int addX = 10;

			// エキノコイン
			apdat_.DrawNumImage(g, 59, apdat_.save_.ints[1], 34 + addX, 5, 0, 4);
			apdat_.resCom_.DrawSeb(g, 36 + addX, 7, 59, 10);
			// 冒険家ポイント
			apdat_.DrawNumImage(g, 59, apdat_.save_.ints[2], 34 + addX + 34, 5, 0, 4);
			apdat_.resCom_.DrawSeb(g, 36 + addX + 34, 7, 59, 11);
			
			// save_.ints[3] holds the time, divided by 3600 for hours and taken mod 3600 and
			// divided by 60 for minutes. Minutes are rounded down to tens, e.g. 45300 gives hour
			// 12 and minute 30, drawn as two zero-padded digits.
			int timeHour = apdat_.save_.ints[3] / 3600;
			int timeMin = apdat_.save_.ints[3] % 3600 / 60;
			timeMin = timeMin / 10 * 10;
			int add = 2;
			add--;
			apdat_.DrawNumImage(g, 58, timeHour, 104 + add + 1, 8, - 1, 4);
			apdat_.resCom_.DrawSeb(g, 104 + add + 2, 9, 58, 10);
			apdat_.DrawNumImage(g, 58, bririlin.unity.util.StringUtil.FormatString(string.Empty + timeMin, 2, '0'), 124 + add + 2, 8, - 1, 4);
			
			int addM = 240;
			// 残高
			int xM = view_.GetGameWidth() - addM;
			
			// The balance is drawn in red when it is negative.
			g.SetColor(apdat_.player_.GetMoney() >= 0?AppData.COLOR_FONT_BLACK:Graphics.GetColorOfRGB(255, 0, 0));
			g.DrawString(LT("<0>Ｇ", AppData.CommaSeparate(apdat_.player_.GetMoney())), 233 + xM, 7, 4);
		}
		
		public int[][] UpdateOffscreen()
		{
			return updateOffscreen_tmp;
		}
		
		/// <summary>
		/// The map view starts 25 pixels down, below the top bar, and fills the rest of the game
		/// area.
		/// </summary>
		public void SetView()
		{
			VIEW_X = 0;
			VIEW_Y = 25;
			VIEW_W = view_.GetGameWidth() - VIEW_X;
			VIEW_H = view_.GetGameHeight() - VIEW_Y;
		}
		
		/// <summary>
		/// drawTime_ first stores the start time and ends as the duration of this call. The fade
		/// overlay is skipped when IsNoDraw returns early, and it is drawn after _draw so it covers
		/// everything.
		/// </summary>
		public override void Draw(Graphics g)
		{
			base.Draw(g);
			drawTime_ = JSystem.CurrentTimeMillis();
			if (IsNoDraw())
			{
				return;
			}
			try
			{
				_draw(g);
			}
			catch (System.Exception e)
			{
				// errLine_ is logged only when printing is enabled, and the exception is rethrown
				// either way. The finally block sets BalloonData.ENABLE back to true even when
				// drawing fails.
				if (bririlin.common.cfg.Config.PRINT)
				{
					ext.util.Lib.Log("errLine=" + errLine_);
				}
				throw e;
			}
			finally
			{
				data.BalloonData.ENABLE = true;
			}
			if (fadeType_ != FADE_NONE)
			{
				int alpha = 0;
				if (fadeType_ == FADE_OUT)
				{
					// Fade-out eases alpha from 0 to 255 over FADE_MAX_FRAME frames and fade-in
					// from 255 to 0. Black is blended with that alpha and skipped entirely at 0.
					alpha = bririlin.unity.graph.Graph.Easing(0, 255, FADE_MAX_FRAME, fadeFrame_, 0);
				}
				else
				{
					alpha = bririlin.unity.graph.Graph.Easing(255, 0, FADE_MAX_FRAME, fadeFrame_, 0);
				}
				if (alpha != 0)
				{
					g.SetRenderMode(1, alpha, 255 - alpha);
					g.SetColor(0, 0, 0);
					g.FillRect(0, 0, view_.GetGameWidth(), view_.GetGameHeight());
					g.SetRenderMode();
				}
			}
			drawTime_ = JSystem.CurrentTimeMillis() - drawTime_;
		}
		
		public void _draw(Graphics g)
		{
			// The view size is recomputed each frame, so a resized game area takes effect without
			// calling SetView again.
			VIEW_W = view_.GetGameWidth() - VIEW_X;
			VIEW_H = view_.GetGameHeight() - VIEW_Y;
			UpdateOffscreenTopBar(g, false);
			// *
			// BEGIN Touch処理
			// *
			if (apdat_.IsTopForm(this))
			{
				if (IsMainState() || state_ == 6 || IsBuildState() || state_ == STATE_DEVELOP_RESERVE || state_ == STATE_CAPTURE)
				{
					// Once touch 17 has begun, its region grows far beyond the screen so a drag
					// started outside the map keeps being tracked.
					if (view_.CheckFirstTouch(17))
					{
						
						// 座標移動のためにキャプチャしているだけ(マップ外でドラッグを始めた時)
						GameView.AddTouch(g, 17, - 1000, - 1000, 2000, 2000, 0, TouchOption.Drag(1, 1).Flag(40));
					}
					else
					{
						GameView.AddTouch(g, 17, VIEW_X, VIEW_Y, VIEW_W, VIEW_H, 0, TouchOption.Drag(1, 1));
					}
				}
			}
			if (!apdat_.IsTopForm(this))
			{
			}
			else if (IsMainState())
			{
				int typeSub = 2;
				int typeMain = 1;
				bool isDispLeft = true;
				if (isDispLeft)
				{
					// The top bar is split into two halves of touch 30 with types 2 (left) and 1
					// (right). The icons are centred in each half, e.g. with VIEW_W 480 at x 85
					// and 325.
					GameView.AddTouch(g, 30, VIEW_X, 0, VIEW_W / 2, VIEW_Y, typeSub);
					GameView.AddTouch(g, 30, VIEW_X + VIEW_W / 2, 0, VIEW_W / 2, VIEW_Y, typeMain);
					for (int j = 0; j < 2; j++)
					{
						int xIcon = VIEW_W / 4 - 35 + j * (VIEW_W * 2 / 4) + VIEW_X;
						int frame = showAllMapButtonFrame_;
						DrawMapChangeButton(g, xIcon, 2, j, j != 0 ? typeMain : typeSub, state_ == 0, frame);
					}
				}
			}
			if (oldDrawAreaW_ != view_.GetGameWidth() || oldDrawAreaH_ != view_.GetGameHeight())
			{
				oldDrawAreaW_ = view_.GetGameWidth();
				oldDrawAreaH_ = view_.GetGameHeight();
			}
			// アップデートされた領域のオフスクリーン
			DrawMainArea(g);
			// タッチ処理でMapForm.MainAreaを使っているため、先にやっておく
			if (apdat_.IsTopForm(this))
			{
				MapChip cursorChip = (MapChip) GetCursorChip();
				int offsetY = 0;
				if (state_ != STATE_CAPTURE)
				{
					apdat_.DrawPopup(g, 0, view_.GetGameHeight() - offsetY - 28, true);
				}
				// add is -36 when the build panel will be shown, matching the show test further
				// down, so the achievement popup is lifted above the panel.
				int add = 0;
				if (buildCommand_ != null)
				{
					if (((buildCommand_.obj_ is MapChip) && ((MapChip) buildCommand_.obj_).GetDevelopArea() == null) || (buildCommand_.obj_ is HumanCustomer))
					{
						add = - 36;
					}
				}
				// The drawing order mirrors the popup priority in _update, so the popup being
				// advanced is the one drawn.
				if (IsMainState())
				{
					if (apdat_.player_.DrawWairoTicketInfo(g, view_.GetGameWidth(), VIEW_Y))
					{
					}
					else if (apdat_.player_.DrawMenuOpen(g, view_.GetGameWidth(), VIEW_Y))
					{
					}
					else if (apdat_.player_.DrawSponsorSupport(g, view_.GetGameWidth(), VIEW_Y))
					{
					}
					else if (apdat_.frmGame_.pisteScoreEffect_ != null)
					{
						DrawPisteScore(g);
					}
					else if (apdat_.player_.monthlyReport_ != null)
					{
						apdat_.player_.DrawMonthlyReport(g, view_.GetGameWidth(), VIEW_Y);
					}
					else if (0 < apdat_.player_.achievePopup_.Count)
					{
						int[] data = apdat_.player_.achievePopup_[0];
						int w = apdat_.resCom_.seb[79].GetBoundingRect()[2];
						int x = view_.GetGameWidth() - w;
						int h = view_.GetGameHeight() - 40 - 13;
						// Over 10 frames of data[2] the offset eases from 18*data[1] to
						// 18*(data[1]+1). The two 18-pixel rows scroll up one row per step inside
						// a 36-pixel clip.
						int addY = - bririlin.unity.graph.Graph.Easing(18 * data[1], 18 * (data[1] + 1), 10, data[2], 80);
						g.PushClip(x, h - 36 - 2 + add, w, (18 * 2));
						g.PushFont(10);
						for (int s = 0; s < 2; s++)
						{
							int xBase = x;
							int yBase = h + addY + s * 18 + add;
							apdat_.resCom_.DrawSeb(g, xBase, yBase, 79);
							apdat_.resWindow_.DrawSeb(g, xBase + 2, yBase - 1, 52, 0);
							g.SetColor(AppData.COLOR_FONT_BLACK);
							if (s == 0)
							{
								g.DrawString(LT("実績が達成されました"), xBase + 15, yBase + 1);
							}
							else
							{
								string name = apdat_.achieveList_[data[0]].GetName();
								g.DrawString(name, xBase + 19, yBase + 1);
							}
						}
						g.PopFont();
						g.PopClip();
					}
					else
					{
						if (apdat_.DrawGetPopup(g, view_.GetGameWidth(), VIEW_Y))
						{
						}
						else
						{
							// お知らせ
							int x = view_.GetGameWidth();
							int y = VIEW_Y;
							int alertW = apdat_.resGame_.seb[49].GetSprite(0, 0)[4];
							int alertH = apdat_.resGame_.seb[49].GetSprite(0, 0)[5];
							int addY = alertH;
							// j counts the alerts actually drawn, so shown alerts stack without
							// gaps; each alert index draws its own icon frame.
							int j = 0;
							for (int i = 0; i < 3; i++)
							{
								string str = string.Empty;
								if (i == 1 && apdat_.player_.IsRoomWarning())
								{
									str = LT("客室が不足しています");
								}
								else if (i == 0 && apdat_.player_.IsLockerWarning())
								{
									str = LT("ﾛｯｶｰが不足しています");
								}
								else if (i == 2 && apdat_.player_.CheckRankUp())
								{
									str = LT("ランクアップ可能です");
								}
								int yLocal = y + j * addY;
								if (str.Length <= 0)
								{
									continue;
								}
								int xIcon = x;
								int yIcon = yLocal;
								apdat_.resGame_.DrawSeb(g, xIcon, yIcon, 49, i);
								g.PushFont(10);
								g.SetColor(AppData.COLOR_FONT_BLACK);
								g.DrawString(str, xIcon + 15 - alertW + 8, yIcon + 3);
								g.PopFont();
								j++;
							}
							
							// 調査ポイント
							if (j == 0)
							{
								int[] diff = ext.util.Lib.DrawNumAnime(g, apdat_.player_.GetResearchPoint(), x - 3, y + 4, 4, 38, - 1, BuildCommand.NUM_ANIME_TABLE, apdat_.player_.researchPointAnimeFrame_[0], 1);
								apdat_.player_.DrawResearchIcon(g, x - 44, y + 1);
								if (apdat_.player_.IsFever())
								{
									int xFever = x - 99;
									int yFever = y + 2;
									int[] bRect = apdat_.resGame_.seb[53].GetBoundingRect();
									// state_[8] is split into a remainder of 64800 that fills the
									// meter and a quotient that counts completed cycles. When that
									// count is above 0, count + 1 is drawn next to the label,
									// which moves 10 pixels left.
									int t = (int) apdat_.player_.state_[8] % 64800;
									ext.util.Lib.DrawMater(g, apdat_.resGame_, 53, xFever, yFever, ext.util.Lib.GetRatio(t, 64800), null);
									int feverCnt = (int) apdat_.player_.state_[8] / 64800;
									g.SetColor(111, 0, 0);
									g.PushFont(12);
									g.DrawStringBold(0 >= feverCnt?null:LF("11,,-1"), "fever", xFever + bRect[2] / 2 + (0 >= feverCnt?0:- 10), yFever + bRect[3] / 2, Graphics.GetColorOfRGB(255, 255, 255), 34);
									g.PopFont();
									if (0 < feverCnt)
									{
										ext.util.Lib.DrawSignNum(g, feverCnt + 1, xFever + 36 - 6 + 2, yFever + 4, 1, 14, 13);
									}
									apdat_.resGame_.DrawSeb(g, xFever, yFever, 54);
								}
								// 残りワーカー人数
								int restWorker = (int) apdat_.player_.state_[7];
								// restNext is how many more workers may be added; the next-worker
								// row is drawn only when it is positive and event flag 7 is set.
								int restNext = restWorker - apdat_.player_.workers_.Count;
								if (0 < restNext && apdat_.player_.CheckEventFlag(7))
								{
									// 次の開拓
									int x2 = view_.GetGameWidth() - 40;
									int y2 = VIEW_Y + 34 + 2;
									apdat_.resGame_.DrawSeb(g, x2, y2, 34);
									x2 += 3;
									y2 -= 14;
									apdat_.DrawNumImage(g, 14, restNext, x2 + 20, y2, 0, 4);
									apdat_.resCom_.DrawSeb(g, x2 + 20, y2, 14, 16);
									apdat_.DrawNumImage(g, 14, restWorker, x2 + 20 + 7 + 7 + 2, y2, 0, 4);
								}
								// 現在のワーカー状態
								for (int w = 0; w < apdat_.player_.workers_.Count; w++)
								{
									int getChip = apdat_.player_.workers_[w].GetDevChipNum();
									int needChip = apdat_.player_.workers_[w].GetDevChipMaxNum();
									for (int r = 0; r < apdat_.player_.workers_[w].workers_.Count; r++)
									{
										WorkerManager.Worker so = apdat_.player_.workers_[w].workers_[r];
										// 開拓中
										int x2 = view_.GetGameWidth() - 40;
										// Worker rows are 20 pixels apart and move down one more
										// row when the next-worker row is present. Each row shows
										// the group's chip count over its maximum and a meter that
										// fills as the worker's life_ drops.
										int y2 = VIEW_Y + 34 + w * 20 + (0 >= restNext?0:20) + 2;
										ext.util.Lib.DrawMater(g, 95, x2 - 2, y2 - 4, 100 - ext.util.Lib.GetRatio(so.life_, so.GetChipModel().GetLife()), null);
										x2 += 3;
										y2 -= 15;
										apdat_.DrawNumImage(g, 14, getChip, x2 + 20, y2, 0, 4);
										apdat_.resCom_.DrawSeb(g, x2 + 20, y2, 14, 16);
										apdat_.DrawNumImage(g, 14, needChip, x2 + 20 + 7 + 7 + 2, y2, 0, 4);
										g.PushFont(10);
										// The label is drawn twice, one pixel apart in black and
										// white, for a shadow. The non-Jp branch moves it 24 right
										// and 2 up and passes anchor 4.
										if (MyFormBase.Jp())
										{
											g.SetColor(AppData.COLOR_FONT_BLACK);
											g.DrawString(LT("開拓中"), x2 - 19 + 1, y2 + 1);
											g.SetColor(255, 255, 255);
											g.DrawString(LT("開拓中"), x2 - 19, y2);
										}
										else
										{
											g.SetColor(AppData.COLOR_FONT_BLACK);
											g.DrawString(LT("開拓中"), x2 - 19 + 1 + 24, y2 + 1 - 2, 4);
											g.SetColor(255, 255, 255);
											g.DrawString(LT("開拓中"), x2 - 19 + 24, y2 - 2, 4);
										}
										g.PopFont();
									}
								}
							}
						}
					}
				}
				else
				{
					DrawBuildCaution(g);
				}
				if (buildCommand_ != null)
				{
					object obj = buildCommand_.obj_;
					bool show = false;
					if (obj is MapChip)
					{
						show = (((MapChip) obj).GetDevelopArea() == null);
					}
					else if (obj is HumanCustomer)
					{
						show = true;
					}
					if (show)
					{
						buildCommand_.Draw(g, view_.GetGameWidth(), view_.GetGameHeight() - 4);
					}
				}
				int x3 = 4;
				int y3 = VIEW_Y + 10 - 6;
				// During the first 30 weather frames the current and next icons slide up 22 pixels
				// inside a 22 by 22 clip, bringing the next icon into view; afterwards only
				// weather_ is drawn.
				if (apdat_.player_.weatherFrame_ < 30)
				{
					int add2 = bririlin.unity.graph.Graph.Easing(0, - 22, 30, apdat_.player_.weatherFrame_, 80);
					g.PushClip(x3, y3, 22, 22);
					for (int i = 0; i < 2; i++)
					{
						apdat_.resCom_.DrawSeb(g, x3, y3 + i * 22 + add2, 71, i == 0?apdat_.player_.weather_:apdat_.player_.weatherNext_);
					}
					g.PopClip();
				}
				else
				{
					apdat_.resCom_.DrawSeb(g, x3, y3, 71, apdat_.player_.weather_);
				}
				if (state_ == STATE_CAPTURE)
				{
					// Until a capture is taken, a shoot button is centred horizontally, 12 pixels
					// above the bottom, and registered for touch.
					if (!captured_)
					{
						int[] bRect = apdat_.resWindow_.seb[15].GetSprite(0, 0);
						int bW = bRect[4];
						int bH = bRect[5];
						int bX = (view_.GetGameWidth() - bW) / 2;
						int bY = view_.GetGameHeight() - bH - 12;
						apdat_.resWindow_.DrawSeb(g, bX, bY, 15, 1);
						g.SetColor(20, 20, 255);
						g.DrawString(LT("撮影"), bX + bW / 2, bY + bH / 2, 34);
						AddTouch(g, bX, bY, bW, bH, Click(0, 0, 1));
					}
				}
			}
		}
		
		/// <summary>
		/// Returns the same offset from the right edge (240) that UpdateOffscreenTopBar uses to
		/// place the balance.
		/// </summary>
		public int AddSubX()
		{
			return view_.GetGameWidth() - 240;
		}
	}
}
