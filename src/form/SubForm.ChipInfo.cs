/*
 * Draws the facility-information window for the building on the selected map chip, choosing each
 * page's content from the page id in chipPage_ at index chipPageScroll_ and from the model's
 * type_, buildHotelType_ and buildPisteType_. The main DrawChipInfo sets up the window and a
 * content box, then draws one of these: a stats table, an interest grid, a list of influencing
 * facilities, the goods page, a rental list, a harvest list, or the generic layout in
 * DrawChipInfo(Graphics, ChipModel). The list pages share scrollList_, and each row is drawn by
 * DrawBuildComboBox, which switches on the item's runtime type. In mode_ 1 a bottom bar shows the
 * count held in value1_, which InitHotelExtension also writes. GetExtensionBBox returns the tile
 * bounding box of a chip list.
 */
using System;
using System.Collections.Generic;
using java.lang;
using bririlin;
using bririlin.unity.ui;
using bririlin.unity.util;
using UnityEngine.SceneManagement;
using System.Linq;
using ext.util;
using main;
using ext.ui;
using game.map;
using data;
using game;


namespace form
{
	public partial class SubForm : MyFormBase, JRunnable
	{
		/// <summary>
		/// Draws the full info window for chip_. It resolves the page id, adjusts the content box
		/// for that page, draws the shared header, and then branches on model.type_ to draw the
		/// page body and any buttons.
		/// </summary>
		private void DrawChipInfo(Graphics g)
		{
			ChipModel model = chip_.building_.GetModel ();
			// page becomes -1 when the CheckLength test fails. For non-interest type 7 models, -1
			// falls into the generic layout. For the interest branch, no page body matches -1.
			int page = ext.util.Lib.CheckLength(chipPage_, chipPageScroll_) ? chipPage_[chipPageScroll_] : -1;
			int px = 10;
			int py = 36;
			int pw = 203;
			int ph = 131;
			
			// The box starts at y 36, height 131. Page 1 moves the top to 24 and keeps the height.
			// Pages 2 and 5 give y 24 and height 145. Page 0 gives height 133. Page 4 gives y 24
			// and keeps height 131.
			if (page == 1) {
				py = 24;
			} else if (page == 2 || page == 5) {
				py -= 12;
				ph += 14;
			} else if (page == 0) {
				ph += 2;
			} else if (page == 4) {
				py -= 12;
			}

			DrawWindow(g, 224, 173, 0, WINDOW_OFFSET_Y, LT ("施設情報"), chipPageScroll_, chipPage_.Count);
			
			// The returned array is read as x, y, width, height: box[0] + box[2] is the right edge
			// and box[3] the height. cx and cy are the inner origin, inset by 4.
			int[] box = apdat_.DrawBox (g, px, py, pw, ph, false);
			int cx = box[0] + 4;
			int cy = box[1] + 4;
			
			// The name and running cost are drawn only while the first page is scrolled in, 13 px
			// above the box top. The cost is right-aligned to the box's inner right edge.
			if (chipPageScroll_ == 0) {
				g.SetColor(AppData.COLOR_FONT_BLACK);
				g.DrawString(model.name_, box[0] + 4, box[1] - 14 + 1);

				g.SetColor(AppData.COLOR_FONT_BLUE);
				g.DrawString(LT("維持費"), box[0] + box[2] - 4 - 48 - 2, box[1] - 14 + 1, Graphics.RIGHT);
				Lib.DrawMoney (g, model.GetRunningCost(), box[0] + box[2] - 4, box[1] - 14 + 1, Graphics.RIGHT);
			}
			
			if (model.type_ == 7) {
				// Type 7 models that are interest chips or have buildHotelType_ 2 get the
				// multi-page layout. Every other type 7 model goes to the else branch further
				// down.
				if (model.IsInterestChip() || model.buildHotelType_ == 2) {
					Building building = (Building)chip_.building_;
					
					if (page == 0) {//基本情報
						// On page 0, hotel type 2 falls back to the generic layout, so the stats
						// table is drawn only for interest chips.
						if (model.buildHotelType_ == 2) {
							DrawChipInfo(g, model);
						} else {
							//アイコンと館内満足度
							model.DrawThumbnail(g, cx, cy);
							if (apdat_.player_.CheckEventFlag(9)) {
								model.DrawBonusLv(g, cx + 4, cy + 63 + 4, 45);
							}

							//数値表
							apdat_.DrawBox(g, 108, 54, 104, 49, true);
							// Each row holds a title, a value and an optional icon index. Index -1
							// draws resCom_ frame 40, and any other index is passed to
							// DrawManageIcon. Rows without an icon draw their title 16 px further
							// left.
							object[][] list = new object[][] {
								new object[] { LT("料金"), building.GetDefVisitFee(), -1 },
								new object[] { AppData.MANAGE_LIST[0][1], building.GetPopular(), 0 },
								new object[] { AppData.MANAGE_LIST[1][1], building.GetEnvironment(), 1 },
								new object[] { LT("ﾎﾞｰﾅｽ"), building.GetVisitFeeBonus() },
								new object[] { LT("一番人気"), building.GetMostPopular() },
							};

							// Rows are 16 px apart from cy + 1, and row 4 drops a further 2 px. rx
							// is the inner right edge, where every value is right-aligned.
							for (int i = 0; i < list.Length; i++) {
								int fx = cx + 90 + 10 - 4;
								int fy = cy + i * 16 + 1;
								int rx = box[0] + box[2] - 4;
								
								if (i == 4) {
									fy += 2;
								}

								object[] param = list[i];
								string title = (string)param[0];
								object obj = param[1];

								g.SetColor(AppData.COLOR_FONT_BLUE);
								g.DrawString (title, fx + (param.Length <= 2 ? 0 : 16), fy);
								
								//アイコンがあれば
								if (2 < param.Length) {
									int iconIndex = (int)param[2];
									if (iconIndex == -1) {
										apdat_.resCom_.DrawSeb(g, fx, fy, 40);
									} else {
										apdat_.DrawManageIcon (g, fx, fy - 2, iconIndex);
									}
								}

								//値
								if (i == 0) {
									// When the model has foods, the fee is shifted 12 px left to
									// leave room for resCom_ frame 72 beside it.
									if (0 < model.foodList_.Count) {
										Lib.DrawMoney (g, (int)obj, rx - 12, fy, Graphics.RIGHT);
										apdat_.resCom_.DrawSeb (g, rx - 4 - 5, fy + 2, 72);
									} else {
										Lib.DrawMoney (g, (int)obj, rx, fy, Graphics.RIGHT);
									}
								} else if (i == 1 || i == 2) {
									// Rows 1 and 2 use number-image set 38, row 3 is drawn with
									// comma grouping, and row 4 is a plain string. These casts
									// depend on the value types placed in the list above.
									apdat_.DrawNumImage (g, 38, (int)obj, rx, fy, 0, Graphics.RIGHT);
								} else if (i == 3) {
									Lib.DrawCommaNum (g, (int)obj, rx, fy, Graphics.RIGHT);
								} else if (i == 4) {
									g.SetColor (AppData.COLOR_FONT_BLACK);
									g.DrawString2 ((string)obj, rx, fy, Graphics.RIGHT);
								}
							}

							int[] cbox = DrawBoard(g, 12, 122, 0, 199);
							g.SetColor(255, 255, 255);
							g.PushFont(11);
							Lib.DrawString2(g, model.explain_, cbox[0] + cbox[2] / 2, cbox[1] + cbox[3] / 2, 34, Graphics.HCENTER);
							g.PopFont();
						}
					} else if (page == 1) {//興味
						// On page 1, scroll position 0 shows the interest box. Any other position
						// shows the guest-detail grid by age and gender.
						scrollList_.DrawScrollBar (g, box[0] + box[2] + 2, box[1] + 16 + 2, box[3] - 18, true);
						
						g.PushFont(11);
						g.DrawString (LT("興味が高いほどお客さんの満足度ｱｯﾌﾟ"), 112, 157, Graphics.HCENTER);
						g.PopFont();
						
						if (scrollList_.scrollValue_ == 0) {
							DrawFunBox (g, LT("<0>への興味", building.GetModel().name_), building.interest_, 50);
						} else {
							apdat_.resWindow_.DrawSeb (g, 11, 25, 30);
						
							g.SetColor (AppData.COLOR_FONT_BLACK);
							g.DrawString (LT("利用客詳細"), 111, 28, Graphics.HCENTER);

							// Pushing the current origin lets the PopOrigin after the grid restore
							// it. ox and oy shift only the column backgrounds and the number rows.
							g.PushOrigin(g.GetOriginX(), g.GetOriginY());
							int ox = -10;
							int oy = 10;
					
							g.SetColor(214, 255, 237);
							g.FillRect(95 + ox, 52 + oy, 52, 90);
							g.FillRect(163 + ox, 52 + oy, 52, 90);
							
							g.SetColor(17, 80, 255);
							g.DrawString (Customer.GENDER_LIST[0], 106, 47);
							g.SetColor(255, 2, 2);
							g.DrawString (Customer.GENDER_LIST[1], 172, 47);
							
							// interest_ is indexed [age][gender], with one row per age 24 px
							// apart. Cells whose interest is 0 or less are skipped. myIndex
							// flattens the pair into a sprite index: with two genders, age 2
							// gender 1 gives 5.
							for (int j = 0; j < building.interest_.Length; j++) {
								g.SetColor(AppData.COLOR_FONT_BLACK);
								g.DrawString (Customer.AGE_LIST[j], 26, 66 + 24 * j);
							
								for (int k = 0; k < building.interest_[j].Length; k++) {
									int type = building.interest_[j][k];
									int myIndex = building.interest_[j].Length * j + k;
									
									if (type <= 0)
										continue;
	
									g.SetColor(k != 0 ? Graphics.GetColorOfRGB(230, 0, 18) : Graphics.GetColorOfRGB(3, 96, 175));
	
									// With k = 0, dx is 83; with k = 1, dx is 151. That puts the
									// second column 68 px to the right. The guest count is
									// right-aligned 16 px inside the column.
									int dx = 95 + k * 68 - 12;
									int dy = 56 + j * 24;
									int bottomType = k != 0 ? 13 : 15;
									apdat_.DrawNumImage (g, bottomType, building.guestNum_[j][k], dx + 52 - 8 - 8, dy + oy, 0, Graphics.RIGHT);
									apdat_.resCom_.DrawSeb(g, dx + 52 - 8 - 8, dy + 1 + oy, bottomType, 21);
									
									// The clip limits the portrait sprite to a 30 by 22 area left
									// of the number. Age row 3 is nudged 2 px left. The winter
									// check selects sprite variant 0 in winter and 1 otherwise.
									g.PushClip(dx - 20 - 10, dy, 30, 22);
									Lib.DrawSebUV(g, apdat_.resWindow_, 49, dx - 6 + (j != 3 ? 0 : -2), dy + 26 + 5, myIndex, apdat_.IsWinter() ? 0 : 1, 0, null);
									g.PopClip();
								}
							}
							
							g.PopOrigin();
						}
					} else if (page == 2) {//影響を与えるアイテム
						apdat_.resWindow_.DrawSeb(g, box[0] + 1, box[1] + 1, 30);
						g.SetColor(AppData.COLOR_FONT_BLACK);
						g.DrawString(StringUtil.Replace(LT("<0>に影響のある施設"), model.name_), 112, box[1] + 3, Graphics.HCENTER);
					
						// Page 2 items are either object[] rows whose first entry is a BuildCombo,
						// or Spot objects. The board below describes the item at
						// scrollList_.select_.
						if (0 < scrollList_.list_.Count) {
							scrollList_.DrawScrollBar(g, box[0] + box[2] + 2, box[1] + 18, box[3] - 18, true);
							scrollList_.DrawList(g, box[0] + 2, box[1] + 1 + 16, box[0] - 20, box[1] + 1 + 16, box[2] + 40, 83, DrawBuildComboBox, false, true, true);
						
							int[] cbox = DrawBoard(g, 12, 122, 0, 199);

							object obj = scrollList_.GetSelectItem (scrollList_.select_);
							if (obj is object[]) {
								object[] param = (object[])obj;
						
								if (param[0] is BuildCombo) {
									BuildCombo combo = (BuildCombo)param[0];
							
									g.PushFont(10);
									g.SetColor(255, 255, 255);
									g.DrawString(LT("興味への影響"), cbox[0] + 4, cbox[1] + 4);
									g.PopFont();
							
									// Gender cells whose interest change is 0 are skipped.
									// Positive changes use colour 21 and sign frame 11, negative
									// ones colour 22 and frame 10. dx reduces to cbox[0] + 46*age
									// + 21*gender + 20, so age 1 gender 1 lands at cbox[0] + 87.
									for (int age = 0; age < combo.interest_.Length; age++) {
										for (int gender = 0; gender < combo.interest_[age].Length; gender++) {
											int val = combo.interest_[age][gender];
											int myIndex = combo.interest_[age].Length * age + gender;
											if (val == 0) continue;
									
											int dx = cbox[0] + 46 * age + 21 * gender + 6 - 4 - 2 + 20;
											int dy = cbox[1] + cbox[3] - 4;
									
											int color = val >= 0 ? 21 : 22;
											Lib.DrawSignNum(g, val, dx, dy - 26 + 2, 2, color, val >= 0 ? 11 : 10);
											g.PushClip(dx - 15, dy - 26 + 4, 30, 22);
											Lib.DrawSebUV(g, apdat_.resWindow_, 49, dx, dy + 3 + 4 + 2, myIndex, apdat_.IsWinter() ? 0 : 1, 0, null);
											g.PopClip();
										}
									}
								}
							} else if (obj is Spot) {
								Spot spot = (Spot)obj;
								string sname = LT("スポット内容");
								g.PushFont(9);
								g.SetColor(255, 255, 255);
								g.DrawString(sname, cbox[0] + 4, cbox[1] + 4);
								// The item list starts to the right of the caption's measured
								// width plus 20 px, leaving 16 px for each type icon.
								int sx = g.StringWidth(sname) + cbox[0] + 16 + 4;
								int sy = cbox[1] + 4 + 12 - 6;

								int h = 0;
								for (int chipIndex = 0; chipIndex < spot.chips_.Length; chipIndex++) {
									for (int count = 0; count < spot.chips_[chipIndex][1]; count++) {
										ChipModel smodel = apdat_.chipModelList_[spot.chips_[chipIndex][0]];
										g.DrawString(smodel.name_, sx, sy + h * 10);
										smodel.DrawBuildTypeIcon(g, sx - 16, sy + h * 10 - 2);
										h++;
									}
								}

								g.PopFont();
							}
						} else {
							g.SetColor(AppData.COLOR_FONT_BLACK);
							g.DrawString(LT("影響のある施設はありません"), 112, box[1] + 16 + 12, Graphics.HCENTER);	
						}
					} else if (page == 3) {//商品開発
						DrawGoodsPage(g, 224, (Building)chip_.building_, chip_.building_.GetModel());
					} else if (page == 4) {//貸出
						apdat_.resWindow_.DrawSeb(g, box[0] + 1, box[1] + 1, 30);
						g.SetColor(AppData.COLOR_FONT_BLACK);
						g.DrawString(StringUtil.Replace(LT("レンタルしている装備品一覧"), model.name_), 112, box[1] + 3, Graphics.HCENTER);

						scrollList_.DrawScrollBar(g, box[0] + box[2] + 2, box[1] + 16 + 2, box[3] - 18, true);
						scrollList_.DrawList(g, box[0], box[1] + 1 + 16, box[0] - 20, box[1] + 1 + 16, box[2] + 20, box[3] - 18, DrawBuildComboBox, false, true, true);
					
						g.SetColor(AppData.COLOR_FONT_BLACK);
						// The <0> placeholder is filled with the tune-shop model's name, and the
						// co tag colours it blue in DrawString2.
						g.DrawString2(LT("<co=20,20,255><0></co>で装備を強化できます", apdat_.chipModelList_[ChipModel.TUNE_SHOP_ID].name_), 112, 158, Graphics.HCENTER);
					}

					//開発
					if (mode_ == 0 && apdat_.player_.CheckEventFlag(9) && model.IsInterestChip()) {
						DrawDecideButton(g, !model.IsRestaurant() ? LT("資源で強化") : LT("強化・商品開発"), 112, 175, true);
						if (model.IsRestaurant()) {
							DrawCreateAndNewMark(g, 71, 173, model.CheckCreateFood(), model.CheckNewFood ());
						}
					}
				} else {
					// Negative page ids, from the failed CheckLength, share the generic layout
					// with page 0.
					if (page < 0 || page == 0) {//情報
						DrawChipInfo(g, model);
					} else if (page == 5) {//採取
						DrawHarvestPage(g, box);
					} else if (page == 6) {//地図情報
						Building building = (Building)chip_.building_;
						model.DrawThumbnail(g, cx, cy);
						
						//数値表
						apdat_.DrawBox(g, 108, 54, 104, 49, true);
						// The map-info table has three rows 24 px apart. Rows after the first move
						// up 4 px, so the values sit at cy + 1, cy + 21 and cy + 45.
						object[][] list = new object[][] {
							new object[] { LT("料金"), building.GetDefVisitFee(), -1 },
							new object[] { AppData.MANAGE_LIST[2][1], chip_.map_.mood_, 2 },
							new object[] { LT("ﾎﾞｰﾅｽ"), building.GetVisitFeeBonus() },
						};

						int[] cbox = DrawBoard(g, 12, 122, 0, 199);

						for (int i = 0; i < list.Length; i++) {
							int fx = cx + 90 + 10 - 4;
							int fy = cy + i * 24 + 1;
							int rx = box[0] + box[2] - 4;
							
							if (0 < i) {
								fy -= 4;
							}

							object[] param = list[i];
							string title = (string)param[0];
							object obj = param[1];

							g.SetColor(AppData.COLOR_FONT_BLUE);
							g.DrawString (title, fx + (param.Length <= 2 ? 0 : 16), fy);
							
							//アイコンがあれば
							if (2 < param.Length) {
								int iconIndex = (int)param[2];
								if (iconIndex == -1) {
									apdat_.resCom_.DrawSeb(g, fx, fy, 40);
								} else {
									apdat_.DrawManageIcon (g, fx, fy - 2, iconIndex);
								}
							}

							//値
							if (i == 0) {
								Lib.DrawMoney (g, (int)obj, rx, fy, Graphics.RIGHT);
							} else if (i == 1) {
								apdat_.DrawNumImage (g, 38, (int)obj, rx, fy, 0, Graphics.RIGHT);
							} else if (i == 2) {
								Lib.DrawCommaNum (g, (int)obj, rx, fy, Graphics.RIGHT);
							}
						}

						g.SetColor(255, 255, 255);
						g.PushFont(11);
						Lib.DrawString2(g, model.explain_, cbox[0] + cbox[2] / 2, cbox[1] + cbox[3] / 2, 34, Graphics.HCENTER);
						g.PopFont();
					}
					
					// Hotel type 4 shows a resource-enhancement button in mode_ 0, whatever page
					// is shown.
					if (mode_ == 0 && model.buildHotelType_ == 4) {
						DrawDecideButton(g, LT("資源で強化"), 112, 175, true);
					}
				}
			} else if (model.type_ == 8) {
				// Type 8 models with buildPisteType_ 4 have a harvest page at id 5. Every other
				// page and type falls back to the generic layout.
				if (model.buildPisteType_ == 4) {
					Building building = (Building)chip_.building_;
					if (page == 5) {
						DrawHarvestPage(g, box);
					} else {
						DrawChipInfo(g, model);
					}
				} else {
					DrawChipInfo(g, model);
				}
			} else {
				DrawChipInfo(g, model);
			}
			
			// In mode_ 1, the bottom bar treats types 7 and 6 as hotels and shows value1_ as the
			// count.
			if (mode_ == 1) {
				DrawBuildNumBar(g, model.type_ == 7 || model.type_ == 6, value1_);
			}
		}
		/// <summary>
		/// Builds the count message, replacing it with the "none" text when num is 0 or less. It
		/// then wraps the message in the hotel or attraction sentence. The bar is a 26 px strip at
		/// the bottom of the game area, inset by the side soft width on both sides.
		/// </summary>
		private void DrawBuildNumBar(Graphics g, bool hotel, int num)
		{
			//建物
			string str = StringUtil.Replace(LT("<co=20,20,255><0></co>個あります"), (string.Empty) + (num));
			if (num <= 0) {
				str = LT("ありません");
			}
			
			if (hotel) {
				str = LT("ホテルは<0>", str);
			} else {
				str = LT("アトラクションは<0>", str);
			}
			g.SetOrigin(view_.GetSideSoftWidth(false), view_.GetGameHeight() - 26);
			int w = view_.GetGameWidth() - view_.GetSideSoftWidth(false) * 2;
			Lib.DrawWide(g, apdat_.resGame_, 14, 0, 0, w);
			g.SetColor(AppData.COLOR_FONT_BLACK);
			g.DrawString2(str, view_.GetGameWidth() / 2, 7, Graphics.HCENTER);
		}

		/// <summary>
		/// Draws the harvest header, with the resource title on the left and the season title on
		/// the right. The rows come from scrollList_ through DrawBuildComboBox, whose int[] branch
		/// reads harvest indexes.
		/// </summary>
		private void DrawHarvestPage(Graphics g, int[] box)
		{
			apdat_.resWindow_.DrawSeb(g, box[0] + 1, box[1] + 1, 30);
			g.SetColor(AppData.COLOR_FONT_BLACK);
			g.DrawString(LT("獲得できる資源"), box[0] + 10, box[1] + 3, Graphics.LEFT);
			g.DrawString(LT("獲得時期"), box[0] + box[2] - 10, box[1] + 3, Graphics.RIGHT);
			
			scrollList_.DrawScrollBar(g, box[0] + box[2] + 2, box[1] + 16 + 2, box[3] - 18, true);
			scrollList_.DrawList(g, box[0], box[1] + 1 + 16, box[0] - 20, box[1] + 1, box[2] + 40, box[3] - 2, DrawBuildComboBox, false, true, true);
		}

		//買物リストの形式で
		private int[] DrawBuildComboBox(Graphics g, int x, int y, object obj, bool select, int index, int touchType = -1, int touchValue = -1)
		{
			// Row renderer for scrollList_. It draws a Spot, an object[] holding a Food or a
			// BuildCombo, a Ski, or an int[] whose first entry indexes harvestList_. Any other
			// item gets only the separator. It returns the row size, 193 by 16.
			if (obj is Spot) {
				Spot spot = (Spot)obj;
				// The selected row gets a background bar and the resCom_ frame 3 cursor 6 px to
				// its left.
				if(select) {
					g.SetColor(AppData.COLOR_COMMAND_BG);
					g.FillRect(x, y + 1 + 1, 193, 14);
					apdat_.resCom_.DrawSeb (g, x - 6, y + 8 + 2, 3);
				}
				g.SetColor (AppData.COLOR_FONT_BLACK);
				g.DrawString2 (spot.name_, x + 4 + 4, y + 3);
				g.SetColor (AppData.COLOR_FONT_BLACK);
				g.DrawString2 (spot.GetExplain(), x + 193, y + 3, Graphics.RIGHT);
			} else if (obj is object[]) {
				object[] param = (object[])obj;
				
				if (param[0] is Food) {
					Food food = (Food)param[0];
					ChipModel cmodel = (ChipModel)param[1];
					Building building = (Building)param[2];
					
					if(select) {
						g.SetColor(AppData.COLOR_COMMAND_BG);
						g.FillRect(x, y + 1 + 1, 193, 14);
						apdat_.resCom_.DrawSeb(g, x - 6, y + 8 + 2, 3);
					}
					
					int move = 3;
					
					//食べ物を作った事があるかどうか
					if (cmodel.CheckFoodFind(food)) {
						// Foods the model has found show their icon, then either the max-level
						// frame 74 or frame 73 with the level number. Foods not yet found are
						// drawn with render mode 0,0 and question marks, with no name or price.
						food.DrawIcon(g, x + 4 + move, y - 1);
						if (food.lvo_.IsLvMax()) {
							apdat_.resCom_.DrawSeb(g, x + 4 + 16 + move - 17, y + 16 - 7 + 2, 74);
						} else {
							apdat_.resCom_.DrawSeb(g, x + 4 - 6 + move, y + 16 - 8 + 1, 73);
							apdat_.DrawNumImage(g, 17, food.lv_, x + 4 + 16 + move, y + 16 - 7 + 1, 0, Graphics.RIGHT);
						}
						
						g.SetColor(AppData.COLOR_FONT_BLACK);
						g.DrawString(food.name_, x + 16 + 4 + move + 2, y + 3);

						// A null building skips the stock check, so only the price is shown. With
						// a building, a stock of 0 or less replaces the price with the sold-out
						// text.
						if (building != null && building.foodStock_[food.id_] <= 0) {
							g.SetColor(20, 20, 255);
							g.DrawString(LT("完売!!"), x + 193 - 2, y + 3 + 1, Graphics.RIGHT);
						} else {
							Lib.DrawMoney (g, food.GetPrice(), x + 193 - 2, y + 3 + 1, Graphics.RIGHT);
						}
					} else {
						g.SetRenderMode(0, 0);
						food.DrawIcon(g, x + 4 + move, y - 1);
						g.SetRenderMode();
						g.SetColor(AppData.COLOR_FONT_BLACK);
						g.DrawString ("??????", x + 16 + 4 + 5, y + 3);
					}
				} else if (param[0] is BuildCombo) {
					BuildCombo combo = (BuildCombo)param[0];
					ChipModel cmodel = (ChipModel)param[1];
					
					if(select) {
						g.SetColor(AppData.COLOR_COMMAND_BG);
						g.FillRect(x, y + 1 + 1, 193, 14);
						apdat_.resCom_.DrawSeb (g, x - 6, y + 8 + 2, 3);
					}

					g.SetColor (AppData.COLOR_FONT_BLACK);
					g.DrawString (cmodel.name_, x + 4 + 4, y + 3);
					g.SetColor (AppData.COLOR_FONT_BLACK);
					g.DrawString2 (combo.name_, x + 193, y + 3, Graphics.RIGHT);
				}
			} else if (obj is Ski) {
				Ski ski = (Ski)obj;
				int move = 10;

				ski.DrawIcon(g, x + 4 + move, y);
				g.SetColor(AppData.COLOR_FONT_BLACK);
				g.DrawString(ski.name_, x + 4 + 16 + 4 + move, y + 3);
				Lib.DrawMoney (g, ski.GetRentalPrice(), x + 193 - 2, y + 3 + 1, Graphics.RIGHT);
			} else if (obj is int[]) {
				int[] param = (int[])obj;
				Harvest harvest = apdat_.harvestList_[param[0]];
				
				if(select) {
					g.SetColor(AppData.COLOR_COMMAND_BG);
					g.FillRect(x, y + 1 + 1 + 1, 193, 13);
					apdat_.resCom_.DrawSeb(g, x - 6, y + 8 + 2, 3);
				}
				
				int move = 10;
				harvest.DrawIcon(g, x + 4 + move, y + 1);
				g.SetColor(AppData.COLOR_FONT_BLACK);
				g.DrawString (harvest.name_, x + 4 + 16 + 4 + move, y + 3);

				string str = string.Empty;
				// The season column gets one label per SEASON_LIST entry when harvestSeason_ has
				// that entry's SEASON_FLAG bit set. Otherwise it gets a full-width space, which
				// keeps the columns aligned. With three seasons and only the first bit set, the
				// text is that label followed by two full-width spaces.
				for (int i = 0; i < AppData.SEASON_LIST.Length; i++) {
					if ((harvest.harvestSeason_ & AppData.SEASON_FLAG[i]) != 0) {
						str += LT(AppData.SEASON_LIST[i]);
					} else {
						str += "　";
					}
				}

				g.SetColor(AppData.COLOR_FONT_BLACK);
				g.DrawString2 (str, x + 193, y + 3, Graphics.RIGHT);
			}

			// A 1 px separator is drawn under every row, at y + 17, matching the 16 px row height
			// returned below.
			g.SetColor(62, 67, 75);
			g.FillRect(x, y + 16 + 1, 193, 1);
			return new int[]{193, 16};
		}

		/// <summary>
		/// Generic layout drawn at fixed coordinates: a thumbnail, an optional labelled value, and
		/// the explanation centred on the board. Hotel type 7 shows its environment, and type 8
		/// shows its piste mood when it is positive. Any other model shows no value line.
		/// </summary>
		private void DrawChipInfo(Graphics g, ChipModel model)
		{
			int mx = 66;	//BOX内部のx座標
			int my = 47;				//BOX内部のy座標
			int mw = 90;
			int mh = 63;

			//アイコンと館内満足度
			model.DrawThumbnail(g, mx, my);
			string label = string.Empty;
			int val = 0;
			
			if (model.type_ == 7 && model.buildHotelType_ == 7) {
				label = AppData.MANAGE_LIST[1][1];
				val = model.GetEnvironment();
			} else if (model.type_ == 8 && 0 < model.pisteMood_) {
				label = AppData.MANAGE_LIST[2][1];
				val = model.pisteMood_;
			}
			
			// An empty label means no value applies, so both the bold label and the number are
			// skipped.
			if (0 < label.Length) {
				g.SetColor(20, 20, 255);
				g.PushFont(10);
				g.DrawStringBold(label, mx + 4, my + mh - 4 - 10, Graphics.GetColorOfRGB(255, 255, 255));
				g.PopFont();
				apdat_.DrawNumImage (g, 38, val, mx + mw - 4, my + mh - 4 - 10, 0, Graphics.RIGHT);
			}
			
			int[] box = DrawBoard(g, 12, 120, 0, 199);
			g.SetColor(255, 255, 255);
			g.PushFont(11);
			Lib.DrawString2(g, model.explain_, box[0] + box[2] / 2, box[1] + box[3] / 2, 34, Graphics.HCENTER);
			g.PopFont();
		}
		/// <summary>
		/// Sets value1_ to the index of the first hideArea_ entry whose open_ is 1, or to -1 when
		/// none is open. It also turns off backAlpha_.
		/// </summary>
		private void InitHotelExtension ()
		{
			backAlpha_ = false;

			value1_ = -1;
			for (int i = 0; i < apdat_.hideArea_.Length; i++) {
				if (apdat_.hideArea_[i].open_ == 1) {
					value1_ = i;
					break;
				}
			}

			if (value1_ == -1)
				return;
		}
		
		/// <summary>
		/// Returns min x, min y, max x and max y over the chips' tile coordinates. For chips at
		/// (3,5) and (1,7) it gives {1,5,3,7}. An empty list leaves the MaxValue and MinValue start
		/// values in place.
		/// </summary>
		private int[] GetExtensionBBox(List<MapChip> list)
		{
			int minx = int.MaxValue;
			int miny = int.MaxValue;
			int maxx = int.MinValue;
			int maxy = int.MinValue;

			for (int i = 0; i < list.Count; i++) {
				MapChip chip = list[i];
				
				if (chip.x_ < minx) minx = chip.x_;
				if (chip.y_ < miny) miny = chip.y_;
				if (maxx < chip.x_) maxx = chip.x_;
				if (maxy < chip.y_) maxy = chip.y_;
			}
		
			return new int[]{ minx, miny, maxx, maxy };
		}
	}
}
