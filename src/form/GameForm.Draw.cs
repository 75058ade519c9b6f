/*
 * Draws the game form's screen each frame. The main view is a scaled copy of a prebuilt offscreen
 * image, or of the minimap offscreen in state 9. On top of it come build-command previews, a
 * touch-drag cursor with edge-scroll arrows, and a bottom or title bar chosen by state_. Each bar
 * helper sets the graphics origin, draws in coordinates relative to it, and restores it
 * afterwards. ChangeState clears the per-state fields these draw methods read (drag positions,
 * focus, dialog, lift editing, minimap offscreen) and refreshes the soft labels.
 */
namespace form
{
	using System;
	using System.Collections.Generic;
	using data;
	using game.map;
	using java.lang;
	using bririlin.common;
	using bririlin.common.cfg;
	using bririlin.unity.graph;
	using bririlin.unity.ui;
	using bririlin.unity.util;
	using ext.util;
	using main;
	
	public partial class GameForm : MapFormBase
	{
		/// <summary>
		/// Draws a caution panel beside the game area with a blinking icon, only while
		/// IsBuildOverwrite() is true; otherwise nothing is drawn.
		/// </summary>
		private void  DrawBuildCaution(Graphics g)
		{
			if (!IsBuildOverwrite())
			{
				return ;
			}
			int x = MyFormBase.view_.GetGameWidth();
			int y = VIEW_Y;

			
			MyFormBase.apdat_.resGame_.DrawSeb(g, x, y, 50);
			int[] sprite = MyFormBase.apdat_.resGame_.seb[50].GetSprite();
			// sprite[6] is used as the content x offset inside panel sprite 50, and sprite[4] as
			// the width the message is centred in.
			x += sprite[6];
			g.SetColor(AppData.COLOR_FONT_BLACK);
			g.PushFont(10);
			System.String msg = MyFormBase.LT("下の施設と置き換え");
			// 16 px are reserved in front of the text for window sprite 57. Example: with
			// sprite[4] = 120 and a total width of 80, drawX = x + 20 and the text starts at x +
			// 36.
			int width = 16 + g.StringWidth(msg);
			int drawX = x + (sprite[4] - width) / 2;
			// loopCounter_ / 20 % 2 toggles every 20 frames, so the icon shows for frames 0–19,
			// hides for 20–39, and so on; the text is drawn either way.
			if (this.loopCounter_ / 20 % 2 == 0)
			{
				MyFormBase.apdat_.resWindow_.DrawSeb(g, drawX, y, 57);
			}
			drawX += 16;
			g.DrawString(msg, drawX, y + 4);
			g.PopFont();
		}
		
		/// <summary>
		/// Draws panel sprite 46 with three manage rows 15 px apart. Each row has a label that ends
		/// at x + 79 (its icon is placed by subtracting the label width) and a value at x + 108.
		/// Changes from pisteScoreEffect_ are animated only while this form is on top.
		/// </summary>
		public void  DrawPisteScore(Graphics g)
		{
			int x = MyFormBase.view_.GetGameWidth();
			int y = VIEW_Y;
			int[] effect = pisteScoreEffect_;
			int seIdx = 46;

			MyFormBase.apdat_.resGame_.DrawSeb(g, x, y, seIdx);
			game.map.Map curMap = (game.map.Map) MyFormBase.apdat_.player_.GetCurrentMap();
			x += MyFormBase.apdat_.resGame_.seb[seIdx].GetSprite()[6];
			g.SetColor(AppData.COLOR_FONT_BLACK);
			g.PushFont(10);
			
			// Row order is key 2, then 0, then 3; the loop index i, not the key, sets the row's y.
			int[] keys = new int[]{2, 0, 3};
			if (!MyFormBase.Jp())
			{
				// Non-Japanese text gets an extra smaller font, popped at the matching check
				// below; the final PopFont pops font 10.
				g.PushFont(9);
			}
			for (int i = 0; i < keys.Length; i++)
			{
				int k = keys[i]; // modelIndex
				System.String str = main.AppData.MANAGE_LIST[k][0];
				if (MyFormBase.Jp() && k == 3)
				{
					str = System.String.Concat("　", MyFormBase.LT(str));
				}
				int drawX = x + 79;
				int drawY = y + 4 + i * 15;
				g.DrawString(str, x + 79, drawY, 4);
				if (k == 3)
				{
					// The key 3 row also shows the map's develop ratio as a percentage at the
					// value column.
					g.DrawString(System.String.Concat(curMap.GetDevelopRatio(), "%"), x + 108, drawY, 4);
				}
				int rev = 0;
				if (!MyFormBase.Jp())
				{
					if (k == 0 || k == 3)
					{
						rev = 3;
					}
				}
				// The icon's 16 px end 2 px before the label text; in non-Japanese text, keys 0
				// and 3 shift the icon 3 px right.
				MyFormBase.apdat_.DrawManageIcon(g, drawX - g.StringWidth(str) - 2 - 16 + rev, drawY - 3, k, true);
			}
			if (!MyFormBase.Jp())
			{
				g.PopFont();
			}
			if (effect != null && MyFormBase.apdat_.IsTopForm(this))
			{
				// Pass i = 0 is the first row (mood_, delta effect[5], base effect[4]) and i = 1
				// the second (popular_, delta effect[3], base effect[2]). effect[0] selects the
				// phase and effect[1] is its frame.
				for (int i = 0; i < 2; i++)
				{
					int pt = 0;
					if (i == 0 && effect[5] != 0)
					{
						pt = effect[5];
					}
					if (i == 1 && effect[3] != 0)
					{
						pt = effect[3];
					}
					// A zero delta draws the plain value; its y (y + 19) matches row 1's y + 4 +
					// 15.
					if (pt == 0)
					{
						g.SetColor(AppData.COLOR_FONT_BLACK);
						if (i == 0)
						{
							g.DrawString(curMap.mood_, x + 108, y + 4, 4);
						}
						if (i == 1)
						{
							g.DrawString(curMap.popular_, x + 108, y + 20 - 1, 4);
						}
					}
					else if (effect[0] == 0)
					{
						// Phase 0: the signed delta, blue for gain and red for loss, slides in
						// from 25 px left (Easing from −25 to 0 with length 10). It is clipped to
						// the 25×15 box that ends at x + 108.
						System.String str = System.String.Concat(pt >= 0?"+":System.String.Empty, pt);
						g.SetColor(pt >= 0?Graphics.GetColorOfRGB(20, 20, 255):Graphics.GetColorOfRGB(255, 0, 0));
						int scrollX = Graph.Easing(- 25, 0, 10, effect[1], 80);
						g.PushClip(x + 83, y + i * 15, 25, 15);
						g.DrawString(str, x + 108 + scrollX, y + 4 + i * 15, 4);
						g.PopClip();
					}
					else if (effect[0] == 1)
					{
						// Phase 1: the shown number counts from the base toward base + delta with
						// Easing length 20. Example: base 40 and delta 6 show 40 up to 46 in blue.
						int val = (i == 0?effect[4]:effect[2]);
						int rn = Graph.Easing(0, pt, 20, effect[1], 80);
						g.SetColor(pt >= 0?Graphics.GetColorOfRGB(20, 20, 255):Graphics.GetColorOfRGB(255, 0, 0));
						g.DrawString(val + rn, x + 108, y + 4 + i * 15, 4);
					}
				}
			}
			else
			{
				g.DrawString(curMap.mood_, x + 108, y + 4, 4);
				g.DrawString(curMap.popular_, x + 108, y + 19, 4);
			}
			g.PopFont();
		}
		
		private void  DrawMainArea(Graphics g)
		{
			// 表示範囲の調整
			SetView();
			
			// The minimap state draws only the minimap image and its info bar, skipping every
			// overlay below.
			if (state_ == 9)
			{
				g.DrawScaledImage(miniOffScreen_.Image, VIEW_X, VIEW_Y, VIEW_W, VIEW_H, VIEW_X, VIEW_Y, MyFormBase.view_.GetGameWidth(), MyFormBase.view_.GetGameHeight());
				DrawMiniMapInfoBar(g);
				return;
			}
			
			game.map.MapBase map = GetCurrentMap();
			game.map.ChipBase curChip = GetCursorChip();
			
			// Map coordinates plus ofsX/ofsY give unscaled view coordinates; callers multiply by
			// GetScale()/100.
			int ofsX = VIEW_X - camX_;
			int ofsY = VIEW_Y - camY_;
			
			
			bool noScene = !sceneMode_;
			if (fadeType_ != - 1)
			{
				noScene = false;
			}
			
			bool quality = MyFormBase.apdat_.CheckQuality();
			
			int tmpViewH = VIEW_H;
			
			int gameH = GetGameHeight();
			
			// The offscreen's view rectangle is stretched to the whole game size, so overlays
			// below are drawn in screen space.
			g.DrawScaledImage(offScreen_.Image, VIEW_X, VIEW_Y, VIEW_W, VIEW_H, VIEW_X, VIEW_Y, GetGameWidth(), GetGameHeight());
			if (state_ == 1)
			{
				// In state 1 the harvest cost bar appears only for models that have a harvest
				// cost.
				if (MyFormBase.apdat_.chipModelList_[buildNo_].buildCostHarvest_ != null)
				{
					MyFormBase.apdat_.DrawHarvestCostBar(g, MyFormBase.view_.GetGameWidth(), VIEW_Y, MyFormBase.apdat_.chipModelList_[buildNo_].buildCostHarvest_, buildFrame_);
				}
			}
			if (map is Map)
			{
				game.map.Map gameMap = (game.map.Map) map;
				MapChip pChip = (MapChip) curChip;
				if (buildCommand_ != null)
				{
					// Previews are clipped to the view rectangle and the clip is popped after the
					// state branches.
					g.PushClip(VIEW_X, VIEW_Y, VIEW_W, VIEW_H, false);
					if (state_ == 7)
					{
						//施設描画
						if (pChip != null)
						{
							// Scales the cell centre to the screen while keeping the 60 px
							// vertical lift unscaled: (y + 60)·s/100 + 60·(100 − s)/100 = y·s/100
							// + 60. Example: s = 50, y + ofsY = 80 gives 70 + 30 = 100.
							int scale = GetScale();
							int[] pos = pChip.GetCellCenter();
							pos[0] = (pos[0] + ofsX) * scale / 100;
							pos[1] = (pos[1] + ofsY + 60) * scale / 100;
							pos[1] += 60 * (100 - scale) / 100;
							buildCommand_.Draw(g, pos[0], pos[1]);
						}
					}
					else if (state_ == 1/*建設ビルド*/ || state_ == 4/*移動ビルド*/)
					{
						// Build and move states anchor the command at the game area's bottom-right
						// corner and also show overwrite info.
						buildCommand_.Draw(g, MyFormBase.view_.GetGameWidth(), MyFormBase.view_.GetGameHeight() - 4 - 2);
						buildCommand_.DrawOverwriteInfo(g, ofsX, ofsY, GetScale());
					}
					else
					{
						// Other states show the develop-area, harvest, lobby and lift overlays.
						buildCommand_.DrawDevelopAreaInfo(g, ofsX, ofsY, GetScale());
						buildCommand_.DrawHarvestInfo(g, ofsX, ofsY, GetScale());
						buildCommand_.DrawLobbyInfo(g, ofsX, ofsY, GetScale());
						buildCommand_.DrawLiftInfo(g, ofsX, ofsY, GetScale());
					}
					g.PopClip();
				}
				// The touch-build cursor is shown only while building, with touch 17 held, a drag
				// in progress and no build track active.
				if (IsBuildState() && MyFormBase.view_.CheckFirstTouch(17) && !isBuildTrack_ && touchBuildDrag_)
				{
					// The counter advances once per draw. Alpha stays at 255 for 20 frames, then
					// Easing fades it to 0 over the next 20.
					touchBuildDragFrame_++;
					
					int alpha = 255;
					if (touchBuildDragFrame_ > 20)
					{
						alpha = Graph.Easing(255, 0, 20, touchBuildDragFrame_ - 20, 0);
					}
					
					if (alpha > 0)
					{
						//タッチ建設時、カーソル描画
						game.map.ChipBase chip = GetCursorChip();
						if (chip != null)
						{
							g.SetRenderMode(1, alpha);
							int dx = VIEW_X + (chip.x_ + Map.STEP_X - camX_) * GetScale() / 100;
							int dy = VIEW_Y + (chip.y_ + Map.STEP_Y - camY_) * GetScale() / 100;
							
							// Frames 0–3 of sprite 4 are the four corner pieces placed ±60 / ±30
							// px around the cursor chip.
							MyFormBase.apdat_.resGame_.DrawSeb(g, dx + 60, dy - 30, 4, 0);
							MyFormBase.apdat_.resGame_.DrawSeb(g, dx + 60, dy + 30, 4, 1);
							MyFormBase.apdat_.resGame_.DrawSeb(g, dx - 60, dy + 30, 4, 2);
							MyFormBase.apdat_.resGame_.DrawSeb(g, dx - 60 - 2, dy - 30 - 7, 4, 3);
							g.SetRenderMode();
						}
					}
					
					// When the last touch is within 24 px of a view edge, a stretched strip (seb
					// 6) and an arrow (seb 5) are drawn on that edge. Frames 0–3 are top, right,
					// bottom and left, and the bottom 22 px of the view are excluded from scrH.
					int x = MyFormBase.view_.lastTouchX;
					int y = MyFormBase.view_.lastTouchY;
					int scrW = VIEW_W;
					int scrH = VIEW_H - 22;
					{
						if (y < VIEW_Y + 24)
						{
							MyFormBase.apdat_.DrawSebScale(g, VIEW_X, VIEW_Y, MyFormBase.apdat_.resGame_.seb[6], 0, scrW, - 1);
							MyFormBase.apdat_.resGame_.DrawSeb(g, VIEW_X + (scrW) / 2, VIEW_Y, 5, 0);
						}
						if (x > VIEW_X + scrW - 24)
						{
							MyFormBase.apdat_.DrawSebScale(g, VIEW_X + scrW, VIEW_Y, MyFormBase.apdat_.resGame_.seb[6], 1, - 1, scrH);
							MyFormBase.apdat_.resGame_.DrawSeb(g, VIEW_X + scrW, VIEW_Y + (scrH) / 2, 5, 1);
						}
						if (y > VIEW_Y + scrH - 24)
						{
							MyFormBase.apdat_.DrawSebScale(g, VIEW_X, VIEW_Y + scrH, MyFormBase.apdat_.resGame_.seb[6], 2, scrW, - 1);
							MyFormBase.apdat_.resGame_.DrawSeb(g, VIEW_X + (scrW) / 2, VIEW_Y + scrH, 5, 2);
						}
						if (x < VIEW_X + 24)
						{
							MyFormBase.apdat_.DrawSebScale(g, VIEW_X, VIEW_Y, MyFormBase.apdat_.resGame_.seb[6], 3, - 1, scrH);
							MyFormBase.apdat_.resGame_.DrawSeb(g, VIEW_X, VIEW_Y + (scrH) / 2, 5, 3);
						}
					}
				}
				// スコア描画
				
				if (MyFormBase.apdat_.IsTopForm(this) && state_ != STATE_CAPTURE)
				{
					// スコア情報
					if (focus_ != null)
					{
						// A focused human takes precedence over any chip information.
						DrawHumanInfo(g, focus_);
					}
					else if (pChip is MapChip)
					{
						// State 1 gets the build info bar; states 4, 3, 2, 5 and 7 get a title bar
						// with a prompt and optional price; every other state gets the sliding
						// chip info bar.
						if (state_ == 1)
						{
							DrawBuildInfoBar(g, gameMap, pChip);
						}
						else if (state_ == 4 || state_ == 3 || state_ == 2 || state_ == 5 || state_ == 7)
						{
							//タイトルバー
							System.String msg = System.String.Empty;
							// A price of 0 hides the cost display.
							int price = 0;
							const bool icon = false;
							if (state_ == 4)
							{
								// replaceX_ == −1 means no move source is chosen yet; CheckReplace
								// decides whether the hovered chip can be the source.
								if (replaceX_ == - 1)
								{
									if (CheckReplace(pChip))
									{
										msg = StringUtil.Replace(MyFormBase.LT("<co=25,25,255><0></co>を移動します"), pChip.building_.GetModel().name_);
									}
									else
									{
										msg = MyFormBase.LT("移動<co=25,25,255>元</co>を選択してください");
									}
								}
								else
								{
									msg = MyFormBase.LT("移動<co=255,0,0>先</co>を選択してください");
								}
							}
							else if (state_ == 3)
							{
								msg = MyFormBase.LT("どこから<0>を敷きますか", MyFormBase.apdat_.chipModelList_[buildNo_].name_);
								// buildRoadStartX_ != −1 means the start point is fixed, so the
								// prompt switches to asking for the end.
								if (buildRoadStartX_ != - 1)
								{
									msg = MyFormBase.LT("どこまで敷きますか?");
								}
								price = GetBuildRoadPrice();
							}
							else if (state_ == 2)
							{
								if (buildRoadStartX_ != - 1)
								{
									msg = MyFormBase.LT("どこまで撤去しますか?");
								}
								else
								{
									System.String destructName = System.String.Empty;
									// The name is taken from the building, or from the ground
									// model when groundID_ is a valid index into chipModelList_.
									if (pChip.IsDestruct(false))
									{
										if (pChip.building_ != null)
										{
											destructName = pChip.building_.GetModel().name_;
										}
										else if (Lib.CheckLength(MyFormBase.apdat_.chipModelList_, pChip.groundID_))
										{
											destructName = MyFormBase.apdat_.chipModelList_[pChip.groundID_].name_;
										}
									}
									if (0 < StringEx.Length(destructName))
									{
										msg = MyFormBase.LT("", destructName);
									}
								}
							}
							else if (state_ == 5)
							{
								msg = (buildRoadStartX_ != - 1)?MyFormBase.LT("終点を選択してください"):MyFormBase.LT("始点を選択してください");
							}
							else if (state_ == 7)
							{
								msg = MyFormBase.LT("<0>の建築", liftModel_.name_);
								price = GetLiftBuildCost();
							}

							// The origin is restored in finally so an exception while drawing
							// cannot leave later drawing shifted.
							int originX = g.GetOriginX();
							int originY = g.GetOriginY();
							// The origin sits 240 px above the game bottom, so the bar drawn at y
							// 218–224 lands at the bottom edge.
							g.SetOrigin(MyFormBase.view_.GetSideSoftWidth(false), MyFormBase.view_.GetGameHeight() - 240);
							try
							{
								Lib.DrawWide(g, MyFormBase.apdat_.resGame_, 14, 0, 218, MyFormBase.view_.GetGameWidth() - MyFormBase.view_.GetSideSoftWidth(false) * 2);
								if (0 < StringEx.Length(msg))
								{
									g.SetColor(AppData.COLOR_FONT_BLACK);
									g.DrawString2(msg, ANCRX(232), 224, 4);
								}
								if (0 < price)
								{
									// When money is short, a balloon is drawn and the price is
									// negated before it reaches DrawCommaNum.
									if (MyFormBase.apdat_.player_.GetMoney() < price)
									{
										data.BalloonData.DrawFukidashi(g, 0, 32, 221, false);
										price = - price;
									}
									MyFormBase.apdat_.resCom_.DrawSeb(g, 10, 223, 40);
									Lib.DrawCommaNum(g, price, 28, 224, 1, 1, 0, 1);
								}
							}
							finally
							{
								g.SetOrigin(originX, originY);
							}
						}
						else
						{
							// The stored result is true only once the bar's close animation has
							// finished.
							DrawBottomChipInfoOpen_ = DrawBottomChipInfo(g, 0, 0, (MapChip) pChip);
						}
					}
				}
			}
		}
		
		private void  DrawMonthlyReportBar(Graphics g, int ofsY)
		{
		}
		
		/// <summary>
		/// Draws the bottom bar for a focused human; only HumanCustomer gets content beyond the
		/// background strip.
		/// </summary>
		private void  DrawHumanInfo(Graphics g, game.HumanBase h)
		{
			g.PushOrigin(MyFormBase.view_.GetSideSoftWidth(false), MyFormBase.view_.GetGameHeight() - 26 + 4, false);
			int width = MyFormBase.view_.GetGameWidth() - MyFormBase.view_.GetSideSoftWidth(false) * 2;
			ext.util.Lib.DrawWide(g, MyFormBase.apdat_.resGame_, 14, 0, 0, width);
			if (h is game.HumanCustomer)
			{
				game.HumanCustomer hc = (game.HumanCustomer) h;
				data.Customer c = hc.GetModel();
				int[] exp = null;
				// Trick experience is used only for customers outside a school, and all-zero
				// values become null. A null exp shows the name and a single stamina meter instead
				// of columns.
				if (hc.school_ == null)
				{
					exp = hc.GetSkiTrickExp();
					bool on = false;
					for (int i = 0; i < exp.Length; i++)
					{
						if (0 < exp[i])
						{
							on = true;
							break;
						}
					}
					if (!on)
					{
						exp = null;
					}
				}
				
				// 顔描画
				if (hc.school_ != null)
				{
					// A customer in a school shows the instructor head of the clerk assigned to
					// that school's shop.
					data.ClerkModel insructor = MyFormBase.apdat_.clerkList_[hc.school_.GetModel().shopClerk_];
					data.Customer.DrawHead(g, 13, 18, insructor.instructorHeadImg_, 2);
				}
				else
				{
					c.DrawHead(g, 13, 18, 2);
				}
				
				if (exp == null)
				{
					g.SetColor(AppData.COLOR_FONT_BLACK);
					g.DrawString(c.name_, 30, 6);
				}
				if (exp == null)
				{
					MyFormBase.apdat_.resCom_.DrawSeb(g, ANCRX(179), 5, 69, 0);
					ext.util.Lib.DrawMater(g, 70, ANCRX(208), 7, hc.GetPhysicalRatio());
				}
				else
				{
					// Centres exp.Length + 1 columns of 54 px. Example: 3 values and width 400
					// give x = (400 − 216) / 2 = 92.
					int x = (width - 54 * (exp.Length + 1)) / 2;
					for (int i = 0; i < exp.Length + 1; i++)
					{
						int rx = x + i * 54 + 16;
						int y = 8;
						if (i < exp.Length)
						{
							// Column to icon type: 0 → 1, 1 → 0, 2 → 2; any further column uses
							// type 0.
							int type = 0;
							if (i == 0)
							{
								type = 1;
							}
							if (i == 1)
							{
								type = 0;
							}
							if (i == 2)
							{
								type = 2;
							}
							data.Customer.DrawParamIcon(g, type, rx, y - 4 - 2);
							MyFormBase.apdat_.resGame_.DrawSeb(g, rx, y + 6, 51);
							// Values below 1000 go through DrawCommaNum, larger ones through
							// DrawSignNum.
							if (exp[i] < 1000)
							{
								ext.util.Lib.DrawCommaNum(g, exp[i], rx + 28 + 8, y - 2, 2, 0, 1);
							}
							else
							{
								ext.util.Lib.DrawSignNum(g, exp[i], rx + 28 + 8, y, 2, 17, 11);
							}
						}
						else
						{
							// The extra last column holds the stamina meter.
							MyFormBase.apdat_.resCom_.DrawSeb(g, rx, 3, 69, 0);
							ext.util.Lib.DrawMater(g, 70, rx, 14, hc.GetPhysicalRatio());
						}
					}
				}
				if (hc.school_ == null)
				{
					g.SetColor(AppData.COLOR_FONT_BLACK);
					// The balloon style comes from ELEVATION_LIST indexed by the customer's class
					// level.
					data.BalloonData.DrawFukidashi(g, game.map.Map.ELEVATION_LIST[hc.GetClassLevel()], 32, 6, false);
				}
			}
			g.PopOrigin();
		}
		
		private void  DrawMap(Graphics g, game.map.Map map, game.map.MapChip curChip, int ofsX, int ofsY, bool noScene, bool quality)
		{
		}
		
		/// <summary>
		/// Returns true only when the bar is fully closed. A chip with a building shows at once
		/// without touching the counters. Otherwise the bar slides in (offset 22 → 0 over 5 frames)
		/// while cursorHideWait_ &gt; 0 and a drag position exists, and slides out (0 → 22) in any
		/// other case.
		/// </summary>
		private bool  DrawBottomChipInfo(Graphics g, int ofsX, int ofsY, MapChip chip)
		{
			if (chip != null && chip.building_ != null)
			{
				DrawChipInfo(g, chip, ofsX, ofsY, 0);
				return false;
			}
			else
			{
				if (0 < cursorHideWait_)
				{
					if (drugPos_ != null || drugEndPos_ != null)
					{
						// Zeroing the opposite counter makes a reversal restart that animation
						// from its first frame.
						drawBottomChipInfoCloseFrame_ = 0;
						drawBottomChipInfoOpenFrame_++;
						if (drawBottomChipInfoOpenFrame_ <= 5)
						{
							DrawChipInfo(g, chip, ofsX, ofsY, Graph.Easing(22, 0, 5, drawBottomChipInfoOpenFrame_, 80));
							return false;
						}
						else
						{
							// The counter is clamped at 5 so it stays at the end of the animation
							// instead of growing.
							drawBottomChipInfoOpenFrame_ = 5;
							DrawChipInfo(g, chip, ofsX, ofsY, 0);
							return false;
						}
					}
				}
				drawBottomChipInfoOpenFrame_ = 0;
				drawBottomChipInfoCloseFrame_++;
				if (drawBottomChipInfoCloseFrame_ <= 5)
				{
					DrawChipInfo(g, chip, ofsX, ofsY, Graph.Easing(0, 22, 5, drawBottomChipInfoCloseFrame_, 80));
					return false;
				}
				else
				{
					drawBottomChipInfoCloseFrame_ = 5;
					return true;
				}
			}
		}
		
		/// <summary>
		/// Draws the chip bar lowered by barOffset. Bare ground of baseType_ 3 with positive
		/// elevation shows its elevation text. A Building shows its type icon and name, plus
		/// popularity and environment for interest chips. A LiftSet.Node shows the lift name.
		/// </summary>
		private bool  DrawChipInfo(Graphics g, MapChip chip, int ofX, int ofY, int barOffset)
		{
			if (chip != null && chip.building_ == null && chip.baseType_ == 3) {
				int elevation = chip.GetElevation();
				if (0 < elevation) {
					g.PushOrigin(MyFormBase.view_.GetSideSoftWidth(false), MyFormBase.view_.GetGameHeight() - 26 + 4 + barOffset, false);

					Lib.DrawWide(g, MyFormBase.apdat_.resGame_, 14, 0, 0, MyFormBase.view_.GetGameWidth() - MyFormBase.view_.GetSideSoftWidth(false) * 2);
					g.SetColor(AppData.COLOR_FONT_BLACK);
					g.DrawString2(MyFormBase.LT("標高") + " " + Lib.GetFt(elevation) + " " + chip.GetElevationRankText(), ANCRX(236), 6, 4);
					g.PopOrigin();
					return true;
				}
			}
			else if (chip.building_ == null)
			{
				DrawMonthlyReportBar(g, barOffset);
			}

			if (chip == null || chip.building_ == null) {
				return false;
			}
			if (chip.building_ is game.map.Building) {
				game.map.Building building = (game.map.Building) chip.building_;
				data.ChipModel model = chip.building_.GetModel();
				// Returns false without drawing when the model is missing or noBuild_ is 0.
				if (model == null || model.noBuild_ == 0) {
					return false;
				}
				
				g.PushOrigin(MyFormBase.view_.GetSideSoftWidth(false), MyFormBase.view_.GetGameHeight() - 26 + 4 + barOffset, false);
				ext.util.Lib.DrawWide(g, MyFormBase.apdat_.resGame_, 14, 0, 0, MyFormBase.view_.GetGameWidth() - MyFormBase.view_.GetSideSoftWidth(false) * 2);
				model.DrawBuildTypeIcon(g, 2, 4);
						g.SetColor(AppData.COLOR_FONT_BLACK);
						g.DrawString(model.name_, 18, 6);

				if (model.IsInterestChip(false)) {
					// Pairs of manage key and value, drawn as two columns 50 px apart starting 100
					// px left of ANCRX(236).
					int[][] list = new int[][]{new int[]{0, building.GetPopular()}, new int[]{1, building.GetEnvironment()}};
					for (int i = 0; i < list.Length; i++) {
						int key = list[i][0];
						int val = list[i][1];
						int x = ANCRX(236) - 100 + i * 50;
						MyFormBase.apdat_.DrawManageIcon(g, x, 4, key, false);
						MyFormBase.apdat_.DrawNumImage(g, 38, val, x + 16 + 24 + 4, 6, 0, 4);
					}
				}
				g.PopOrigin();
			}
			else if (chip.building_ is LiftSet.Node) {
				g.PushOrigin(MyFormBase.view_.GetSideSoftWidth(false), MyFormBase.view_.GetGameHeight() - 26 + 4 + barOffset, false);

				ext.util.Lib.DrawWide(g, MyFormBase.apdat_.resGame_, 14, 0, 0, MyFormBase.view_.GetGameWidth() - MyFormBase.view_.GetSideSoftWidth(false) * 2);
				game.map.LiftSet n = ((LiftSet.Node) chip.building_).liftSet_;
				data.LiftModel model = n.GetModel();
				g.SetColor(AppData.COLOR_FONT_BLACK);
				g.DrawString(model.name_, 18, 6);
				g.PopOrigin();
			}
			
			return true;
		}
		
		/// <summary>
		/// Draws the bottom build bar inside a saved-and-restored origin; only state 1 fills in the
		/// title, price and harvest costs, so other states get an empty strip.
		/// </summary>
		public void  DrawBuildInfoBar(Graphics g, game.map.Map map, game.map.MapChip chip)
		{
			int originX = g.GetOriginX();
			int originY = g.GetOriginY();
			try
			{
				g.SetOrigin(MyFormBase.view_.GetSideSoftWidth(false), MyFormBase.view_.GetGameHeight() - 240 + 4);
				Lib.DrawWide(g, MyFormBase.apdat_.resGame_, 14, 0, 214, MyFormBase.view_.GetGameWidth() - MyFormBase.view_.GetSideSoftWidth(false) * 2);
				System.String title = System.String.Empty;
				int price = 0;
				int[][] cost = null;
				if (state_ == 1)
				{
					data.ChipModel model = (data.ChipModel) MyFormBase.apdat_.chipModelList_[buildNo_];
					title = model.name_;
					price = model.buildCost_;
					cost = model.buildCostHarvest_;
				}
				int y = - 4;
				if (0 < price)
				{
					if (MyFormBase.apdat_.player_.GetMoney() < price)
					{
						// loopCounter_ / 12 % 2 bobs the balloon by 1 px every 12 frames.
						data.BalloonData.DrawFukidashi(g, 0, 32, 221 + y + loopCounter_ / 12 % 2, false);
						price = - price;
					}
					MyFormBase.apdat_.resCom_.DrawSeb(g, 10, 223 + y, 40);
					Lib.DrawCommaNum(g, price, 28, 224 + y, 1, 1, 0, 1);
					// The harvest icons start after the price digits (8 px each). Example: a
					// 3-digit price gives w = 24 and a first icon at x = 72, with later icons 30
					// px apart.
					int w = Lib.GetNumWidth(price) * 8;
					for (int i = 0; cost != null && i < cost.Length; i++)
					{
						int index = cost[i][0];
						int num = cost[i][1];
						data.Harvest harvest = MyFormBase.apdat_.harvestList_[index];
						int x = 28 + w + 8 + i * 30 + 12;
						int ty = 217 + y;
						harvest.DrawIcon(g, x, ty);
						int seb = 17;
						// Sprite 22 replaces 17 when stock is short; the same index picks the
						// number image set.
						if (harvest.GetNum() < num)
						{
							seb = 22;
						}
						MyFormBase.apdat_.resCom_.DrawSeb(g, x, ty + 16 - 7 + 1 + 5, seb, 13);
						MyFormBase.apdat_.DrawNumImage(g, seb, num, x + 16, ty + 16 - 7 + 5, 0, 4);
						if (harvest.GetNum() < num)
						{
							data.BalloonData.DrawFukidashi(g, 0, x + 8, 221 + y + loopCounter_ / 12 % 2, false);
						}
					}
				}
				int ty2 = 223;
				g.SetColor(AppData.COLOR_FONT_BLACK);
				g.DrawString(title, ANCRX(232), ty2 + y, 4);
			}
			finally
			{
				g.SetOrigin(originX, originY);
			}
		}
		public override bool  Finish()
		{
			base.Finish();
			return true;
		}
		
		/// <summary>
		/// Switches state_ and resets the state fields the draw code reads. Drag positions are
		/// cleared only on a real change, and the minimap offscreen exists only in state 9. Soft
		/// labels are set from the new state before state_ is assigned. Any exception stops the
		/// reset midway and is logged only in DEBUG builds.
		/// </summary>
		public void  ChangeState(int state)
		{
			try
			{
				if (state_ != state)
				{
					drugPos_ = null;
					drugEndPos_ = null;
				}
				if (state == 9)
				{
					CreateMiniOffScreen();
					CreateMiniMapInfo();
					// The minimap state forces a scale of 100.
					SetScale(100);
				}
				else
				{
					if (miniOffScreen_ != null)
					{
						miniOffScreen_.Dispose();
						miniOffScreen_ = null;
					}
				}
				SetStateSoftLabel(state);
				int prevState = state_;
				frame_ = 0;
				dialog_ = null;
				state_ = state;
				// Each state starts with a new, empty develop reservation list.
				developReserve_ = new System.Collections.Generic.List<MapChip>();
				sceneMode_ = false;
				cameraMode_ = CAMERA_MODE_NORMAL;
				focus_ = null;
				developArea_ = null;
				editLift_ = null;

				game.map.MapBase map = GetCurrentMap();
				// The map's draw area and the offscreen are reset so the next frame rebuilds them
				// for the new state.
				map.InitDrawArea();
				((game.map.Map) map).ClearBuildAreaInfo();
				ResetOffscreen();
				liftEdit_ = null;
				// The log page is finished before the reference is dropped.
				if (logPage_ != null)
				{
					logPage_.Finish();
				}
				logPage_ = null;
			}
			catch (System.Exception e)
			{
				if (bririlin.common.cfg.Config.DEBUG)
				{
					Log.Info(e);
				}
			}
		}
		
		/// <summary>
		/// Reapplies the labels for the current state_.
		/// </summary>
		public void  SetStateSoftLabel()
		{
			SetStateSoftLabel(state_);
		}
		
		/// <summary>
		/// Does nothing during a fade or while another form is on top. softLabels_[state] holds
		/// left and right indices into AppData.softLabels_, and a null entry leaves the labels
		/// unchanged.
		/// </summary>
		public void  SetStateSoftLabel(int state)
		{
			if (fadeType_ != - 1)
			{
				return ;
			}
			if (!MyFormBase.apdat_.IsTopForm(this))
			{
				return ;
			}
			int[] idx = softLabels_[state];
			if (idx != null)
			{
				int softLeft = idx[0];
				int softRight = idx[1];

				if (state == 1)
				{
				}
				else if (state == 0 || state == 4)
				{
				}
				else if (state == 7)
				{
					// State 7 always uses label index 0 on the left.
					softLeft = 0;
				}
				SetSoftLabel(AppData.softLabels_[softLeft], AppData.softLabels_[softRight], null, null);
			}
		}
	}
}
