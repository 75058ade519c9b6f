/*
 * Builds and runs several sub-screens of one form, each as a Create, Init, Pro and Draw group: an
 * item purchase panel, an animated feed-experience screen, a building ranking list, a lift detail
 * panel, and a factory for a spot dictionary. A Create factory stores its inputs in shared fields
 * such as value1_, chipModel_, build_ or spotID_. The matching Init prepares lists from them. Pro
 * runs once per tick, advances processStep_, frame_, page_ and focus_, and returns Pop() to close.
 * Draw reads the same state. The shared fields value1_, value2_, qary1_, ary1_, ary2_, page_ and
 * focus_ mean different things in each screen.
 */
using System;
using System.Collections.Generic;
using ext.ui;
using ext.util;
using game.map;
using bririlin.unity.graph;
using bririlin.unity.ui;
using bririlin.unity.util;
using main;
using surface;
using data;

namespace form
{
	public partial class SubForm : MyFormBase, java.lang.JRunnable
	{
		/// <summary>
		/// 											かぼちゃ芋ガチャ描画
		/// </summary>
		private void DrawPumpkin(Graphics g)
		{
			// The purchase panel draws only in step 1; in any other step nothing is drawn here.
			if (processStep_ != 1)
			{
				return;
			}

			// Each list_ entry is an object[] of {int[] itemData, string text}. itemData holds the
			// item type, then the cost, then a list id, then a count.
			object[] itemAry = (object[]) list_[focus_];
			int[] itemData = (int[]) itemAry[0];
			int itemType = itemData[0];
			int drawCost = itemData[1];
			int[] itemGetData = null;
			string text = (string) itemAry[1];
			
			if (IsHalfDay())
			{
				// Halving uses integer division, so a cost of 15 becomes 7.
				drawCost /= 2;
			}
			
			DrawWindow(g, 224, 173, 0, WINDOW_OFFSET_Y, LT("アイテム購入"), focus_, list_.Count);

			apdat_.DrawBox(g, 10, 37, 203, 131, false);

			string itemName = string.Empty;
			string itemNameWithNum = string.Empty;
			// Types 0 to 4 pick the game.Get helper and the name list. itemName is shown as the
			// heading, and itemNameWithNum is put into the text body. Types 0 to 2 join name and
			// count with a tab to fill the <0> and <1> slots. Type 3 always uses a count of 1.
			// Type 4 has no count and has its tags stripped. Any other type leaves itemGetData
			// null and both names empty.
			if (itemType == 0)
			{
				itemGetData = game.Get.Harvest(itemData[2], itemData[3]);
				itemName = LT("<0>×<1>", apdat_.harvestList_[itemData[2]].name_ + "\t" + itemData[3]);
				itemNameWithNum = apdat_.harvestList_[itemData[2]].name_ + "\t" + itemData[3];
			}
			else if (itemType == 1)
			{
				itemGetData = game.Get.RallyItem(itemData[2], itemData[3]);
				itemName = LT("<0>×<1>", apdat_.rallyItemList_[itemData[2]].name_ + "\t" + itemData[3]);
				itemNameWithNum = apdat_.rallyItemList_[itemData[2]].name_ + "\t" + itemData[3];
			}
			else if (itemType == 2)
			{
				itemGetData = game.Get.MapChip(itemData[2], itemData[3]);
				itemName = LT("<0>×<1>", apdat_.chipModelList_[itemData[2]].name_ + "\t" + itemData[3]);
				itemNameWithNum = apdat_.chipModelList_[itemData[2]].name_ + "\t" + itemData[3];
			}
			else if (itemType == 3)
			{
				itemGetData = game.Get.Equip(itemData[2]);
				itemName = apdat_.skiList_[itemData[2]].name_;
				itemNameWithNum = apdat_.skiList_[itemData[2]].name_ + "\t" + 1;
			}
			else if (itemType == 4)
			{
				itemGetData = game.Get.Spot(itemData[2]);
				itemName = apdat_.spotList_[itemData[2]].name_;
				itemNameWithNum = apdat_.spotList_[itemData[2]].name_;
				itemNameWithNum = Lib.GetEraseTagStr(itemNameWithNum, string.Empty);
			}

			text = StringUtil.Replace(text, itemNameWithNum);

			g.SetColor(AppData.COLOR_FONT_BLACK);
			g.DrawString2(itemName, 112, 23, Graphics.HCENTER);

			// アイテム	
			int x = 68; // 横
			int y = 40; // 縦
			int w = 90;
			int h = 63;

			// num stays 0 for types other than 0 and 1, and 0 means no colour tint is applied to
			// the frame sprite.
			int num = 0;

			// 収穫物:青色
			if (itemType == 0)
			{
				num = Graphics.GetColorOfRGB(145, 227, 248);
			}
			// ラリー景品:緑色
			if (itemType == 1)
			{
				num = Graphics.GetColorOfRGB(125, 236, 151);
			}

			if (num != 0)
			{
				// The blend mode is pushed and popped under the same condition, so the tint
				// affects only the frame sprite.
				g.PushBlendMode(Graphics.BlendMode_Color, num);
			}

			apdat_.resWindow_.DrawSeb(g, x, y, 22);

			if (num != 0)
			{
				g.PopBlendMode();
			}

			// A value of -1 hides the owned-count line. It is set only for types 0 and 1, and for
			// chip models whose noNumLimit_ is nonzero.
			int thisNum = -1;

			if (itemType == 0 || itemType == 1)
			{
				// Centres a 48-pixel area in the 90x63 box: (90-48)/2 = 21 and (63-48)/2 = 7, so
				// the icon is placed at (89, 47).
				int imgX = x + (w - 48) / 2;
				int imgY = y + (h - 48) / 2;

				g.PushMatrix(Matrix.Scale(3, 3, 0, 0));

				// itemGetData[0] selects the list (1 for harvest, 2 for rally items), and
				// itemGetData[1] is the index into it.
				if (itemGetData[0] == 1)
				{
					apdat_.harvestList_[itemGetData[1]].DrawIcon(g, imgX, imgY);
					thisNum = apdat_.harvestList_[itemGetData[1]].GetNum();
				}
				else if (itemGetData[0] == 2)
				{
					apdat_.rallyItemList_[itemGetData[1]].DrawIcon(g, imgX, imgY);
					thisNum = apdat_.rallyItemList_[itemGetData[1]].GetNum();
				}

				g.PopMatrix();
			}
			else if (itemType == 2)
			{
				ChipModel model = apdat_.chipModelList_[itemGetData[1]];
				if (model.noNumLimit_ != 0)
				{
					thisNum = model.GetNum();
				}

				int sebID = model.GetSebID(1);

				ResourceManager res = model.GetResource();
				int[] results = res.seb[sebID].GetBoundingRect();
				int left = results[0];
				int sprW = results[2];
				int sprH = results[3];

				// The clip is inset one pixel so sprites do not cover the frame border.
				g.SetClip(x + 1, y + 1, w - 2, h - 2);

				// 縦に長い場合(縮小は行わなず、角に出す)
				if (sprW < sprH && h < sprH)
				{
					res.DrawSeb(g, x - left + (w - sprW) / 2, y + sprH - game.map.Map.CHIP_H, sebID);
				}
				else
				{
					model.DrawCenter(g, x, y, w, h);
				}
				g.ClearClip();
			}
			else if (itemType == 3)
			{
				Ski ski = apdat_.skiList_[itemGetData[1]];
				int[] sp = apdat_.resSki_.seb[0].GetSprite(ski.type_, 1);
				// Sprite entries 4 and 5 are passed as the size to fit at scale 2. Entries 6 and 7
				// are subtracted from the callback position so that the sprite's offset lands on
				// the centred point.
				Lib.DrawScaleCenter(g, x, y, w, h, sp[4], sp[5], 2f, (float drawX, float drawY) =>
				{
					ski.DrawIcon(g, drawX - sp[6], drawY - sp[7]);
				});
			}
			else if (itemType == 4)
			{
				// スポット
				int[] sp = apdat_.resWindow_.seb[79].GetSprite(0, 0);
				Lib.DrawScaleCenter(g, x, y, w, h, sp[4], sp[5], 2f, (float drawX, float drawY) =>
				{
					apdat_.resWindow_.DrawSeb(g, drawX - sp[6], drawY - sp[7], 79);
				});
			}
			
			// 費用	
			y = 108;
			int offsetY = -3;

			if (IsHalfDay())
			{
				apdat_.resCom_.DrawSeb(g, 19, y + offsetY - 18 + 2, 85);
			}
			g.SetColor(28, 48, 170);
			g.DrawString(LF("10"), LT("値段"), 19, y + offsetY);
			// When the player cannot afford the item, the cost is made negative before drawing.
			// For example, with money 100 and cost 150 the value becomes -150, and both flags
			// passed to the buy button below are false.
			if (apdat_.player_.GetMoney() < drawCost)
			{
				drawCost = -drawCost;
			}
			Lib.DrawCommaNum(g, drawCost, 100, y + offsetY, Graphics.RIGHT, 1, 0, 1);
			// 持っている数
			if (0 <= thisNum)
			{
				g.SetColor(28, 48, 170);
				g.DrawString(LF("10,-10"), LT("所有"), 143, y + offsetY);
				g.DrawString(LT("個"), 198, y + offsetY);
				apdat_.DrawNumImage(g, 38, thisNum, 194, y + offsetY, 0, Graphics.RIGHT);
			}

			int[] textBoardPos = DrawBoard(g, 12, 117, 0, 199);

			g.SetColor(255, 255, 255);
			g.PushFont(10);
			// The text is centred on the board rectangle returned by DrawBoard as x, y, width and
			// height.
			g.DrawString2(text, textBoardPos[0] + textBoardPos[2] / 2, textBoardPos[1] + textBoardPos[3] / 2, Graphics.HCENTER | Graphics.VCENTER);
			g.PopFont();

			DrawDecideButton(g, LT("購入する"), 112, 175, 0 < drawCost, 0 < drawCost);
		}

		/// <summary>
		/// 															餌経験値獲得
		/// </summary>
		public static SubForm CreateFoodAddExp(ChipModel model, int exp)
		{
			// value1_ carries the total experience only until InitFoodAddExp moves it into
			// value2_.
			SubForm form = new SubForm(TYPE_FOOD_ADD_EXP);
			form.value1_ = exp;
			form.chipModel_ = model;
			return form;
		}

		private void InitFoodAddExp()
		{
			// ページ数で初期化
			qary1_ = new java.util.Vector[Lib.GetPageMax(chipModel_.foodList_.Count, 10)];
            // 全ての餌に与える経験値
			int totalGiveExp = value1_;
            // 初期化
			value1_ = 0;

			for (int i = 0; i < qary1_.Length; i++)
			{
                // ページごとにリストを生成
				qary1_[i] = new java.util.Vector();
			}

			// value2_ keeps the total for the window title. Every food gets the full total, not a
			// share of it.
			value2_ = totalGiveExp;
			for (int i = 0; i < chipModel_.foodList_.Count; i++)
			{
				// Each page is laid out as two columns of five. Slot 7 gives x = 86, y = 64 and
				// yAdd = 14 delay ticks.
				int loopPage = i % 10;
				int w = 86;
				int h = 32;
				int x = loopPage / 5 * w;
				int y = loopPage % 5 * h;
				int yAdd = loopPage * 2;
				Food food = apdat_.foodList_[chipModel_.foodList_[i]];

				// パラメータを取得		
				int[] nowParams = new int[Food.PARAM_LIST.Length];// 餌のパラメータ数
				// The parameters are snapshotted before any experience is added, so the level-up
				// popup can show how much each one rose.
				for (int j = 0; j < nowParams.Length; j++)
				{
					nowParams[j] = food.GetParam(j);
				}

				// 移動データ,フード,現在のパラメータ配列
				qary1_[i / 10].AddElement(new object[]{new int[]{x, y, -60, yAdd, 0, totalGiveExp, 0}, food, nowParams});
			}
		}

		/// <summary>
		/// Steps run in this order: 0 opens the window, 1 slides the rows in, 2 fills experience, 3
		/// or 5 opens a result popup, 4 or 6 shows each result, 7 waits on the finished page, and 8
		/// closes. Skip input shortens or advances each step.
		/// </summary>
		private bool ProFoodAddExp()
		{
			java.util.Vector scene = qary1_[page_];
			// value1_ wraps instead of overflowing; the draw code blinks on (value1_ / 8) % 2,
			// which is 8 ticks on and 8 ticks off.
			value1_ = (value1_ + 1) % int.MaxValue;

			// スキップ
			bool SkipGo = canvas_.CheckKeyPulse(TenKey.KEY_5) || apdat_.IsPushSoftLabel(3);

			if (processStep_ == 0)
			{
				frame_++;

				// Moves on after FT_GET ticks, or at once on skip.
				if (FT_GET < frame_ || SkipGo)
				{
					frame_ = 0;
					processStep_ = 1;
				}
			}
			else if (processStep_ == 1)
			{
				// バー表示
				if (SkipGo)
				{
					// On skip, every row is put at its final state: offset 0 and easing step 8.
					for (int i = 0; i < scene.Size(); i++)
					{
						object[] itemAry = (object[]) scene.ElementAt(i);
						int[] itemData = (int[]) itemAry[0];

						itemData[2] = 0;
						itemData[4] = 8;
					}
				}
				else
				{
					for (int i = 0; i < scene.Size(); i++)
					{
						object[] itemAry = (object[]) scene.ElementAt(i);
						int[] itemData = (int[]) itemAry[0];
						// A row starts moving once its delay countdown goes negative. A row with
						// yAdd 14 therefore waits 15 ticks, then eases from -60 to 0 over 8 steps.
						itemData[3]--;
						if (itemData[3] < 0)
						{
							itemData[2] = Graph.Easing(-60, 0, 8, itemData[4], Graph.R_OUT);
							itemData[4]++;
						}
					}
				}

				// Even once all rows are settled, step 2 begins only on a skip press.
				bool ok = true;
				for (int i = 0; i < scene.Size(); i++)
				{
					object[] itemAry = (object[]) scene.ElementAt(i);
					int[] itemData = (int[]) itemAry[0];

					if (itemData[2] != 0)
					{
						ok = false;
					}
				}
				if (ok)
				{
					if (SkipGo)
					{
						frame_ = 0;
						processStep_ = 2;
					}
				}
			}
			else if (processStep_ == 2)
			{
				// Each iteration adds the difference between the linear ease at frame_ and at
				// frame_ - 1. The added amounts therefore add up to the eased value at the current
				// frame. At frame 0 the inner loop breaks, so only frame_ advances. Skip runs
				// FT_INFO_SHOW - frame_ iterations in one tick; the final frame then runs on the
				// next tick.
				if (frame_ <= FT_INFO_SHOW)
				{
					int loopNum = 1;
					if (SkipGo)
					{
						loopNum = FT_INFO_SHOW - frame_;
					}
					
					for (int j = 0; j < loopNum; j++)
					{
						// 経験値処理				
						for (int i = 0; i < scene.Size(); i++)
						{
							if (frame_ <= 0)
							{
								break;
							}

							object[] itemAry = (object[]) scene.ElementAt(i);
							int[] itemData = (int[]) itemAry[0];
							Food food = (Food) itemAry[1];

							// 前フレームの経験値
							int preFrameExp = Graph.Easing(0, itemData[5], FT_INFO_SHOW, frame_ - 1, Graph.LINEAR);
							// 現在フレームの経験値
							int nowFrameExp = Graph.Easing(0, itemData[5], FT_INFO_SHOW, frame_, Graph.LINEAR);
							// 増減
							int differenceExp = nowFrameExp - preFrameExp;

							if (differenceExp < 0)
							{
								continue;
							}

							// AddExp's return value is summed into slot 6, which later marks foods
							// that levelled up.
							itemData[6] += food.lvo_.AddExp(differenceExp);
						}

						frame_++;
					}
				}
				else
				{
					// Once filling ends, the prompt blinks. Skip rebuilds the result lists,
					// collects foods with levels gained into ary2_, and picks the next step from
					// which lists are non-empty.
					blink_ = true;

					if (SkipGo)
					{
						blink_ = false;
						ary1_ = new java.util.Vector();
						ary2_ = new java.util.Vector();
						frame_ = 0;
						focus_ = 0;

						// 振り分け
						for (int i = 0; i < scene.Size(); i++)
						{
							object[] itemAry = (object[]) scene.ElementAt(i);
							int[] itemData = (int[]) itemAry[0];

							if (0 < itemData[6])
							{
								ary2_.Add(itemAry);
							}
						}

						// 餌が進化した場合、ステップ変更
						if (0 < ary1_.Size())
						{
							processStep_ = 3;
						}
						// レベルが上がった場合、ステップ変更
						else if (0 < ary2_.Size())
						{
							processStep_ = 5;
						}
						// 変化がなかった場合、ページ送りへ
						else
						{
							processStep_ = 7;
						}
					}
				}
			}
			else if (processStep_ == 5 || processStep_ == 3)
			{
				// Steps 3 and 5 animate a popup open over FT_GET ticks. Step 5 plays a sound as it
				// moves on to 6.
				frame_++;
				
				if (FT_GET < frame_ || SkipGo)
				{
					frame_ = 0;
					if (processStep_ == 3)
					{
						processStep_ = 4;
					}
					else if (processStep_ == 5)
					{
						// 餌のパラメータが上昇した音
						apdat_.PlaySe(18);
						processStep_ = 6;
					}
				}
            }
			else if (processStep_ == 6 || processStep_ == 4)
			{
				// The continue marker blinks after 20 ticks. Skip before that jumps frame_ to 20,
				// and skip after that moves to the next food in the list. After the last food,
				// step 4 goes to the level-up list if it has entries, and otherwise to step 7.
				frame_ = ((frame_ + 1) % int.MaxValue);
				blink_ = 20 < frame_;

				if ((20 < frame_) && SkipGo != false)
				{
					java.util.Vector tempAry = null;
                    // 進化
					if (processStep_ == 4)
					{
						tempAry = ary1_;
                    }
					// レベルアップ
					else if (processStep_ == 6)
					{
						tempAry = ary2_;
					}

					focus_++;
					frame_ = 0;
					if (tempAry.Size() - 1 < focus_)
					{
						focus_ = 0;
						if (processStep_ == 4)
						{
							if (0 < ary2_.Size())
							{
								processStep_ = 5;
							}
							else
							{
								// 終了
								processStep_ = 7;
							}
						}
						else if (processStep_ == 6)
						{
							// 終了
							processStep_ = 7;
						}
					}
				}
				else if (SkipGo)
				{
					frame_ = 20;
				}
			}
			else if (processStep_ == 7)
			{
				blink_ = true;
				if (SkipGo)
				{
					// At the last page, page_ is put back in range because DrawFoodAddExp indexes
					// qary1_[page_] in every step, including step 8.
					page_++;
					if (page_ < qary1_.Length)
					{
						processStep_ = 1;
					}
					else if (0 < ary2_.Size())
					{
						// 最終ページを開く
						page_ = qary1_.Length - 1;
						processStep_ = 8;
					}
					else
					{
						return Pop();
					}
				}
			}
			else if (processStep_ == 8)
			{
				return Pop();
			}

			return true;
		}

		private void DrawFoodAddExp(Graphics g)
		{
			// page_ must be a valid page index here in every step.
			java.util.Vector scene = qary1_[page_];

			surface.GameView.AddTouch(4);

			// Adds a page suffix such as "2/3" only when there is more than one page.
			string title = LT("経験値<0>ゲット!", AppData.CommaSeparate(value2_));

			if (1 < qary1_.Length)
			{
				title += " " + (page_ + 1) + "/" + qary1_.Length;
			}

			if (processStep_ == 0)
			{
				DrawMoveWindow(g, title, 0, 190, 187, frame_, FT_GET, false);
			}
			else if (processStep_ == 1 || processStep_ == 2 || processStep_ == 3 || processStep_ == 4 || processStep_ == 5 || processStep_ == 6 || processStep_ == 7)
			{
				int[] mPos = DrawMoveWindow(g, title, 0, 190, 187, false);
				g.SetOrigin(mPos[0], mPos[1]);

				for (int i = 0; i < scene.Size(); i++)
				{
					object[] itemAry = (object[]) scene.ElementAt(i);
					int[] idData = (int[]) itemAry[0];
					Food food = (Food) itemAry[1];
					// The clip stays at the row's fixed slot while the fill and icon use the slide
					// offset, so the icon appears as it moves in from -60.
					g.SetClip(idData[0] + 10, idData[1] + 20, 30, 30);
					g.SetColor(Graphics.GetColorOfRGB(153, 172, 237));
					g.FillRect(idData[0] + idData[2] + 10, idData[1] + 20, 30, 30);
					food.DrawIcon(g, idData[0] + idData[2] + 15 + 10 - 8, idData[1] + 20 + 30 - 2 - 16);
					g.ClearClip();

					if (processStep_ == 7)
					{
						apdat_.resCom_.DrawSeb(g, idData[0] + 10 + 32, idData[1] + 20 + 10, 73);
						// Number style 14 marks foods that gained levels, and 15 marks foods that
						// did not.
						apdat_.DrawNumImage(g, 0 >= idData[6] ? 15 : 14, food.lv_, idData[0] + 10 + 48, idData[1] + 20 + 9, 0, Graphics.LEFT);
						Lib.DrawMater(g, apdat_.resWindow_, 64, idData[0] + 10 + 31, idData[1] + 20 + 20, food.lvo_.GetNextExpRatio(), null);
					}
					else
					{
						// The meter and numbers slide in with the same easing step as the row,
						// from -50 to 0.
						int preExpRanking = food.lvo_.GetNextExpRatio();
                        g.SetClip(idData[0] + 10 + 31, idData[1] + 20 + 8, 50, 20);
						int scrollMax = 50;
						int scrollX = Graph.Easing(-scrollMax, 0, 8, idData[4], Graph.R_OUT);

						// At maximum level a sprite replaces the number. In step 1 the experience
						// to be given is drawn over a background sized at 8 pixels per digit plus
						// 10. Later steps show the experience still needed.
						if (food.lvo_.IsLvMax())
						{
                            // LvMax時は残り経験値を表示しない
                            apdat_.resCom_.DrawSeb(g, idData[0] + 10 + 31 + 9 + scrollX + 3, idData[1] + 20 + 10, 7);
						}
						else if (processStep_ == 1)
						{
							int WW = 15;
							int rX = idData[0] + 10 + 31 + scrollX + 50;
							int rY = idData[1] + 20 + 10;
							int w = Lib.GetNumWidth(idData[5]);
							apdat_.resCom_.DrawSeb(g, rX - w * 8 - 10, rY + 1, WW, 14);
							apdat_.DrawNumImage(g, WW, idData[5], rX, rY, 0, Graphics.RIGHT);
						}
						else
						{
							apdat_.DrawNumImage(g, 15, food.lvo_.GetNextExp(), idData[0] + 10 + 31 + scrollX + 50, idData[1] + 20 + 10, 0, Graphics.RIGHT);
						}
						scrollX = Graph.Easing(-scrollMax, 0, 8, idData[4], Graph.R_OUT);
						Lib.DrawMater(g, apdat_.resWindow_, 64, idData[0] + 10 + 31 + scrollX, idData[1] + 20 + 20, preExpRanking, null);
                        g.ClearClip();
						
                        // During the fill, a mark blinks on foods that have gained a level.
                        if (processStep_ == 2 && (value1_ / 8) % 2 == 0 && 0 < idData[6])
						{
							apdat_.resCom_.DrawSeb(g, idData[0] + 10 + 32 + 24, idData[1] + 20, 75);
						}
					}
				}

				if (processStep_ == 2 || processStep_ == 7)
				{
					if (blink_ && (value1_ / 8) % 2 == 0)
					{
						apdat_.resCom_.DrawSeb(g, 178, 178, 47, 3);
					}
				}

				g.SetOrigin(0, 0);

				java.util.Vector scene2 = null;
				int evType = 0;
				// Steps 3 and 4 read ary1_ and steps 5 and 6 read ary2_. evType passes the popup
				// style to the window.
				if (processStep_ == 3 || processStep_ == 4)
				{
					evType = 1;
					scene2 = ary1_;
				}
				else if (processStep_ == 5 || processStep_ == 6)
				{
					evType = 0;
					scene2 = ary2_;
				}

				if (processStep_ == 5 || processStep_ == 3)
				{
					object[] itemAry = (object[]) scene2.ElementAt(focus_);
					Food preFood = (Food) itemAry[1];
					DrawMoveWindow(g, preFood.name_, 0, 190, 89, frame_, FT_GET, false, evType);
				}
				else if (processStep_ == 6 || processStep_ == 4)
				{
					object[] itemAry = (object[]) scene2.ElementAt(focus_);
					int[] idData = (int[]) itemAry[0];
					Food nextFood = (Food) itemAry[1];
					int[] preParams = (int[]) itemAry[2];

					int[] mPos2 = DrawMoveWindow(g, nextFood.name_, 0, 190, 89, false, evType);
					g.SetOrigin(mPos2[0], mPos2[1]);

					g.SetColor(255, 255, 255);
					string ss = string.Empty;
					if (processStep_ == 4)
					{
						ss = Language.TranslateText("パラメータがアップした", true);
					}
					else if (processStep_ == 6)
					{
						// The old level is the current level minus the levels gained. For example,
						// level 7 with 2 gained reads "LV 5 → 7".
						ss = LT("LV <0> → <1>になった", (nextFood.lv_ - idData[6]) + "\t" + nextFood.lv_);
					}
					g.DrawString(ss, 95, 19, Graphics.HCENTER);

					for (int i = 0; i < Food.PARAM_LIST.Length; i++)
					{
						int xx = 40;
						int yy = i * 17;
						g.SetColor(255, 255, 255);
						g.DrawString(Food.PARAM_LIST[i], 23 + xx, 36 + yy - 2);
						g.SetColor(170, 197, 255);

						// The rise is the current value minus the snapshot. Only positive rises
						// are drawn, each sliding up from (i + 1) * 20 pixels below over 20
						// frames. In step 4 the rise stays 0, so no numbers are drawn.
						int preVal = 0;
						if (processStep_ == 4)
						{
                            // パラメータは変化しない
                        }
						else if (processStep_ == 6)
						{
							preVal = nextFood.GetParam(i) - preParams[i];
						}

						if (preVal <= 0)
						{
							continue;
						}

						g.SetClip(63 + xx, 30 + yy, 41, 20);
						int scrollY = Graph.Easing((i + 1) * 20, 0, 20, frame_, Graph.R_OUT);
						Lib.DrawCommaNum(g, preVal, 65 + xx, 36 + yy + scrollY - 1, 1, 0, 1);
						g.ClearClip();
                    }
					if (blink_ && (value1_ / 8) % 2 == 0)
					{
						apdat_.resCom_.DrawSeb(g, 179, 80, 12);
					}
				}
			}
        }

		/// <summary>
		/// 								建物ランク
		/// </summary>
		private static SubForm CreateBuildRank(Building building)
		{
			SubForm form = new SubForm(TYPE_BUILD_RANK);
			form.build_ = building;
			return form;
		}

		/// <summary>
		/// の建物を収益に
		/// </summary>
		private void SortBuildRank(int type)
		{
			// Keeps only buildings whose model type_ is 7 and which pass IsInterestChip(false) or
			// have buildHotelType_ 1 or 2. They are then sorted by the metric that type selects,
			// and any unknown type falls back to monthly profit.
			Map map = (Map)(object)apdat_.player_.GetCurrentMap();
			List<object> values = new List<object>();
			for (int i = 0; i < map.buildAll_.Count; i++)
			{
				Building building = map.buildAll_[i];
				ChipModel model = building.GetModel();

				if (model.type_ != 7)
				{
					// 建物ではない
					continue;
				}

				if (model.IsInterestChip(false) || model.buildHotelType_ == 2 || model.buildHotelType_ == 1)
				{
					values.Add(building);
				}
			}

			Lib.Sort(true, values, delegate (object obj)
			{
				Building building = (Building)obj;

				switch (type)
				{
					case 0:
					default:
						return building.monthlyProfit_;
					case 1:
						return building.GetGuestNum();
					case 2:
						return building.buildCombo_.Count + building.buildSpot_.Count;
					case 3:
						return building.GetPopular();
					case 4:
						return building.GetEnvironment();
				}
			});
				
			// A new ScrollList is built on every sort. If build_ is among the entries, it is
			// selected and the camera is reset to it.
			scrollList_ = new ScrollList(values, 7, 18, 1, 0);

			int ii = scrollList_.list_.IndexOf(build_);
			if (0 <= ii)
			{
				scrollList_.select_ = ii;
				scrollList_.ResetCamera();
			}
		}

		private void InitBuildRank()
		{
			SortBuildRank(0);
		}

		private bool ProBuildRank()
		{
			int oldPage = page_;

			if (canvas_.CheckKeyRepeat(TenKey.KEY_UP))
			{
				// Up and down wrap around the metric list; up from page 0 goes to the last entry.
				// The list is sorted again only when the page actually changed.
				page_ = (page_ - 1 + BUILD_RANK_LIST.Length) % BUILD_RANK_LIST.Length;
			}
			if (canvas_.CheckKeyRepeat(TenKey.KEY_DOWN))
			{
				page_ = (page_ + 1 + BUILD_RANK_LIST.Length) % BUILD_RANK_LIST.Length;
			}
			if (page_ != oldPage)
			{
				SortBuildRank(page_);
			}

			scrollList_.Update();

			// On confirm, switches to the game form, queues a camera move to the centre of the
			// selected building's parent cell, then closes.
			if (canvas_.CheckKeyPulse(TenKey.KEY_5))
			{
				Building building = scrollList_.GetSelectItem<Building>();
				int[] cp = building.parent_.GetCellCenter();
				formMan_.ChangeCurrentForm(apdat_.frmGame_, false);
				apdat_.frmGame_.AddCommandCamera(cp[0], cp[1], 10, true);
				return Pop();
			}
			if (apdat_.IsPushSoftLabel(3))
			{
				return Pop();
			}
			return true;
		}

		private void DrawBuildRank(Graphics g)
		{
			DrawWindow(g, 224, 173, 0, WINDOW_OFFSET_Y, LT("<0>ランク", BUILD_RANK_LIST[page_]), page_, BUILD_RANK_LIST.Length);

			int plusH = 5 - 1;

			int[] boxPos = apdat_.DrawBox(g, 10, 35 + plusH - 16, 203, 129, false);
			scrollList_.DrawScrollBar(g, boxPos[0] + boxPos[2] + 2, boxPos[1], boxPos[3], true, false);
			// DrawBuildRankBox is called for each visible row.
			scrollList_.DrawList(g, 12, 37 + plusH - 18, 1, 37 + plusH - 18, 221, 129, DrawBuildRankBox, true, false, true);
			g.SetColor(AppData.COLOR_FONT_BLACK);
			g.DrawString(LT("タッチで施設へ移動"), 112, 156, Graphics.HCENTER);
		}

		private int[] DrawBuildRankBox(Graphics g, int x, int y, object obj, bool select, int index, int touchType = -1, int touchValue = -1)
		{
			Building building = (Building)obj;
			ChipModel model = building.GetModel();
			
			// The building the screen was opened for gets a green band. The selection fill is
			// drawn after it and covers it.
			if (building == build_)
			{
				g.SetColor(200, 255, 200);
				g.FillRect(x + 2, y + 2 - 1, 195, 16);
			}
			if (select)
			{
				g.SetColor(AppData.COLOR_COMMAND_BG);
				g.FillRect(x, y, 199, 16);
			}

			g.SetColor(AppData.COLOR_FONT_BLACK);
			// The rank shown is the list index plus one.
			g.DrawString(LT("<0>位 <1>", (index + 1) + "\t" + model.GetName()), x + 6, y + 1 + 3);

			int evType = page_;


			int infoX = x + 199 - 8;
			int infoY = y + 1 + 3;

			// For metrics other than profit and guests, buildings that fail IsInterestChip(false)
			// show two placeholder sprites instead of a value.
			if (!model.IsInterestChip(false) && evType != 0 && evType != 1)
			{
				apdat_.resCom_.DrawSeb(g, infoX - 16 - 8, infoY, 15, 15);
				apdat_.resCom_.DrawSeb(g, infoX - 8 - 8, infoY, 15, 15);
			}
			else
			{
				if (evType == 0)
				{
					Lib.DrawCommaNum(g, building.monthlyProfit_, infoX, infoY, Graphics.RIGHT, 1, 0);
				}
				else if (evType == 1)
				{
					apdat_.DrawNumImage(g, 14, building.GetGuestNum(), infoX - 8, infoY, 0, Graphics.RIGHT);
					apdat_.resCom_.DrawSeb(g, infoX - 8, infoY + 1, 14, 21);
				}
				else if (evType == 2)
				{
					apdat_.DrawNumImage(g, 14, building.buildCombo_.Count + building.buildSpot_.Count, infoX - 8, infoY, 0, Graphics.RIGHT);
					apdat_.resCom_.DrawSeb(g, infoX - 8, infoY + 1, 14, 22);
				}
				else if (evType == 3)
				{
					apdat_.DrawNumImage(g, 14, building.GetPopular(), infoX - 8, infoY, 0, Graphics.RIGHT);
				}
				else if (evType == 4)
				{
					apdat_.DrawNumImage(g, 14, building.GetEnvironment(), infoX - 8, infoY, 0, Graphics.RIGHT);
				}
			}
			g.SetColor(62, 67, 75);
			g.FillRect(x, y + 16 + 1, 199, 1);
			// Returns the row size, 199x16, for the list layout. The separator line is drawn just
			// below, at y + 17.
			return new int[] {199, 16};
		}

		/// <summary>
		/// リフトの設置数
		/// </summary>
		private static SubForm CreateLiftDetail(int modelID)
		{
			SubForm form = new SubForm(TYPE_LIFT_DETAIL);
			form.value1_ = modelID;
			return form;
		}

		/// <summary>
		/// Counts the lift sets on the current map whose model id_ equals value1_, adding one to
		/// value2_ for each.
		/// </summary>
		private void InitLiftDetail()
		{
			Map map = (Map)(object)apdat_.player_.GetCurrentMap();
			for (int i = 0; i < map.liftSet_.Count; i++)
			{
				LiftSet ls = map.liftSet_[i];
				LiftModel lm = ls.GetModel();
				if (lm.id_ == value1_)
				{
					value2_++;
				}
			}
		}

		private bool ProLiftDetail()
		{
			if (apdat_.IsPushSoftLabel(3))
			{
				return Pop();
			}
			return true;
		}

		private void DrawLiftDetail(Graphics g)
		{
			LiftModel lm = apdat_.liftModelList_[value1_];

			DrawWindow(g, 224, 173, 0, WINDOW_OFFSET_Y, LT("施設情報"));
			int[] boxPos = apdat_.DrawBox(g, 10, 36, 203, 119, false);

			g.SetColor(AppData.COLOR_FONT_BLACK);
			g.DrawString(lm.name_, boxPos[0] + 4, boxPos[1] - 14 + 1);

			g.SetColor(AppData.COLOR_FONT_BLUE);
			g.DrawString(LT("維持費"), boxPos[0] + boxPos[2] - 4 - 56, boxPos[1] - 14 + 1, Graphics.RIGHT);
			Lib.DrawMoney(g, lm.buildRunningCost_, boxPos[0] + boxPos[2] - 4, boxPos[1] - 14 + 1, Graphics.RIGHT, 1);

			int CX = boxPos[0] + (boxPos[2] - 90) / 2;
			int CY = boxPos[1] + 4;
			apdat_.resWindow_.DrawSeb(g, CX, CY, 22);
			lm.Draw(g, CX + 2, CY + 2);

			int[] textBoard = DrawBoard(g, 12, 108, 0, 199);

			g.SetColor(255, 255, 255);
			g.PushFont(11);
			Lib.DrawString2(g, lm.explain_, textBoard[0] + textBoard[2] / 2, textBoard[1] + textBoard[3] / 2, Graphics.HCENTER | Graphics.VCENTER, 2);
			g.PopFont();

			g.SetColor(AppData.COLOR_FONT_BLACK);
			g.DrawString(LT("速いほど維持費がかかります"), 112, 157, Graphics.HCENTER);
            // 建物数のバーを表示
            DrawBuildNumBar(g, false, value2_);
		}

		/// <summary>
		/// 												スポット辞書
		/// </summary>
		public static SubForm CreateSpotDictionary(int id)
		{
			// Only stores the id; the screen type chosen here decides which handlers run
			// afterwards.
			SubForm form = new SubForm(TYPE_SPOT_DICTIONARY);
			form.spotID_ = id;
			return form;
		}
	}
}
