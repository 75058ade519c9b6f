/*
 * Drives two SubForm screens: a customer list with a detail view, and a build menu laid out as
 * tabs of tiles. Each screen has an Init step that fills scrollList_, a Pro step run each frame
 * that reads keys and soft labels and returns whether the form stays, and a Draw step that renders
 * from the same shared fields (processStep_, tab_, scrollList_ and the value1_ to value8_ slots).
 * Choosing a build tile puts apdat_.frmGame_ into a mode and makes it the current form through
 * formMan_. The row painters return the width and height they used as a two-element array, and two
 * static factories create preset forms.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using java.util;
using ext.ui;
using ext.util;
using bririlin.unity;
using bririlin.unity.ui;
using bririlin.unity.util;
using main;
using surface;
using data;
using game;
using game.map;

namespace form
{
	public partial class SubForm : MyFormBase, java.lang.JRunnable 
	{
		/// <summary>
		/// Paints one race-record row 199 wide and 16 high; obj must be a RallyData. A selected row
		/// gets a filled background, and its cursor marker is queued with AddDelayPaintBuffer
		/// instead of being drawn now. It returns {199, 16} and does not use index, touchType or
		/// touchValue.
		/// </summary>
		private int[] DrawAllInfoRaceRecordBox(Graphics g, int x, int y, object obj, bool select, int index, int touchType = -1, int touchValue = -1)
		{
			int heightOne = 16;
			
			if(select)
			{
				g.SetColor(AppData.COLOR_COMMAND_BG);
				g.FillRect(x, y, 199, heightOne);
				
				view_.AddDelayPaintBuffer(g, apdat_.resCom_, x + 199, y + heightOne / 2, 2);
			}
			
			RallyData data = (RallyData)obj;
			
			g.SetColor(AppData.COLOR_FONT_BLACK);
			
			if(data.IsWin())
			{
				apdat_.DrawStateIcon(g, x + 2, y + 1, 14);
			}
			
			g.DrawString(data.name_, x + 6 + 16, y + 1 + 3);
		    
			// A negative clearTime_ means there is no record, so a fixed right-aligned text takes
			// the place where RaceForm.DrawTime would draw.
			if(data.clearTime_ < 0)
			{
				g.SetColor(AppData.COLOR_FONT_BLACK);
				g.DrawString(LT("記録なし"), x + 199 - 12 + 6, y + 4, Graphics.RIGHT|Graphics.TOP);
			}
			else
			{
				RaceForm.DrawTime(g, data.clearTime_, x + 199 - 12 + 6, y + 4);
			}
				
			// The separator is drawn one pixel below the row, outside the 16-pixel height the
			// method returns.
			g.SetColor(62, 67, 75);
			g.FillRect(x, y + heightOne + 1, 199, 1);
			
			return new int[]{199, heightOne};
		}
		
		
		
		/// <summary>
		/// Paints one summary row from an object[] of {string name, int number, int icon index};
		/// any other shape fails at the casts. Icon index -2 draws the number with comma grouping,
		/// 0 or above draws that icon before the number, and any other negative value draws only
		/// the number. Returns {207, 14}.
		/// </summary>
		private int[] DrawAllInfoBox(Graphics g, int x, int y, object obj, bool select, int index, int touchType = -1, int touchValue = -1)
		{
			object[] pair = (object[])obj;
			string name = (string)pair[0];
			int num = (int)pair[1];
			int iconIndex = (int)pair[2];
			
			g.SetColor(AppData.COLOR_FONT_BLACK);
			g.DrawString(name, x + 18, y + 4 - 1);
			
			// The number sits 40 pixels left of the x + 185 column. For example, at x = 10 the
			// number starts at 155 while the icon is drawn at 179.
			int ofsx = -40;
			
			if(iconIndex == -2)
			{
				HumanCustomer.ExpMulObj.DrawCommaNum(g, num, x + 185 + ofsx, y + 6, 1, 17);
			}
			else if(0 <= iconIndex)
			{
				int iconY = 0;
				
				if(iconIndex == 21)
				{
					iconY = 1;
				}
				
				apdat_.resCom_.DrawSeb(g, x + 185 - 16, y + 4 + iconY, 15, iconIndex);
				apdat_.DrawNumImage(g, 15, num, x + 185 + ofsx, y + 4);
			}
			else
			{
				apdat_.DrawNumImage(g, 15, num, x + 185 + ofsx, y + 4);
			}
			
			g.SetColor(200, 200, 200);
			g.FillRect(x + 2, y + 14 + 1, 207, 1);
			
			return new int[]{207, 14};
		}
		
		/// <summary>
		/// ScrollList gets a SetList delegate instead of a ready list. The delegate keeps customers
		/// in customerList_ order and skips any with noUse_ equal to 0 or find_ equal to 1.
		/// </summary>
		private void InitCustomerList()
		{
			ScrollList.SetList setList = delegate() {
				List<object> ret = new List<object>();
				
				for(int i=0; i<apdat_.customerList_.Length; i++)
				{
					Customer e = apdat_.customerList_[i];
					
					if(e.noUse_ == 0 || e.find_ == 1)
					{
						continue;
					}
					
					ret.Add(e);
				}
				
				return ret;
			};
			
			scrollList_ = new ScrollList(setList, 4, 32, 1, 0);
		}
		
		/// <summary>
		/// Step 0 is the list: KEY_L opens the detail view (step 1), and soft label 3 returns
		/// Pop()'s result. Step 1 moves the selection with wraparound, and soft label 3 returns to
		/// the list and resets the scroll camera. Every other path returns true so the form stays.
		/// </summary>
		private bool ProCustomerList()
		{
			if(processStep_ == 0)
			{
				scrollList_.Update();
				
				if(canvas_.CheckKeyRepeat(Canvas.KEY_UP))
				{
					// Adding Length before the modulo keeps the page index in range. With 3 pages,
					// page 2 becomes (2 + 1 + 3) % 3 = 0.
					customerPage_ = (customerPage_+1+CUSTOMER_PAGE_LIST.Length) % CUSTOMER_PAGE_LIST.Length;
				}
				
				if(canvas_.CheckKeyPulse(Canvas.KEY_L))
				{
					processStep_ = 1;
				}
				else if(apdat_.IsPushSoftLabel(3))
				{
					return Pop();
				}
			}
			else if(processStep_ == 1)
			{
				int num = scrollList_.list_.Count;
				
				if(canvas_.CheckKeyRepeat(Canvas.KEY_UP))
				{
					// With 5 items, moving up from 0 gives (0 - 1 + 5) % 5 = 4, and moving down
					// from 4 gives 0.
					scrollList_.select_ = (scrollList_.select_ - 1 + num) % num;
				}
				
				if(canvas_.CheckKeyRepeat(Canvas.KEY_DN))
				{
					scrollList_.select_ = (scrollList_.select_ + 1 + num) % num;
				}
				
				if(apdat_.IsPushSoftLabel(3))
				{
					processStep_ = 0;
					scrollList_.ResetCamera();
				}
			}
			
			return true;
		}
		
		/// <summary>
		/// Draws whichever step ProCustomerList is in. In step 1, human_ is rebuilt only when its
		/// model is not the selected Customer, so one HumanCustomer serves every frame while the
		/// selection stays the same.
		/// </summary>
		private void DrawCustomerList(Graphics g)
		{
			if(processStep_ == 0)
			{
				DrawWindow(g, 224, 173, 0, WINDOW_OFFSET_Y, LT("お客一覧"));
				
				g.SetColor(0, 84, 255);
				g.DrawString(LT("◆<0>にやって来るお客様◆", apdat_.player_.saveName_), 112, 23, Graphics.HCENTER);
				
				apdat_.DrawBox(g, 10, 36, 203, 131);
				
				scrollList_.DrawScrollBar(g, 215, 37, 130, true, true);
				scrollList_.DrawList(g, 12, 37, 1, 37, 221, 129, DrawListBox);
				
				DrawDecideButton(g, LT("情報切替"), 112, 175, true, true, true, Click(17));	// 上: ProCustomerList switches on KEY_UP
			}
			else if(processStep_ == 1)
			{
				Customer data = scrollList_.GetSelectItem<Customer>();
				
				if(human_ == null || human_.GetModel() != data)
				{
					human_ = new game.HumanCustomer(data, 0);
				}
				
				_DrawCustomerDetail(g, scrollList_.select_, scrollList_.list_.Count);
			}
		}
		
		/// <summary>
		/// InitBuild2 later searches every tab for object_, then opens the first tab that holds it
		/// with that entry selected.
		/// </summary>
		public static SubForm CreateReturnBuild(object obj)
		{
			SubForm f = new SubForm(TYPE_BUILD_2);
			
			f.object_ = obj;
			
			return f;
		}
		
		/// <summary>
		/// Replaces scrollList_ with a list over the tab's content_, then pads list_ with nulls to
		/// at least showMax_ entries and to an even count. For example, 5 items with showMax_ 8
		/// become 8, and 9 items become 10. Null entries match none of the type checks in
		/// DrawBuild2, so they show as empty tile frames.
		/// </summary>
		private void ChangeBuildScrollList(BuildTab bTab)
		{
			scrollList_ = new ScrollList(bTab.content_, bTab.showMax_, 64, bTab.div_, 0);
			
			int num = scrollList_.list_.Count;
			int max = scrollList_.showMax_;
			
			if(num < max)
			{
				num = max;
			}
			
			if(num % 2 == 1)
			{
				num++;
			}
			
			while(scrollList_.list_.Count < num)
			{
				scrollList_.list_.Add(null);
			}
		}
		
		/// <summary>
		/// Fills ary1_ with one BuildTab per TAB_LIST entry and adds command entries to the first
		/// tab. Markers -2 and -1 go at the end, -3 goes at the front when event flag 7 is set, and
		/// -4 goes at index 5 or 6. It then records the layout and, when object_ is set, jumps to
		/// that object.
		/// </summary>
		private void InitBuild2()
		{
			ary1_ = new Vector();
			
			int i = 0;
			
			for(i=0; i<BuildTab.TAB_LIST.Length; i++)
			{
				ary1_.Add(new BuildTab(i));
			}
			
			BuildTab tab = (BuildTab)ary1_.FirstElement();
			

			List<WallDoor> wlist = new List<WallDoor>();
			List<WallDoor> dlist = new List<WallDoor>();
			
			value5_ = 0;
			value6_ = 0;
			
			if(1 < wlist.Count)
			{
				tab.content_.Add(wlist);
			}
			
			if(1 < dlist.Count)
			{
				tab.content_.Add(dlist);
			}
			
			// Each command is a one-element int[] that ProBuild2 and DrawBuild2 branch on: -1
			// destruct, -2 replace, -3 develop, -4 the billing form.
			tab.content_.Add(new int[]{-2});
			tab.content_.Add(new int[]{-1});
			
			if(apdat_.player_.CheckEventFlag(7))
			{
				tab.content_.Insert(0, new int[]{-3});
			}
			
			// The index for -4 is 5 when event 33 passes CheckEvent and 6 otherwise. It is counted
			// after any -3 entry has been put at the front.
			int num = 5;
			
			if(!apdat_.eventList_[33].CheckEvent())
			{
				num = 6;
			}
			
			tab.content_.Insert(num, new int[]{-4});
			
			// value4_ is 1 for a layout taller than wide and 0 otherwise. ProBuild2 compares it
			// with the current view each frame to catch a rotation.
			value4_ = 1;

			if(view_.GetGameHeight() < view_.GetGameWidth())
			{
				value4_ = 0;
			}
		
			ChangeBuildScrollList(tab);
			
			// The first tab whose CheckLength accepts the IndexOf result becomes both tab_ and
			// value1_. The list is rebuilt for that tab, and the scroll is forced to the found
			// entry.
			if(object_ != null)
			{
				for(i=0; i<ary1_.Size(); i++)
				{
					tab = (BuildTab)ary1_.ElementAt(i);
					int p = tab.content_.IndexOf(object_);
					
					if(tab.content_.CheckLength(p))
					{
						value1_ = tab_ = i;
						
						ChangeBuildScrollList(tab);
						scrollList_.select_ = p;
						scrollList_.ForceUpdateSlipScroll();
						scrollList_.Update();
						
						break;
					}
				}
			}
			
			// value7_ and value8_ drive the animation on the -4 tile in DrawBuild2, starting in
			// the waiting state with frame count 0.
			value7_ = 1;
			value8_ = 0;
		}
		
		/// <summary>
		/// Each frame returns early while event 33's ExeEvent(-99) returns true. frame_ counts
		/// frames and drops back to 0 when the selection or tab changes.
		/// </summary>
		private bool ProBuild2()
		{
			if(apdat_.eventList_[33].ExeEvent(-99))
			{
				return true;
			}
			
			frame_++;
			
			if(value2_ != select_ || value3_ != tab_)
			{
				value2_ = scrollList_.select_;
				value3_ = tab_;
				
				frame_ = 0;
			}
			
			BuildTab tab = (BuildTab)ary1_.ElementAt(tab_);
			
			int sel = scrollList_.select_;
			int tab_ofs = tab_;
			
			scrollList_.Update();
			
			// State 2 with the selection in the leftmost column moves to the previous tab, and
			// state 3 in the rightmost column moves to the next, both wrapping. With div_ 2 and
			// sel 3, 3 % 2 = 1 = div_ - 1, so the next tab opens; with two tabs, tab 1 wraps to 0.
			if(scrollList_.slipScrollControlKeyState_[2] && sel % tab.div_ == 0)
			{
				tab_ = (tab_ - 1 + ary1_.Size()) % ary1_.Size();
				
				tab = (BuildTab)ary1_.ElementAt(tab_);
			}
			else if(scrollList_.slipScrollControlKeyState_[3] && sel % tab.div_ == tab.div_ - 1)
			{
				tab_ = (tab_ + 1 + ary1_.Size()) % ary1_.Size();
				
				tab = (BuildTab)ary1_.ElementAt(tab_);
			}
			
			if(sel != scrollList_.select_ || tab_ofs != tab_ || tab_ != value1_)
			{
				frame_ = 0;
			}
			
			sbyte value = view_.GetGameHeight() >= view_.GetGameWidth() ? (sbyte)1 : (sbyte)0;
			bool backgroundChange = false;
			
			if(value != value4_)
			{
				value4_ = value;
				backgroundChange = true;
			}
			
			// value1_ is the tab the list was last built for. A mismatch with tab_, a tab step
			// this frame or a rotation all rebuild the list, and rebuilding resets the selection
			// to the new list's state.
			if(tab_ofs != tab_ || tab_ != value1_ || backgroundChange)
			{
				value1_ = tab_;
				ChangeBuildScrollList((BuildTab)ary1_.ElementAt(tab_));
			}
			
			object obj = scrollList_.GetSelectItem<object>();
			
			SetSoftLabel(69, 3);
			
			if(apdat_.IsPushSoftLabel(69)){
				return Push(new SubForm(TYPE_SPOT_DICTIONARY));
			}
			
			// KEY_L acts on the selected item. Commands switch frmGame_ into a mode and make it
			// current. A ChipModel is accepted only when GetNoBuildReason is 0. A LiftModel needs
			// enough money and a remaining lift count above 0 before it also runs event 42.
			// Padding nulls do nothing.
			if(canvas_.CheckKeyPulse(Canvas.KEY_L))
			{
				if(obj is int[])
				{
					int v = ((int[])obj)[0];
					
					if(v == -1)
					{
						apdat_.frmGame_.DestructMode(0);
						apdat_.frmGame_.buildEffectWait_ = 0;
						
						formMan_.ChangeCurrentForm(apdat_.frmGame_, false);
					}
					else if(v == -2)
					{
						apdat_.frmGame_.ReplaceMode(null);
						formMan_.ChangeCurrentForm(apdat_.frmGame_, false);
					}
					else if(v == -3)
					{
						apdat_.RemoveAllPopup();
						apdat_.AddPopup(LT("ｹﾞﾚﾝﾃﾞの<co=70,200,60>緑枠</co>をタッチで開拓"));
						
						apdat_.frmGame_.DevelopMode();
						formMan_.ChangeCurrentForm(apdat_.frmGame_, false);
					}
					else if(v == -4)
					{
						return Push(new system.form.BillingForm(5));
					}
				}
				else if(obj is ChipModel)
				{
					ChipModel model = (ChipModel)obj;
					
					if(model.GetNoBuildReason() == 0)
					{
						apdat_.frmGame_.BuildMode(model.id_, -1);
						apdat_.frmGame_.buildEffectWait_ = 0;
						
						formMan_.ChangeCurrentForm(apdat_.frmGame_, false);
					}
					
					return true;
				}
				else if(obj is LiftModel)
				{
					if(apdat_.player_.GetMoney() < (obj as LiftModel).buildCost_)
					{
						return true;
					}
					
					if(apdat_.player_.GetBuildLiftNum() <= 0)
					{
						return true;
					}
					
					apdat_.frmGame_.BuildLiftMode((LiftModel)obj);
					formMan_.ChangeCurrentForm(apdat_.frmGame_, false);
					
					apdat_.eventList_[42].ExeEvent(-99);
				}
			}
			else if(apdat_.IsPushSoftLabel(3))
			{
				return Pop();
			}
			
			return true;
		}
		
		/// <summary>
		/// Panel size depends on layout: 224×219 when tall, 299×164 in landscape, and 224×155 when
		/// less than 270 pixels remain below the map view. In that last case returnMenu also makes
		/// the list 64 pixels shorter.
		/// </summary>
		private void DrawBuild2(Graphics g)
		{
			int ofsx = 224;
			int ofsy = 219;
			int ofsy2 = WINDOW_OFFSET_Y;
			bool returnMenu = false;
				
			if(value4_ == 0)
			{
				ofsy2 = MapFormBase.VIEW_Y / 2;
				ofsx = 299;
				ofsy = 164;
			}
			else if(view_.GetGameHeight() - MapFormBase.VIEW_Y < 270)
			{
				ofsx = 224;
				ofsy = 155;
				returnMenu = true;
			}
			
			Lib.SetCenterOrigin(g, ofsx, ofsy);
			g.SetOrigin(g.GetOriginX(), g.GetOriginY() - ofsy2);
			
			Lib.DrawRepeatBox(g, apdat_.resWindow_, 75, -2, -1, ofsx + 2, ofsy + 1, 0.5f);
			
			for(int i=0; i<ary1_.Size(); i++)
			{
				BuildTab t = (BuildTab)ary1_.ElementAt(i);
				// Tabs are 50 pixels apart; with ofsx 224 the first tab starts at x 12 and the
				// second at 62.
				int tx = (ofsx-199)/2 + i * 50;
				int ty = 2;
				int tw = 45;
				int th = 24;
				
				apdat_.resWindow_.DrawSeb(g, tx, ty, 6, tab_ != i ? 0 : 1);
				
				bool newMark = t.IsNew();
				
				if(newMark)
				{
					DrawNewMark(g, tx, ty - 5, true);
				}
				
				g.SetColor(i != tab_ ? Graphics.GetColorOfRGB(255, 255, 255) : AppData.COLOR_FONT_BLACK);
				g.PushFont(11);
				g.DrawString2(t.GetName(), tx + tw/2, ty + th/2 - 1, 34);
				g.PopFont();
				
				if(t.tab_ == 0 && apdat_.player_.IsBuildWarning())
				{
					apdat_.resWindow_.DrawSeb(g, tx + 50 - 2 - 12 - 2, ty - 1 + 4 + 2, 57);
				}
				
				GameView.AddTouch(g, GameView.TOUCH_RIGHT, tx - 2, ty, tw + 4, th, 1703936 | i);
			}
			
			int sx = 192;
			int sy = 192 + (!returnMenu ? 0 : -64);
			int ofsx2 = 2;
			int listX = 12;
			int listY = 26;
			
			if(value4_ == 0)
			{
				ofsx2 = 0;
				sx = 281;
				sy = 128;
				listX = 5;
				listY = 29;
			}
			
			// Repeats the padding count from ChangeBuildScrollList so the touch scroll area covers
			// the padded rows.
			BuildTab tab = (BuildTab)ary1_.ElementAt(tab_);
			int num = tab.content_.Count;
			int max = tab.showMax_;
			
			if(num < max)
			{
				num = max;
			}
			
			if(num % 2 == 1)
			{
				num++;
			}
			
			scrollList_.AddTouchSlipScroll(g, listX, listY, sx, sy, 64, num, max + tab.div_, tab.div_);
			scrollList_.DrawScrollBar(g, listX + sx + 3 + ofsx2, listY, sy, true, false);
			
			g.SetClip(listX, listY, sx, sy);
			
			// Draws only the visible window: showMax_ tiles from scrollValue_ plus one more row of
			// div_ tiles, which fills the row that camY_ scrolls partly into view.
			for(int i=scrollList_.scrollValue_; i<scrollList_.scrollValue_ + max + tab.div_; i++)
			{
				object obj = scrollList_.GetSelectItem(i);
				bool cursor = i == scrollList_.select_;
				
				int ww = value4_ != 0 ? 101 : 95;
				// Tiles run in row-major order with 64-pixel rows. With div_ 2 in the tall layout,
				// tile 5 is in column 1 at listX + 102 and row 2 at listY + 129 - camY_.
				int x = listX + 1 + i % tab.div_ * ww;
				int y = listY + 1 + i / tab.div_ * 64 - (int)scrollList_.camY_;
				int w = 90;
				int h = 62;
				
				g.PushMatrix(Matrix.Scale(0.5f, 0.5f, 0, 0));
				apdat_.resWindow_.DrawSeb(g, x, y, 76, !cursor ? 0 : 1);
				g.PopMatrix();
				
				scrollList_.AddTouchSlipClick(g, x, y, w, h, 1966080 | i, true);
				
				// The tile's inner clip is inset 1 pixel, or 4 pixels on the cursor tile to match
				// its frame.
				if(!cursor)
				{
					g.ClipRect(x + 1, y + 1, w - 2, h - 2, true);
				}
				else
				{
					g.ClipRect(x + 4, y + 4, w - 8, h - 8, true);
				}
				
				if(obj is ChipModel)
				{
					ChipModel data = (ChipModel)obj;
					int reason = data.GetNoBuildReason();
					
					data.DrawCenter(g, x, y, w, h);
					
					if(reason != 0)
					{
						Lib.SetAlpha(g, 128);
						
						g.SetColor(0, 0, 0);
						g.FillRect(x + 1, y + 1, w - 2, h - 2);
						
						Lib.ClearAlpha(g);
					}
					
					data.newDelete_ = 0;
					
					// A positive room or locker wait count takes priority over the new mark, and
					// it replaces the build-type icon with a warning icon and the wait info.
					int hp = 0;
					
					if(data.type_ == Map.TYPE_HOTEL && data.buildHotelType_ == 5 && apdat_.player_.IsRoomWarning())
					{
						hp = apdat_.player_.GetRoomWaitNum();
					}
					else if(data.type_ == Map.TYPE_HOTEL && data.buildHotelType_ == 3 && apdat_.player_.IsLockerWarning())
					{
						hp = apdat_.player_.GetLockerWaitNum();
					}
					else if (data.new_ == 0)
					{
						DrawNewMark(g, x + 2, y + 2, true);
					}
					
					if(0 < hp)
					{
						apdat_.resWindow_.DrawSeb(g, x + 3, y + 4, 57);
						
						int xx = x + 24;
						int yy = y + h - 11 - 2 + (!cursor ? -1 : -4);
						
						apdat_.player_.DrawWaitInfo(g, hp, xx, yy);
					}
					else
					{
						data.DrawBuildTypeIcon(g, x + 3, y + 49 + (!cursor ? 0 : -3));
					}
					
					if(data.noNumLimit_ == 1)
					{
						apdat_.DrawNumImage(g, 57, ":" + data.GetNum(), x + w - 5, y + 5, 0, 4);
					}
				}
				else if(obj is int[])
				{
					int v = ((int[])obj)[0];
					
					if(v == -1)
					{
						apdat_.resGame_.DrawSeb(g, x + (w - Map.CHIP_W)/2, y + (h - Map.CHIP_H)/2, 0);
					}
					else if(v == -2)
					{
						apdat_.resCom_.DrawSeb(g, x + 8, y - 12 + 16, 18);
					}
					else if(v == -3)
					{
						apdat_.resGame_.DrawSeb(g, x + (w - Map.CHIP_W)/2, y + (h - Map.CHIP_H)/2, 38);
					}
					else if(v == -4)
					{
						int[] area = Lib.ClipArea(g, x, y, w, h);
						
						if(area != null)
						{
							// k is the visible percentage of the tile's height, rescaled so that
							// 96 percent counts as full. With h 62 and 60 pixels visible, 6000 /
							// 62 = 96, then 96 × 100 / 96 = 100.
							int k = area[3] * 100 / h;
							
							k = k * 100 / 96;
							
							// max2 = (GetMaxFrame() + 1) × 2, so a value of 4 gives 10 steps at
							// two draws per sprite frame.
							int max2 = apdat_.resWindow_.seb[101].GetMaxFrame();
							
							max2 ++;
							max2 *= 2;
							
							int n = max2 * k / 100;
							
							// State 1 waits until the tile is fully visible, then state 0 plays.
							// While fully visible, value8_ rises by one per draw up to max2. Below
							// 90 percent it follows n in proportion to visibility, and at 0 it
							// goes back to waiting. Between 90 and 100 percent it holds.
							if(value7_ == 1)
							{
								if(100 <= k)
								{
									value7_ = 0;
								}
							}
							else if(value7_ == 0)
							{
								if(100 <= k)
								{
									value8_ ++;
									
									if(max2 < value8_)
									{
										value8_ = max2;
									}
								}
								else if(k < 90)
								{
									value8_ = n;
									
									if(value8_ <= 0)
									{
										value8_ = 0;
										value7_ = 1;
									}
								}
							}
							
							// ind2 of -1 draws nothing. With max2 10, value8_ from 2 to 9 shows
							// frames 0 to 3, and at 10 frame 3 stays with the balloon added.
							int ind2 = value8_/2 - 1;
							bool newM = Billing.SearchNewMark();
							
							if(0 <= ind2)
							{
								if(value8_ < max2)
								{
									apdat_.resWindow_.DrawSeb(g, x, y, 101, ind2);
								}
								else
								{
									apdat_.resWindow_.DrawSeb(g, x, y, 101, max2/2-1 - 1);
									
									apdat_.resWindow_.DrawSeb(g, x + 10, y + 21, 102);
									int[] offset = apdat_.resWindow_.seb[102].GetSprite(0, 1);
									
									g.SetColor(0, 94, 226);
									BalloonData.DrawString(g, "Welcome!!", 10 + x + offset[6] + offset[4], 21 + y + offset[7], 34, 9);
									
									if(newM)
									{
										DrawNewMark(g, x + 2, y + h - 12 - 2, true);
									}
								}
							}
						}
					}
				}
				else if(obj is LiftModel)
				{
					LiftModel data = (LiftModel)obj;
					
					data.Draw(g, x + 2, y + 2);
					
					// A lift is dimmed under the same money and lift-count conditions that make
					// ProBuild2 refuse it.
					if(apdat_.player_.GetMoney() < data.buildCost_ || apdat_.player_.GetBuildLiftNum() <= 0)
					{
						Lib.SetAlpha(g, 128);
						
						g.SetColor(0, 0, 0);
						g.FillRect(x + 1, y + 1, w - 2, h - 2);
						
						Lib.ClearAlpha(g);
					}
					
					data.newDelete_ = 0;
					
					if(data.new_ == 0)
					{
						DrawNewMark(g, x + 2, y + 2, true);
					}
				}
				else if(obj is List<WallDoor>)
				{
					List<WallDoor> list = (List<WallDoor>)obj;
					
					if(list.Count <= 0)
					{
						continue;
					}
					
					bool newMark = false;
					
					for(int j=0; j<list.Count; j++)
					{
						list[j].newDelete_ = 0;
						
						if(list[j].new_ == 0)
						{
							newMark = true;
						}
					}
					
					// A type 1 list shows entry value5_, and any other list shows entry value6_;
					// InitBuild2 sets both to 0. The sprite group used is 4 or 6.
					int ind = list[0].type_ != 1 ? value6_ : value5_;
					int seb = list[0].type_ != 1 ? 6 : 4;
					WallDoor data = list[ind];
					int[][] s = apdat_.resWall_.seb[0].GetSprites(seb);
					int xx = x + (w - 60)/2;
					int yy = y + 30;
					
					if(data.type_ == 1)
					{
						yy += 15;
					}
					
					// A sprite part is drawn only when its a[1] layer matches the item: layer 0
					// for type 2 and layer 1 for type 1, using the image at wall_[0].
					for(int k=0; k<s.Length; k++)
					{
						int[] a = s[k];
						
						Image img = null;
						
						if(a[1] == 0 && data.type_ == 2)
						{
							img = apdat_.resWall_.img[data.wall_[0]];
						}
						
						if(a[1] == 1 && data.type_ == 1)
						{
							img = apdat_.resWall_.img[data.wall_[0]];
						}
						
						if(img == null)
						{
							continue;
						}
						
						g.DrawImage(img, xx + a[6], yy + a[7], a[2], a[3], a[4], a[5]);
					}
					
					if(newMark)
					{
						DrawNewMark(g, x + 2, y + 2, true);
					}
					
					int xx2 = 0;
					int yy2 = 0;
					
					if(cursor)
					{
						xx2 = -3;
						yy2 = 2;
					}
					
					g.SetColor(20, 20, 255);
					g.DrawStringBold((ind+1) + "/" + list.Count, x + w - 2 + xx2, y + 2 + yy2, Graphics.GetColorOfRGB(255,255,255), Graphics.RIGHT|Graphics.TOP);
				}
				
				g.PopClip();
			}
			
			g.ClearClip();
			
			// The bar's item is read straight from content_. If the selection is out of range, o
			// stays null and DrawBuildInfoBar draws only the empty bar.
			object o = null;
			
			if(tab.content_.CheckLength(scrollList_.select_))
			{
				o = tab.content_.ElementAt(scrollList_.select_);
			}
			
			DrawBuildInfoBar(g, o, (ofsx-198)/2, ofsy + 4);
			
			// The spot balloon always shows when more than 295 pixels remain below the map view;
			// otherwise it shows only while loopCounter_ is under 40.
			bool flag6 = (0 < view_.GetGameHeight() - MapFormBase.VIEW_Y - 295);
			
			if(flag6 || (!flag6 && loopCounter_ < 40))
			{
				int spCnt = 0;
				
				for(int i=0; i<apdat_.spotList_.Length; i++)
				{
					Spot e = apdat_.spotList_[i];

					if(e.active_)
					{
						spCnt ++;
					}
				}
				
				if(0 < spCnt)
				{
					g.PushOrigin(0, 0);
					g.SetColor(20, 20, 255);
					
					BalloonData.DrawFukidashi(g, LT("", spCnt), 35, view_.GetGameHeight() - view_.GetSideSoftHeight(), false);
					
					g.PopOrigin();
				}
			}
		}
		
		/// <summary>
		/// Draws the info bar for the selected item. The -4 entry gets no bar, commands get a text
		/// line, and chips and lifts get an icon, name, cost and explanation. For lifts, every
		/// other 40-count phase of loopCounter_ swaps the name for the remaining lift count and
		/// hides the cost.
		/// </summary>
		private void DrawBuildInfoBar(Graphics g, object o, int x, int y)
		{
			if(o is int[] && ((int[])o)[0] == -4)
			{
				
			}
			else
			{
				int w = 198;
				
				Lib.DrawRepeatBox(g, apdat_.resWindow_, 77, x, y, w, -1, 0.5f);
				
				if(o is int[])
				{
					int v = ((int[])o)[0];
					string s = string.Empty;
					
					if(v == -1)
					{
						s = LT("施設を撤去します");
					}
					else if(v == -2)
					{
						s = LT("施設を配置換えします");
					}
					else if(v == -3)
					{
						s = LT("ゲレンデを開拓し、<co=20,20,255>資源</co>を獲得します");
						
						g.SetColor(AppData.COLOR_FONT_BLACK);
						g.PushFont(10);
						g.DrawString(LT("開拓"), x + 37 - 6, y + 2 + 1);
						g.PopFont();
						
						apdat_.resWindow_.DrawSeb(g, x + 14, y + 1, 13, 15);
					}
					
					// Any other int[] value leaves s empty, so only the bar is drawn.
					if(s.Length <= 0)
					{
						return;
					}
					
					g.SetColor(AppData.COLOR_FONT_BLACK);
					g.PushFont(10);
					g.DrawString2(s, x + w/2, y + 21, 34);
					g.PopFont();
				}
				else if(o is ChipModel || o is LiftModel)
				{
					string name = string.Empty;
					int num = 0;
					string ss = string.Empty;
					
					int subType = 0;
					
					if(o is ChipModel)
					{
						ChipModel model = (ChipModel)o;
						
						name = model.name_;
						num = model.buildCost_;
						subType = model.buildSubType_;
						ss = model.explain_;
					}
					else if(o is LiftModel)
					{
						LiftModel l = (LiftModel)o;
						
						name = l.name_;
						num = l.buildCost_;
						subType = 1;
						ss = l.explain_;
						
						if(loopCounter_ / 40 % 2 == 0)
						{
							name = StringUtil.Replace(LT("ｹﾞﾚﾝﾃﾞ全体であと <0>台"), "" + apdat_.player_.GetBuildLiftNum());
						}
					}
					
					if(0 <= subType)
					{
						apdat_.resWindow_.DrawSeb(g, x + 14, y + 1, 13, subType);
					}
					
					g.SetColor(AppData.COLOR_FONT_BLACK);
					g.PushFont(10);
					g.DrawString(name, x + 37 - 6, y + 2 + 1);
					g.PopFont();
					
					if(o is LiftModel && loopCounter_ / 40 % 2 == 0)
					{
						
					}
					else
					{
						
						// k is the cost's digit width at 8 pixels each plus 8; it places the coin
						// icon to the left of the right-aligned number. If GetNumWidth returns 4,
						// k is 40.
						int k = Lib.GetNumWidth(num) * 8 + 8;
						
						// When the cost can't be paid, a balloon is queued that bobs one pixel
						// every 12 counts, and DrawCommaNum receives the cost negated.
						if(apdat_.player_.GetMoney() < num)
						{
							view_.AddDelayPaintBuffer(g, delegate(Graphics render, float posX, float posY) {
								BalloonData.DrawFukidashi(render, 0, posX, posY, false);
							}, x + 178 - k/2, y + loopCounter_ / 12 % 2);
							
							num = -num;
						}
						
						apdat_.resCom_.DrawSeb(g, x + 178 - k - 16 - 2, y + 3, 40);
						Lib.DrawCommaNum(g, num, x + 178, y + 3, Graphics.RIGHT|Graphics.TOP, 1);
					}
					
					g.PushFont(10);
					g.SetColor(AppData.COLOR_FONT_BLACK);
					g.DrawString2(ss, x + 14, y + 16 + 1);
					g.PopFont();
				}
			}
		}
		
		/// <summary>
		/// Creates a TYPE_FIND_PROCESS_SKILL form that carries id in value1_.
		/// </summary>
		public static SubForm CreateFindProcessSkill(int id)
		{
			SubForm f = new SubForm(TYPE_FIND_PROCESS_SKILL);
			
			f.value1_ = id;
			
			return f;
		}
	}
}
