/*
 * Drives several SubForm screens, each split into an Init, Pro and Draw method: the help viewer,
 * resource processing with its result animation, the product development list and a multi-page
 * player info screen. Pro methods read input and change processStep_, page_, value1_ and
 * scrollList_. The matching Draw methods read that same state, so a Draw call shows whatever step
 * the last Pro call chose. Screens open and close through Push and Pop, and the factory methods
 * pass their arguments in through form fields such as harvestList_, value1_ and value2_.
 */
using System;
using System.Collections.Generic;
using java.lang;
using ext.ui;
using ext.util;
using bririlin.unity.ui;
using bririlin.unity.util;
using data;
using game;
using main;
using cfg;

using Config = cfg.MyConfig;

using Graphics = bririlin.unity.ui.Graphics;
using Matrix = bririlin.unity.ui.Matrix;
using StringUtil = bririlin.unity.util.StringUtil;
using Map = game.map.Map;

namespace form
{
	public partial class SubForm : MyFormBase, JRunnable {

		/// <summary>
		/// Step 0 draws the topic list; step 1 draws the selected topic as a paged window using
		/// page_ and the length of the topic's text_.
		/// </summary>
		private void DrawHelp2(Graphics g) {

			int boxWidth = HELP_WIDTH;

			if (processStep_ == 0) {
				DrawWindow(g, boxWidth, 180, 0, WINDOW_OFFSET_Y, LT("遊び方"));

				int[] rect = apdat_.DrawBox(g, 8, 27, boxWidth - 14 - 6, 147, false);

				scrollList_.DrawScrollBar(g, rect[0] + rect[2] + 2, rect[1], rect[3], true, true);
				// The list and touch area start 20 px left of the box and are 20 px wider, which
				// leaves room for the selection marker that DrawHelpListBox draws at x - 6.
				scrollList_.DrawList(g, rect[0] + 2, rect[1] + 2, rect[0] + 2 - 20, rect[1] + 2, rect[2] - 4 + 20, rect[3] - 4, DrawHelpListBox, false, false, true);
			} else if (processStep_ == 1) {
				Help help = scrollList_.GetSelectItem<Help>();

				DrawWindowLRTouch_ = true;
				DrawWindow(g, boxWidth, 180, 0, WINDOW_OFFSET_Y, help.headLine_, page_, help.text_.Length);
				int[] rect = apdat_.DrawBox(g, 8, 27, boxWidth - 14, 147, false);

				// The last list entry is treated as the about page and gets a logo and name
				// instead of laid-out text; every other entry is drawn through textLay_.
				if (scrollList_.list_.Count - 1 == scrollList_.select_) {
					g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
					g.DrawString(LT("このゲームについて"), boxWidth / 2, 43, 2);
					// The clip keeps the logo sprite inside the box, 5 px in from each side.
					g.SetClip(rect[0] + 5, rect[1], rect[2] - 10, rect[3]);
					apdat_.resWindow_.seb[73].Frame();
					Lib.DrawAnchorSeb(g, apdat_.resWindow_, boxWidth / 2, 63, 73, 2);
					g.ClearClip();
					g.SetColor(AppData.COLOR_FONT_BLACK);
					g.DrawString(Config.APPLICATION_NAME + ((!bririlin.common.cfg.Config.TRIAL_VERSION) ? "" : LT(" 体験版")), boxWidth / 2, 134, 2);
					g.DrawString(LT("(C)カイロソフト"), boxWidth / 2, 150, 2);
				} else {
					// Non-Japanese text starts 6 px further left, at x 14 instead of 20.
					textLay_.Draw(g, 20 + (Jp() ? 0 : -6), 41);
				}
			}
		}

		/// <summary>
		/// Draws one help row, with a highlight and marker when selected, a centred headline and a
		/// 1 px rule under it, and returns the row size as width and height for the scroll list.
		/// </summary>
		private int[] DrawHelpListBox(Graphics g, int x, int y, object obj, bool select, int index, int touchType = -1, int touchValue = -1) {
			int listWidth = HELP_WIDTH;
			// 14, 8 and 6 are subtracted from HELP_WIDTH to keep the highlight inside the box and
			// clear of the scroll bar.
			int width = listWidth - 14 - 8 - 6;

			if (select) {
				g.SetColor(AppData.COLOR_COMMAND_BG);
				g.FillRect(x + 2, y + 1 + 1 + 1, width, 17);
				apdat_.resCom_.DrawSeb(g, x - 6, y + 8 + 2 + 2, 3);
			}

			Help help = (Help)obj;
			g.SetColor(AppData.COLOR_FONT_BLACK);
			g.DrawString(help.headLine_, listWidth / 2, y + 3 + 2, 2);

			g.SetColor(62, 67, 75);
			g.FillRect(x + 2, y + 20 + 1, width, 1);
			return new int[] { width, 20 };
		}


		/// <summary>
		/// The list goes into the form's own harvestList_, which is separate from
		/// apdat_.harvestList_; the later lookups by id go through apdat_.
		/// </summary>
		private static SubForm CreateHarvestProcess(List<Harvest> list) {
			SubForm form = new SubForm(TYPE_HARVEST_PROCESS);
			form.harvestList_ = list;
			return form;
		}

		//	開始前初期化を行う
		private void InitHarvestProcess() {
			// The list gets the VGHarvestProcess delegate rather than a fixed list, so its items
			// come from that generator.
			scrollList_ = new ScrollList(VGHarvestProcess, 4, 32, 1, 0);
		}

		//	描画に使っているデータの処理を行う
		private bool ProHarvestProcess() {
			if (processStep_ == 0) {
				//	スクロールリストの更新を行う
				scrollList_.Update();
				//	リストのアイテムを選択
				if (canvas_.CheckKeyPulse(1048576)) {
					Harvest hr = scrollList_.GetSelectItem<Harvest>();

					// A locked item takes no action, and the method returns true without changing
					// step.
					if (!hr.createOk_) {
						return true;
					}

					processStep_ = 1;
					value1_ = 0;
					// The quantity starts at 1 only when CreateMaxNum is positive; otherwise it
					// stays 0, and step 1 then refuses to create.
					if (0 < hr.CreateMaxNum()) {
						value1_ = 1;
					}

					return false;
				} else if (apdat_.IsPushSoftLabel(3)) {
					// The list-box drawer sets createNewDelete_ to 0 on every unlocked item it
					// draws. Here those items get createNew_ = 1, which stops their new mark, and
					// every item is then set back to createNewDelete_ = 1 until it is drawn again.
					for (int n = 0; n < scrollList_.list_.Count; n++) {
						Harvest hrt = (Harvest)scrollList_.list_[n];

						if (hrt.createNewDelete_ == 0) {
							hrt.createNew_ = 1;
						}
						hrt.createNewDelete_ = 1;
					}
					//	リストを終了する
					return Pop();
				}
			} else if (processStep_ == 1) {
				int oldSelect = scrollList_.select_;
				if (canvas_.CheckKeyRepeat(65536)) {
					// The modular step wraps around the ends. With 5 items and select_ 0 this
					// gives (0 - 1 + 5) % 5 = 4; moving forward from 4 gives 0.
					scrollList_.select_ = (scrollList_.select_ - 1 + scrollList_.list_.Count) % scrollList_.list_.Count;
				}
				if (canvas_.CheckKeyRepeat(262144)) {
					scrollList_.select_ = (scrollList_.select_ + 1 + scrollList_.list_.Count) % scrollList_.list_.Count;
				}

				Harvest harvest = scrollList_.GetSelectItem<Harvest>();
				// When the item changes, the quantity is reset the same way as on entry, so a
				// count chosen for one recipe never carries over to another.
				if (oldSelect != scrollList_.select_) {
					value1_ = 0;
					if (0 < harvest.CreateMaxNum()) {
						value1_ = 1;
					}
				}

				int max = harvest.CreateMaxNum();

				if (0 < max) {
					if (canvas_.CheckKeyRepeat(4)) {
						value1_--;
					}
					if (canvas_.CheckKeyRepeat(8)) {
						value1_++;
					}

					// The quantity wraps within 1..max. With max 3, stepping down from 1 gives 0,
					// which becomes 3, and stepping up from 3 gives 4, which becomes 1.
					if (value1_ < 1) {
						value1_ = max;
					} else if (max < value1_) {
						value1_ = 1;
					}

				} else {
					value1_ = 0;
				}

				// Creating requires a quantity of at least 1. Each create_ entry holds an
				// ingredient id and a per-unit count. For example, entry {5, 2} with value1_ 3
				// calls Add(-6) on apdat_.harvestList_[5]; the product then gains value1_.
				if (0 < value1_ && canvas_.CheckKeyPulse(1048576)) {
					processStep_ = 0;

					for (int n = 0; n < harvest.create_.Length; n++) {
						Harvest hrt = apdat_.harvestList_[harvest.create_[n][0]];
						hrt.Add(-harvest.create_[n][1] * value1_);
					}
					
					harvest.Add(value1_);
					harvest.createCount_++;
					// processStep_ is set back to 0 before the push, so the list is shown once the
					// result event closes.
					return Push(CreateHarvestProcessEvent(harvest.id_, value1_));
				} else if (apdat_.IsPushSoftLabel(3)) {
					// The camera is reset so the list comes back scrolled to the current
					// selection.
					scrollList_.ResetCamera();
					processStep_ = 0;
					return false;
				}
			}
			return true;
		}

		//	描画を行う
		private void DrawHarvestProcess(Graphics g) {
			if (processStep_ == 0) {
				// In side mode the window is raised by half of MapFormBase.VIEW_Y.
				DrawWindow(g, 224, 173, 0, WINDOW_OFFSET_Y + (view_.IsSideMode() ? (-MapFormBase.VIEW_Y / 2) : 0), LT("資源加工"));
				g.SetColor(0, 84, 255);
				g.PushFont(11);
				g.DrawString(LT("◆資源を加工をして新しい資源を作ります◆"), 112, 23, 2);
				g.PopFont();

				apdat_.DrawBox(g, 10, 36, 203, 131, false);
				scrollList_.DrawScrollBar(g, 215, 37, 130, true, true);

				scrollList_.DrawList(g, 12, 37, 1, 37, 211, 129, DrawCreateFoodListBoxDrawListBox, false, false, true);


				Harvest harvest = scrollList_.GetSelectItem<Harvest>();

				// An unlocked selection shows its explanation box and returns early; the banner at
				// the bottom is drawn only when the selection is locked or missing.
				if (harvest != null && harvest.createOk_) {
					DrawHarvestExplainBox(g, harvest, 173);
					return;
				}

				//説明を行う
				g.SetOrigin(
					view_.GetSideSoftWidth(false),
					view_.GetGameHeight() - 26
				);

				// The banner spans the game width minus the side soft-key width on both sides, and
				// the text is centred at w / 2.
				int w = view_.GetGameWidth() - view_.GetSideSoftWidth(false) * 2;
				Lib.DrawWide(
					g,
					apdat_.resGame_,
					14,
					0,
					0,
					w
				);
				g.SetColor(AppData.COLOR_FONT_BLACK);
				g.DrawString(LT("研究・商品開発で開発力UP"), w / 2, 13, 34);
			} else if (processStep_ == 1) {
				DrawWindow(g, 224, 137, 0, WINDOW_OFFSET_Y, LT("資源加工"), scrollList_.select_, scrollList_.list_.Count);
				Harvest harvest = scrollList_.GetSelectItem<Harvest>();
				int[] rect = apdat_.DrawBox(g, 11, 27, 202, 88, false);
				g.SetColor(62, 67, 75);
				// Three rules split the box into four rows 21 px apart: the title row plus one row
				// per ingredient line.
				for (int n = 0; n < 4 - 1; n++) {
					int x = rect[0] + 2;
					int y = rect[1] + 22 + n * 21;
					int w = rect[2] - 4;
					g.FillRect(x, y, w, 1);
				}

				g.SetColor(AppData.COLOR_FONT_BLACK);
				g.DrawString(LT("<0>の作成 (<1>個所持)", harvest.name_ + "\t" + harvest.GetNum()), 112, 32, 2);

				for (int n = 0; n < harvest.create_.Length; n++) {
					int id = harvest.create_[n][0];
					// The needed amount uses the chosen quantity but never less than 1, so each
					// line still shows the per-unit cost when value1_ is 0.
					int xp = harvest.create_[n][1] * (1 <= value1_ ? value1_ : 1);

					Harvest hr = apdat_.harvestList_[id];
					hr.DrawIcon(g, 16, 53 + n * 21, 1, false);

					g.SetColor(AppData.COLOR_FONT_BLACK);
					g.DrawString(
						hr.name_,
						16 + 20,
						56 + n * 21
					);

					string str2 = hr.GetNum() + "/" + xp;
					// The held/needed text is wrapped in colour markup when the stock is short,
					// and DrawString2 renders that markup.
					if (hr.GetNum() < xp) {
						str2 = "<co=255,0,0>" + str2 + "</co>";
					}
					g.DrawString2(
						LT("", str2),
						184,
						55 + n * 21,
						2
					);

				}


				harvest.DrawIcon(g, 96, 96, 1, false);

				g.SetColor(AppData.COLOR_FONT_BLACK);
				g.DrawString(value1_, 112, 98);
				DrawLRPanel(g, 87, 96, 50, 2, 3, 0);

				g.SetColor(AppData.COLOR_FONT_BLACK);
				g.DrawString(
					harvest.createExplain_,
					112,
					120,
					2
				);

				string text = LT("作成する");
				bool enable1 = true;
				bool enable2 = true;

				// The holding limit is checked before stock for a single unit, so an item at its
				// limit shows the limit label even when ingredients are short. Either case draws
				// the button disabled.
				if (harvest.IsMaxNum()) {
					enable1 = false;
					text = LT("所持限界");
				} else if (!harvest.CheckCreate(1)) {
					enable1 = false;
					text = LT("資源不足");
				}

				DrawDecideButton(
					g,
					text,
					112,
					141,
					true,
					enable1,
					enable2,
					null
				);


			}
		}










		//	開始前初期化を行う
		private void InitCreateFood() {
			// The generator is built only once and kept in vg. Each call rebuilds the list from
			// chip models that are non-null, have find_ other than 1, are restaurants and have at
			// least one food. Each item pairs the model with its food list.
			if (vg == null)	vg = () => {
				List<object> list = new List<object>();
				for (int n = 0; n < apdat_.chipModelList_.Length; n++) {
					ChipModel cm = apdat_.chipModelList_[n];
					if (cm == null)	continue;
					if (cm.find_ == 1)	continue;
					
					if (cm.IsRestaurant() && 0 < cm.foodList_.Count) {
						list.Add(new object[] {cm, cm.GetFoodList(null)});
					}
				}
			
				return list;
			};
			
			scrollList_ = new ScrollList(vg, 4, 32, 1, 0);
			
		}

		//	描画に使っているデータの処理を行う
		private bool ProCreateFood() {
			//ダイアログから選択時の処理
			if (dialog_ != null) {
				// The goods dialog opened below is handled here on the next call while dialog_ is
				// still set. Its page_ becomes the list selection, so the cursor ends on the model
				// last viewed in the dialog, and dialog_ is then cleared.
				scrollList_.select_ = dialog_.page_;
				dialog_ = null;
				scrollList_.ResetCamera();
				return true;
			}

			SetSoftLabel(0, 3);

			//	スクロールリストの更新を行う
			scrollList_.Update();
			
			//	リストのアイテムを選択
			if (canvas_.CheckKeyPulse(1048576)) {
				// The dialog receives only the chip models, in list order, so its page index
				// matches the scroll list index.
				List<ChipModel> list = new List<ChipModel>();
				for (int n = 0; n < scrollList_.list_.Count; n++) {
					object[] array = (object[])scrollList_.list_[n];
					var cm = (ChipModel)array[0];
					list.Add(cm);
				}

				dialog_ = CreateGoodsList(list, scrollList_.select_);
				return Push(dialog_);
			} else if (apdat_.IsPushSoftLabel(3)) {
				return Pop();
			}
			return true;
		}


		//	
		// * 描画を行う
		// 
		// * @param g
		// 
		private void DrawCreateFood(Graphics g) {
			DrawWindow(g, 224, 173, 0, WINDOW_OFFSET_Y, LT("商品開発"));
			g.SetColor(0, 84, 255);
			g.PushFont(11);
			g.DrawString(LT("◆資源を使って新商品を開発します◆"), 112, 23, 2);
			g.PopFont();

			apdat_.DrawBox(g, 10, 36, 203, 131, false);

			scrollList_.DrawScrollBar(g, 215, 37, 130, true, true);

			// Non-Japanese text uses the smaller font for the list rows only, and it is popped
			// straight after.
			if (!Jp()) {
				g.PushFont(11);
			}
			scrollList_.DrawList(g, 12, 37, 1, 37, 211, 129, DrawCreateFoodListBoxDrawListBox, false, false, true);
			if (!Jp()) {
				g.PopFont();
			}
		}

		/// <summary>
		/// Draws rows for both the product development list (object[] items) and the processing
		/// list (Harvest items). Items of any other type get only the divider. Every row is 199 by
		/// 30 px.
		/// </summary>
		private int[] DrawCreateFoodListBoxDrawListBox(Graphics g, int x, int y, object obj, bool select, int index, int touchType = -1, int touchValue = -1) {
			int boxWidth = 199;
			int boxHeight = 30;

			//選択状態時に描画
			if (select) {
				g.SetColor(AppData.COLOR_COMMAND_BG);
				g.FillRect(x, y, boxWidth, boxHeight);

				// The clip is 20 px wider than the row so the delayed command marker at the right
				// edge stays visible.
				g.PushClip(x, y, boxWidth + 20, boxHeight);
				
				//	コマンド
				view_.AddDelayPaintBuffer(g, apdat_.resCom_, x + boxWidth, y + boxHeight / 2, 2, -1, -1);
				g.PopClip();
			}

			if (obj is object[]) {
				var arrayOf = (object[])obj;
				ChipModel cm = (ChipModel)arrayOf[0];
				List<object> list = (List<object>)arrayOf[1];

				int left = x + 5;
				int top = y + 1;

				cm.DrawBoxIcon(g, left, top);

				if (cm.CheckCreateFood()) {
					apdat_.resWindow_.DrawSeb(g, left - 6, top - 2, 18);
				}

				g.SetColor(AppData.COLOR_FONT_BLACK);
				g.DrawString(cm.name_, left + 39, top + 8);

				int num = 0;
				bool find = false;
				// num counts discovered foods, giving "found/total". Any food whose new_ is 0 puts
				// a new mark on the model's row.
				for (int n = 0; n < list.Count; n++) {
					var arrayChild = (object[])list[n];
					if (((Food)arrayChild[0]).IsFind()) {
						num++;
					}
					if (((Food)arrayChild[0]).new_ == 0) {
						find = true;
					}
				}

				g.SetColor(AppData.COLOR_FONT_BLACK);
				g.DrawString(LF(",-2"), LT("<0>/<1>種", num + "\t" + list.Count), 179, top + 8, 2);

				if (find) {
					DrawNewMark(g, x + 36, y + 1, true);
				}
			} else if (obj is Harvest) {
				Harvest hr = (Harvest)obj;

				int left = x + 5;
				int top = y + 1;

				g.SetColor(255, 255, 255);
				g.FillRect(left, top, 28, 28);
				hr.DrawIcon(g, left, top);

				if (hr.CheckCreate(1)) {
					apdat_.resWindow_.DrawSeb(g, left - 6, top - 2, 18);
				}

				g.SetColor(AppData.COLOR_FONT_BLACK);
				g.DrawString(
					hr.name_,
					left + 39,
					top + 8 + (!hr.createOk_ ? -7 : 0)
				);

				if (hr.createOk_) {
					g.SetColor(AppData.COLOR_FONT_BLACK);
					g.DrawString(LT("<0>個", hr.GetNum()), boxWidth - 20, top + 8, 4);

					// Drawing an unlocked item sets createNewDelete_ to 0; ProHarvestProcess uses
					// that flag on exit to clear the new mark.
					hr.createNewDelete_ = 0;
					if (hr.createNew_ == 0) {
						DrawNewMark(g, x + 36, y + 1, true);
					}
				} else {
					g.SetColor(AppData.COLOR_FONT_BLACK);
					// Shows the remaining requirement as createExp_ minus the player's
					// processMaterialExp_.
					g.DrawString(LT("開発力あと<0>で解禁", hr.createExp_ - apdat_.player_.processMaterialExp_), boxWidth, top + 8 + (!hr.createOk_ ? 7 : 0), 4);
				}
			}

			//分割線を書く
			g.SetColor(62, 67, 75);
			g.FillRect(x, y + boxHeight + 1, boxWidth, 1);
			return new int[] { boxWidth, boxHeight };
		}





		//	
		// * @param id
		// * @param num
		// 
		private static SubForm CreateHarvestProcessEvent(int id, int num) {
			SubForm form = new SubForm(TYPE_HARVEST_PROCESS_EVENT);
			// value1_ is later used directly as an index into apdat_.harvestList_.
			form.value1_ = id;
			form.value2_ = num;
			return form;
		}

		//	開始前初期化を行う
		private void InitHarvestProcessEvent() {
			resEvent_ = EvMessage.GetResource(18);
		}

		//	描画に使っているデータの処理を行う
		private bool ProHarvestProcessEvent() {
			// frame_ advances each call and is held at the last frame. After that, value3_ counts
			// the extra calls, the sound plays only when value3_ first reaches 1, and input closes
			// the form only from then on.
			frame_++;
			//	フレーム数が超えた時
			if (resEvent_.seb[0].GetMaxFrame() - 1 < frame_) {
				frame_ = resEvent_.seb[0].GetMaxFrame() - 1;
				value3_++;
				if (value3_ == 1) {
					apdat_.PlaySe(18);
				}

				//	スペースが押された時
				if (canvas_.CheckKeyPulse(1048576) || apdat_.IsPushSoftLabel(3)) {
					return Pop();
				}
			}
			return true;
		}

		//	描画を行う
		private void DrawHarvestProcessEvent(Graphics g) {
			int[] spr = resEvent_.seb[0].GetSprite(0, 0);
			Lib.SetCenterOrigin(g);
			int x = spr[6];
			int y = spr[7];
			int w = spr[4];
			int h = spr[5];

			// The origin starts at the screen centre and is then shifted so the first sprite of
			// frame 0 is centred on 120,120. spr[6] and spr[7] are used as position and spr[4] and
			// spr[5] as size.
			g.SetOrigin(g.GetOriginX() + 120 - spr[6] - spr[4] / 2, g.GetOriginY() + 120 - spr[7] - spr[5] / 2);
			int[][] info = resEvent_.seb[0].GetSprites(frame_);

			Harvest harvest = apdat_.harvestList_[value1_];

			// end is true on the last frame, which the Pro method holds once it is reached.
			bool end = resEvent_.seb[0].GetMaxFrame() - 1 <= frame_;

			for (int n = 0; n < info.Length; n++) {
				spr = info[n];
				int dataId = spr[1];
				if (dataId == -100) {
					//作成品を書く
					int wOne = spr[4];
					// The ingredient icons are centred on the marker's width. For example, with
					// wOne 16 and 3 ingredients, wSum is 48 and left = spr[6] + (16 - 48) / 2 =
					// spr[6] - 16.
					int wSum = harvest.create_.Length * wOne;
					int left = spr[6] + (spr[4] - wSum) / 2;
					int top = spr[7];

					g.PushMatrix(Matrix.Scale(2f, 2f, 0, 0));
					for (int m = 0; m < harvest.create_.Length; m++) {
						apdat_.harvestList_[harvest.create_[m][0]].DrawIcon(g, left + m * wOne, top);
					}
					g.PopMatrix();

				} else if (dataId == -101) {
					float move = 2f;

					g.PushMatrix(Matrix.Scale(2f, 2f, 0, 0));

					int top = 0;
					if (end) {
						// Once the animation has ended, the count bobs by up to 4 px following
						// Lib.Sin(value3_ * 3).
						top = (int)(4 * Lib.Sin(value3_ * 3));
					}

					if (0 < value3_) {
						apdat_.DrawEffect(g, x + w / 2, spr[7] - 30, 5, value3_);
						apdat_.resCom_.DrawSeb(
							g,
							x + (w - 58) / 2,
							spr[7] - 30,
							6
						);

					}

					int offsetX = 0;
					int xWidth = Lib.GetNumWidth(value2_);
					// When Lib.GetNumWidth returns more than 1, the count is shifted left by twice
					// that value.
					if (1 < xWidth) {
						offsetX -= xWidth * 2;
					}

					Get.Draw(
						g,
						spr[6] + spr[4] + offsetX,
						spr[7] + top,
						2,
						Get.Harvest(harvest.id_, value2_),
						false,
						false,
						true,
						move
					);

					g.PopMatrix();

				} else if (dataId == -102) {
					//画面を写す

					int wait = (int)((spr[11] & 0xff000000L) >> 24);
					int col = spr[11] & 0xffffff;
					int r = (col & 0xff0000) >> 16;
					int gg = (col & 0xff00) >> 8;
					int b = col & 0xff;

					if (spr[10] == 1) {
						g.SetRenderMode(1, wait, 255 - wait);
					}

					g.PushOrigin(0, 0, false);
					g.SetColor(255, 255, 255);
					g.FillRect(0, 0, view_.GetGameWidth(), view_.GetGameHeight());
					g.PopOrigin();
					
					if (spr[10] == 1) {
						g.SetRenderMode();
					}
				} else if (dataId < 0) {
					continue;
				}

				Lib.DrawSprite(g, resEvent_, spr, 0, 0, 1);
			}

			// The completion button appears only after the animation has reached its last frame.
			if (0 < value3_) {
				DrawDecideButton(g, LT("加工完了!!"), x + w / 2, y + h + 4, true, true, true, null);
			}

		}


		//	開始前初期化を行う
		private void InitAllInfo() {
			list_ = new List<object>();
			Map map = (Map)apdat_.player_.GetCurrentMap();
			
			// rank is the index of the player's rank object found by reference, then raised by 1
			// for display. A null rank gives the list length plus 1, and a rank that is not found
			// stays at index 0, so it shows as 1.
			int rank = 0;
			if (apdat_.player_.rank_ == null) {
				rank = apdat_.rankList_.Length;
			} else {
				for (int n = 0;n < apdat_.rankList_.Length;n++) {
					if ((object)apdat_.rankList_[n] == (object)apdat_.player_.rank_) {
						rank = n;
						break;
					}
				}
			}
			
			rank++;
			
			AddInfo(LT("ランク"), rank);
			AddInfo(LT("総来客数"), apdat_.player_.count_[3], 21);
			AddInfo(LT("月間来客数"), apdat_.player_.count_[1], 21);
			AddInfo(LT("年間来客数"), apdat_.player_.count_[2], 21);
			AddInfo(AppData.MANAGE_LIST[0][0], map.popular_);
			AddInfo(AppData.MANAGE_LIST[2][0], map.mood_);
			AddInfo(AppData.MANAGE_LIST[3][0], map.GetDevelopRatio(), 24);
			AddInfo(LT("ｽﾎﾟﾝｻｰ同時契約数"), (int)apdat_.player_.state_[0]);
			AddInfo(LT("開拓員数"), (int)apdat_.player_.state_[7]);
			AddInfo(LT("リフト建築上限"), (int)apdat_.player_.state_[6]);
			AddInfo(LT("研究数"), EventData.alreadyInventionNum_);
			AddInfo(LT("商品開発数"), EventData.alreadyFoodFindNum_);
			AddInfo(LT("客発見数"), EventData.alreadyCustomerFindNum_);
			AddInfo(LT("大会優勝数"), EventData.alreadyRallyClearNum_);

			// The stored value is raised to at least 100 before display.
			int num = apdat_.player_.count_[7];
			if (num < 100) {
				num = 100;
			}
			AddInfo(LT("最高経験値倍率"), num, -2);
			
			// There are five pages. Pages 2 and 3 have no list and are drawn by their own
			// routines, so every use of scrollList_ must allow for null.
			scrolls_ = new ScrollList[5];
			scrolls_[0] = new ScrollList(list_, 8, 15, 1, 0);
			
			scrolls_[1] = GetAchieveList();
			scrolls_[2] = null;
			scrolls_[3] = null;
			scrolls_[4] = GetRaceRecordList();


			scrollList_ = scrolls_[0];
		}

		private ScrollList GetRaceRecordList() {
			List<object> list = new List<object>();
			for (int n = 0;n < apdat_.rallyDataList_.Length;n++) {
				RallyData rd = apdat_.rallyDataList_[n];
				
				// Only rally entries with find_ equal to 0 are listed.
				if (rd.find_ != 0)	continue;
				list.Add(rd);
			}
			return new ScrollList(list, 7, 18, 1, 0);
		}

		//	描画に使うリストに情報を追加
		private void AddInfo(string title, int value, int sign = -1) {
			// Each row is stored as {title, value, sign}; DrawAllInfoBox reads the third element,
			// which defaults to -1.
			list_.Add(new object[] {
				title,
				value,
				sign
			});
		}

		//	描画に使っているデータの処理を行う
		private bool ProAllInfo() {
			if (canvas_.CheckKeyRepeat(65536)) {
				// Pages wrap in the same way as the list selections: from page 0, stepping back
				// gives 4.
				page_ = (page_ - 1 + scrolls_.Length) % scrolls_.Length;
			}
			if (canvas_.CheckKeyRepeat(262144)) {
				page_ = (page_ + 1 + scrolls_.Length) % scrolls_.Length;
			}

			// scrollList_ is reassigned on every call, so it always follows page_.
			scrollList_ = scrolls_[page_];
			if (scrollList_ != null) {
				scrollList_.Update();
			}
			
			if (page_ == 3) {
				// On page 3 only, either of these keys toggles value1_ between 0 and 1.
				if (canvas_.CheckKeyRepeat(131072) || canvas_.CheckKeyRepeat(524288)) {
					value1_ = (value1_ + 1) % 2;
				}
			}

			if (canvas_.CheckKeyPulse(2)) {
				return Push(CreateRanking(0));
			} else if (apdat_.IsPushSoftLabel(3)) {
				return Pop();
			}
			return true;
		}

		//	描画を行う
		private void DrawAllInfo(Graphics g) {
			if (page_ == 0) {
				DrawWindow(g, 224, 173, 0, WINDOW_OFFSET_Y, LT("<0>の情報", apdat_.player_.saveName_), page_, scrolls_.Length);
				g.SetColor(AppData.COLOR_FONT_BLACK);
				g.DrawString(LT("起動"), 14, 23);

				// The play time is split from seconds. For example, 3725 gives min 1, hour 2 and
				// sec 5, which prints as "1:02:05".
				int sec = apdat_.save_.ints[11];
				int min = sec / 60 / 60;
				int hour = (sec - min * 60 * 60) / 60;
				sec %= 60;

				g.DrawString(
					min + ":" + StringUtil.FormatString(string.Empty + hour, 2, '0') + ":" + StringUtil.FormatString(string.Empty + sec, 2, '0'),
					110,
					23,
					4
				);

				g.DrawString2(WairoTicket.MODE_LIST[(!apdat_.player_.CheckEventFlag(12)) ? 0 : 1], 214, 23, 4);

				int[] rect = apdat_.DrawBox(g, 11, 38, 203, 127, false);
				scrollList_.DrawScrollBar(g, rect[0] + rect[2] + 2, rect[1], rect[3], true, true);
				scrollList_.DrawList(g, rect[0] + 2, rect[1] + 2, rect[0] + 2 - 20, rect[1] + 2, rect[2] - 4 + 20, rect[3] - 4, DrawAllInfoBox, false, false, true);

			} else if (page_ == 1) {
				_DrawAchieve(g, page_, scrolls_.Length);
			} else if (page_ == 2) {
				_DrawAdvertEffect(g, page_, scrolls_.Length);
			} else if (page_ == 3) {
				_DrawBalanceTable(g, page_, scrolls_.Length);
			} else if (page_ == 4) {
				DrawWindow(g, 224, 173, 0, WINDOW_OFFSET_Y, LT("レースレコード"), page_, scrolls_.Length);
				g.SetColor(20, 20, 255);
				g.DrawString(LT("名前"), 17, 25);
				g.DrawString(LT("ﾍﾞｽﾄﾀｲﾑ"), 163, 25);
				int rah = 4;

				int[] rect = apdat_.DrawBox(g, 10, 35 + rah, 203, 131, false);
				scrollList_.DrawScrollBar(g, rect[0] + rect[2] + 2, rect[1], rect[3], true, true);

				// An empty record list shows a message instead of the list.
				if (0 < scrollList_.list_.Count) {
					scrollList_.DrawList(g, 12, 37 + rah, 1, 37 + rah, 221, 129, DrawAllInfoRaceRecordBox, false, false, true);
				} else {
					g.SetColor(AppData.COLOR_FONT_BLACK);
					g.DrawString(LT("レースレコードがありません"), 112, 53, 2);
				}
			}

			// The button is drawn on every page, and its Click value is passed so it can respond
			// to touch.
			DrawDecideButton(
				g,
				LT("ランキング"),
				112,
				177,
				true,
				true,
				true,
				Click(1,1,1)
			);
		}

	}
}
