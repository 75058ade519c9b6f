/*
 * Runs the main-menu mode of SubForm, and also draws the generic message dialog and builds news
 * forms. InitMainMenu builds the top-level list ary1_, picks a corner button and sets up the
 * shared system button. Each frame, ProMainMenu reads input and moves processStep_ from 0 (main
 * list, cursor select_) to 1 (submenu list ary2_, cursor focus_) and back. DrawMainMenu renders
 * that same state and registers the touch areas that feed the key checks. value1_ counts frames
 * and drives the opening clip animation. A confirm dialog's answer is read back through dialog_
 * and dialogId_ on the next ProMainMenu call.
 */
using System.Collections.Generic;
using System.Text;

using data;
using main;
using surface;

using bririlin.common.cfg;
using bririlin.unity.graph;
using bririlin.unity.ui;
using bririlin.unity.util;

using ext.util;

using form;

namespace form {
	public partial class SubForm : MyFormBase, java.lang.JRunnable {

		/// <summary>
		/// Draws the message window, wraps text_ into its box and spreads selectButtons_ evenly
		/// along the bottom edge.
		/// </summary>
		private void DrawDialog(Graphics g, bool addSubButton) {
			int dialogW = 210;
			int dialogH = 122;

			int dy = 0;
			int wy = 0;

			// Outside Japanese, the window is 20 wider, and the text box starts 8 further left and
			// is 36 wider.
			if (!Jp()) {
				dialogW += 20;
				dy = -14 + 6;
				wy = 36;
			}


			this.DrawWindow(g, dialogW, dialogH, 0, WINDOW_OFFSET_Y, LT("メッセージ")); 

			int[] area = apdat_.DrawBox(g, 13 + dy, 28, 184 + wy, 70, false);




			// len adds the piece counts from splitting on newline and on <br>. A total above 2
			// widens the line spacing from 6 to 8.
			int len = 0;
			len = StringUtil.Split(this.text_, "\n").Length;
			len += StringUtil.Split(this.text_, "<br>").Length;

			int lineSpace = 6;
			if (2 < len) {
				lineSpace += 2;
			}

			TextLayout.Draw(g, this.text_, area[0], area[1], area[2], area[3], Graphics.GetColorOfRGB(6, 6, 6), lineSpace, 34);

			Font font = g.GetFont(null);
			// Buttons are skipped only for type 6 while saveState_ is not 2.
			if (this.type_ != 6 || this.saveState_ == 2) {
				int maxw = 0;
				int i;
				for (i = 0; i < this.selectButtons_.Length; i++) {
					int w = font.StringWidth(this.selectButtons_[i]);

					if (maxw < w) {
						maxw = w;
					}
				}
				maxw += 2; // 余裕

				// The button pitch defaults to 84. A wider label makes it 1.5 times that label's
				// width, so maxw 100 gives 150. With three or more buttons the pitch is exactly
				// maxw.
				int bw = 84;

				if (bw < maxw) {
					bw = maxw * 15 / 10;
				}

				if (2 < this.selectButtons_.Length) {
					bw = maxw;
				}

				for (i = 0; i < this.selectButtons_.Length; i++) {
					// Centers the row around dialogW/2. With dialogW 210, two buttons and bw 84,
					// the buttons land at 105-42=63 and 147. Each box is maxw+20 wide whatever the
					// pitch.
					int bx = dialogW / 2 - (this.selectButtons_.Length - 1) * bw / 2 + (i) * bw;
					// A lone button gets no drag touch. With more than one, each button's drag
					// code ORs in its index i.
					DrawSelectBox(g, selectButtons_[i], bx, dialogH - 22, maxw + 10 + 10, 2, true, i == select_, selectButtons_.Length == 1 ? null : Drug(131072 | i, 1, 0));
				}
			}

			if (selectButtons_.Length == 1) {
				GameView.AddTouch(4);
			}
		}

		/// <summary>
		/// Each MENU row holds the id, the localized label, a type (1 runs at once, 0 opens a
		/// submenu) and either a SubForm type or a SUB_MENU index. The id 1 row is kept only when
		/// NewMarks allows the create menu.
		/// </summary>
		private void InitMainMenu() {
			this.backAlpha_ = false;

			this.newMarks_ = new NewMarks();

			object[][] MENU = {
				// id  name                  st x, (状態はサブメニューが１つの時)
				new object[]{0, LT("建築"), (sbyte) 1, TYPE_BUILD_2},
				new object[]{1, LT("開発"), (sbyte) 0, 0},
				new object[]{2, LT("運営"), (sbyte) 0, 1},
				new object[]{3, LT("情報"), (sbyte) 0, 2},
				new object[]{4, LT("ｼｽﾃﾑ"), (sbyte) 0, 3},
			};

			this.ary1_= new java.util.Vector();
			int i;
			for (i = 0; i < MENU.Length; i++) {
				object[] menu = MENU[i];
				int id = (int) menu[0];
				bool push = true;
				if (id == 1) { // 開発
					if (!newMarks_.CheckOpenCreateMenu()) {
						continue;
					}
				}

				if (push) {
					this.ary1_.Add(MENU[i]);	
				}
			}

			// サブメニューをチェック
			bool rallyButton = false;
			// value2_ stays 1 unless a lined-up rally has new_ == 0. In that case the tournament
			// button draws a new mark.
			value2_ = 1;
			if (apdat_.IsWinter()) {
				for (i = 0; i < apdat_.rallyDataList_.Length; i++) {
					RallyData rd = apdat_.rallyDataList_[i];
					if (!rd.IsLineup()) {
						continue;
					}

					if (rd.new_ == 0) {
						value2_ = 0;
					}

					rallyButton = true;
				}
			}

			// The tournament button wins. Secretary tips are offered only when no rally is lined
			// up in winter.
			if (rallyButton) {
				// 大会
				button_ = new Button(this, null);
				button_.SetArea((object obj) => {
					return apdat_.resWindow_.seb[28].GetBoundingRect();
				});
				button_.SetRender((Graphics g, float x, float y, object obj) => {
					apdat_.resWindow_.DrawSeb(g, x, y, 28);
					DrawTipsTitle(g, LT("大会"), x + 15, y + 23);

					// 赤数字
					if (value2_ == 0) {
						this.DrawNewMark(g, x + 6, y - 4, true);
					}
				});
				button_.SetAction((object obj) => {
					Push(new SubForm(TYPE_RACE));
				});
			} else {
				// 秘書Tips
				List<Achieve> tips = new List<Achieve>();
				for (int i1 = 0; i1 < apdat_.achieveList_.Length; i1++) {
					Achieve tip = apdat_.achieveList_[i1];
					// A tip qualifies only if find_ is not 1, clear_ is not 0 and its tips_ text
					// is non-empty.
					if (tip.find_ == 1 || tip.clear_ == 0 || tip.tips_.Length <= 0) {
						continue;
					}

					tips.Add(tip);
				}

				if (0 < tips.Count) {
					// ランダムで一つ表示
					Achieve ach = Lib.Random(tips);

					// The chosen Achieve is stored as the button's object, so DrawMainMenu can
					// show its tips_ text in the bubble.
					this.button_ = new Button(this, ach);
					this.button_.SetArea((object obj) => {
						return apdat_.resHisyo_.seb[6].GetBoundingRect();
					});
					this.button_.SetRender((Graphics g, float x, float y, object obj) => {
						Hisyo.DrawTipsSecretary(g, x, y); // 画像
						DrawTipsTitle(g, LT("秘書Tips"), x + 15, y + 23);
					});
					this.button_.SetAction((object obj) => {
						Push(this.CreateAchieve(ach));
					});
				}
			}

			SetSystemButton();
		}

		/// <summary>
		/// One Button serves all four system entries. The int id passed as the Draw object selects
		/// the sprite, the hit area and any mark.
		/// </summary>
		private void SetSystemButton() {
			this.sysButton_ = new Button(this, null);
			// The area is written into the field SetSystemButtonArea_ and returned. For id 3 its
			// height grows by 28 so the photo-mode label below the sprite can be tapped. An id
			// outside 0–3 returns whatever the field last held.
			this.sysButton_.SetArea((object o) => {
				int sysId = (int) o;
				if(sysId == 0){
					//定期課金
					SetSystemButtonArea_ = apdat_.resWindow_.seb[93].GetBoundingRect();
				}else if(sysId == 1){
					//秘書変更
					SetSystemButtonArea_ = apdat_.resWindow_.seb[90].GetBoundingRect();
				}else if(sysId == 2){
					//説明書
					SetSystemButtonArea_ = apdat_.resWindow_.seb[92].GetBoundingRect();
				}else if(sysId == 3){
					//カメラマン
					SetSystemButtonArea_ = apdat_.resWindow_.seb[91].GetBoundingRect();
					SetSystemButtonArea_[3] += 28;
				}
				return SetSystemButtonArea_ ;
			} );
			this.sysButton_.SetRender((Graphics g, float x, float y, object obj) => {
				int sysId = (int) obj;
				// Only ids 0 and 1 switch to frame 1 in side mode.
				int sideModeIndex = (view_.IsSideMode())?1:0;
				if (sysId == 0) {
					apdat_.resWindow_.DrawSeb(g, x, y, 93, sideModeIndex);
					if (Billing.SearchNewMark()) {
						DrawNewMark(g,x,y,true);
					}
				}else if (sysId == 1) {
					apdat_.resWindow_.DrawSeb(g, x, y, 90,sideModeIndex);
					if(Hisyo.SearchNewMark()){
						DrawNewMark(g,x,y,true);
					}
				} else if (sysId == 2) {
					apdat_.resWindow_.DrawSeb(g, x, y, 92);
				} else if (sysId == 3) {
					apdat_.resWindow_.DrawSeb(g, x, y, 91);
					// The label plate goes under the button. Its y is the button sprite height,
					// and it is centered on x by subtracting half the plate width.
					int[] sebArea = apdat_.resWindow_.seb[91].GetSprite(0, 0);
					int dy = sebArea[5];

					// カメラマンモード
					int[] res = apdat_.resWindow_.seb[15].GetSprite(0, 0);
					int sw = res[4];
					int sh = res[5];
					apdat_.resWindow_.DrawSeb(g, x - sw / 2, y + dy, 15, 1);

					g.SetColor(20, 20, 255);
					g.DrawString(LT("撮影モード"), x, y + dy + sh / 2, 34);
				}
			});
		}

		/// <summary>
		/// Pushes font size 9 and draws the name bold in light yellow with a dark outline color,
		/// then pops the font back.
		/// </summary>
		private void DrawTipsTitle(Graphics g, string name, float x, float y) {
			g.PushFont(9);
			g.SetColor(255, 251, 152);
			g.DrawStringBold(name, x, y, Graphics.GetColorOfRGB(0x69, 0x64, 0x00), 2);
			g.PopFont();
		}

		/// <summary>
		/// Returns the result of Push or Pop when the form changes, otherwise true. A waiting
		/// dialog is cleared before its answer is acted on, so each answer is used once. Only
		/// result 0 leads anywhere: dialog id 0 opens the web page, 1 ends the app and 2 returns to
		/// the title.
		/// </summary>
		private bool ProMainMenu() {
			if (this.dialog_ != null) {
				int dialogResult = this.dialog_.result_;
				int dialogId = this.dialog_.dialogId_;
				this.dialog_ = null;
				if (dialogResult == 0) {
					if (dialogId == 0) {
						return this.Push(CreateWeb(Config.URL_SITE));
					}

					if (dialogId == 1) {
						return this.Push(CreateAppliEnd());
					}

					if (dialogId == 2) {
						return this.Push(CreateGoTitle());
					}
				}
			}

			// Until event 12 reports ready, input is ignored and frames are counted. Once more
			// than 10 frames have passed, the event is fired with -99.
			if (!apdat_.eventList_[12].CheckEvent()) {
				this.value1_++;
				if (10 < this.value1_) {
					apdat_.eventList_[12].ExeEvent(-99, 0, string.Empty);
				}

				return true;
			}

			// value1_ goes up once per frame. Setting it to 0 on a selection restarts the easing
			// animation in DrawMainMenu.
			this.value1_++;
			if (apdat_.IsPushSoftLabel(7)) {	// ソフト売却
				Pop();
				return this.Push(new SubForm(6));
			}
			if (apdat_.IsPushSoftLabel(11)) {
				// When APPLI_TYPE is not 0, a single space replaces the localized exit-game line.
				this.dialog_ = MakeDialog(LT("<0>カイロパークへ接続します",
					(Config.APPLI_TYPE != 0)? " ": LT("ゲームを終了して\n")), BUTTONSTR_HAI_IIE);
				this.dialog_.dialogId_ = 0;
				return this.Push(this.dialog_);
			}

			if (this.processStep_ == 0) {
				// ------------------------------------------------------
				// メイン選択処理
				// ------------------------------------------------------

				if (this.button_ != null && this.canvas_.CheckKeyPulse(2)) {
					// This form is popped before the corner button's action runs, so the form that
					// action pushes replaces the menu.
					Pop();
					this.button_.PushAction();
				}

				if (this.canvas_.CheckKeyRepeat(131072)) {    // 上
					// Adding the size before the modulo keeps the index non-negative and makes it
					// wrap. With 5 entries, select_ 0 becomes (0-1+5)%5 = 4.
					this.select_ = (this.select_ - 1 + this.ary1_.Size()) % this.ary1_.Size();
				}

				if (this.canvas_.CheckKeyRepeat(524288)) {    // 下
					this.select_ = (this.select_ + 1 + this.ary1_.Size()) % this.ary1_.Size();
				}

				if (this.canvas_.CheckKeyPulse(1048576) || this.canvas_.CheckKeyPulse(262144)) {
					// value1_ is reset so the submenu opens with its own grow animation.
					this.value1_ = 0;
					object[] menu = (object[]) this.ary1_.ElementAt(this.select_);
					int type = (sbyte) menu[2];
					int sub = (int) menu[3];
					this.ary2_= new java.util.Vector();
					this.focus_ = 0;

					// サブ選択に変わる
					if (type == 0) {
						// ary2_ keeps only the SUB_MENU rows whose id passes
						// NewMarks.CheckFindItem, in their table order.
						this.processStep_ = 1;
						for (int i = 0; i < SUB_MENU[sub].Length; i++) {
							object[] data = SUB_MENU[sub][i];
							string str = (string) data[0];
							int id = (int) data[1];
							if (NewMarks.CheckFindItem(id)) {
								this.ary2_.Add((object) SUB_MENU[sub][i]);
							}
						}
					} else {
						// 即実行
						Pop();
						// A type 1 row closes the menu and opens the SubForm type held in column
						// 3.
						return this.Push(new SubForm(sub));
					}
				} else if (apdat_.IsPushSoftLabel(3)) {	// 左・キャンセル
					return this.Pop();
				}
			} else if (this.processStep_ == 1) {
				// ------------------------------------------------------
				// サブ選択処理
				// ------------------------------------------------------
				object[] menu = (object[]) this.ary1_.ElementAt(this.select_);
				int id1 = (int) menu[0];

				// システムボタン
				if (this.sysButton_ != null) {
					for (int i = 0; i < SYS_BUTTON_KEY.Length; i++) {
						if (!this.canvas_.CheckKeyPulse(SYS_BUTTON_KEY[i][0])) {
							continue;
						}

						// Key index 0 works in any submenu. The other system keys count only while
						// main entry id 4 is selected.
						if (i == 0) {
							// do nothing
						} else if (id1 != 4) {
							// システム選択時のみ有効
							continue;
						}

						if (i == 0) {
							this.Push(new system.form.BillingForm(5));
							return this.Pop ();
						} else if (i == 1) {
							// 秘書
							this.Push(new SubForm(TYPE_HISYO_SELECT));
							return this.Pop();
						} else if (i == 2) {
							string uri = "https://play.google.com/store/apps/developer?id=Welmelia%20Co.%2CLtd";

							// Opens the external browser without returning, so the loop goes on
							// checking the remaining keys.
							Canvas.OpenBrowser(uri);
						}
						else if (i == 3)
						{
							// 撮影モード
							apdat_.SaveGame(true);	// 先にセーブデータを作っておく(広告更新によって、データ上書きを避けるため)
							apdat_.frmGame_.CaptureMode();
							return this.Pop();
						}
					}
				}

				if (this.canvas_.CheckKeyRepeat(131072)) {    // 上
					this.focus_ = (this.focus_ - 1 + this.ary2_.Size()) % this.ary2_.Size();
				}

				if (this.canvas_.CheckKeyRepeat(524288)) {    // 下
					this.focus_ = (this.focus_ + 1 + this.ary2_.Size()) % this.ary2_.Size();
				}

				// アクション
				if (this.canvas_.CheckKeyPulse(1048576) || this.canvas_.CheckKeyPulse(262144)) {
					// サブメニュー呼び出し
					object[] menu2 = (object[]) this.ary2_.ElementAt(this.focus_);
					// Negative values are special actions: -1 closes nothing and stays, -2 and -3
					// push a confirm dialog that is answered at the top of a later call, -4 opens
					// the fan list and -5 opens billing. Values of 0 or more are SubForm types.
					int sub = (int) menu2[1];

					SubForm next = null;
					if (sub == -1) {    // 閉じる
						// doNothing
					}
					else
                        if (sub == -2)
                        { // ゲーム終了
							this.dialog_ = MakeDialog(LT("ゲームを終了します"), BUTTONSTR_HAI_IIE, 1);
							this.dialog_.dialogId_ = 1;
							return this.Push(this.dialog_);
						}
						else
                            if (sub == -3)
                            { // タイトルへ戻る
								this.dialog_ = MakeDialog(LT("セーブをして<br>タイトルに戻ります"), BUTTONSTR_HAI_IIE, 1);
								this.dialog_.dialogId_ = 2;
								return this.Push(this.dialog_);
							}
							else
                                if (sub == -4) {
									next = this.CreateLookFanList();
								} else
                                    if (sub == -5) {
										this.Pop();
										return this.Push(new system.form.BillingForm(5));
									} else {
										next = new SubForm(sub);
									}


					if (next != null) {
						this.Pop();
						return this.Push(next);
					}

				} else if (apdat_.IsPushSoftLabel(3) || this.canvas_.CheckKeyPulse(65536)) {	// 左・キャンセル
					// Going back keeps select_ and ary1_ as they are. Only the step changes.
					this.processStep_ = 0;
					return true;
				}
			}

			return true;
		}

		/// <summary>
		/// Draws the main list, optional side panels, the corner button, and in step 1 the submenu
		/// and system buttons, adding a touch area for each.
		/// </summary>
		private void DrawMainMenu(Graphics g) {
			isAD = false;
			AddTouchFullBack();

			int[] sebArea = apdat_.resWindow_.seb[14].GetSprite(0, 0);
			int w = sebArea[4];
			int dy = sebArea[5];

			int space = 2;

			int menuH = dy + space;

			int menuAllH = this.ary1_.Size() * menuH;
			int menuAreaH = view_.GetGameHeight() - MapFormBase.VIEW_Y;
			// Centers the list vertically: with a 300-high area and 5 rows of 40+2, the origin y
			// is (300-210)/2 = 45.
			g.SetOrigin(0, (menuAreaH - menuAllH) / 2);
			bool topForm = apdat_.IsTopForm(this);

			int selY = 0;

			// MAINtime holds a saved timestamp string. If it is missing or at least 300 seconds
			// old, image 204 and its touch are used, otherwise image 203. Both are drawn at half
			// of their 216x120 source.
			if (UnityEngine.PlayerPrefs.HasKey("MAINtime")) {

				var dt = System.DateTime.Parse(UnityEngine.PlayerPrefs.GetString("MAINtime"));
				System.TimeSpan ts = System.DateTime.Now - dt;

				if (ts.TotalSeconds >= 300) {  //5分
					g.DrawScaledImage(apdat_.resShop_.img[204], -2 ,150 ,108 ,60 , 0,0 ,216 ,120);
					AddTouch(g, -2,150 ,108 ,60 ,Drug(2359297, 1, 0));
				} 
				else
				{
					g.DrawScaledImage(apdat_.resShop_.img[203], -2 ,150 ,108 ,60 , 0,0 ,216 ,120);
					AddTouch(g, -2,150 ,108 ,60 ,Drug(2359298, 1, 0));
				}
			}else{
				g.DrawScaledImage(apdat_.resShop_.img[204], -2 ,150 ,108 ,60 , 0,0 ,216 ,120);
				AddTouch(g, -2,150 ,108 ,60 ,Drug(2359297, 1, 0));
			}

			// メインメニュー
			for (int i = 0; i < this.ary1_.Size(); i++) {
				bool focus = (i == this.select_);

				object[] menu = (object[]) this.ary1_.ElementAt(i);
				int id = (int) menu[0];
				string name = (string) menu[1];

				int x = 0;
				int y = i * menuH;

				// In the first frames of step 0, each row's clip grows from zero toward its full
				// size as value1_ rises.
				if (processStep_ == 0 && value1_ < 3) {
					int clipW = Graph.Easing(0, w + 20, 3, value1_, 100);
					int clipH = Graph.Easing(0, dy, 3, value1_, 100);
					g.PushClip(x, y, clipW, clipH);
				}

				apdat_.resWindow_.DrawSeb(g, x, y, 14, (focus) ? 1 : 0);

				apdat_.resWindow_.DrawSeb(g, x, y, 16, id);

				// 開発 or 運営
				bool create = false;
				bool @new = false;
				bool ok = false;
				if (id == 0) {
					//建築
					@new = newMarks_.buildNew_;
				} else if (id == 1) { // 開発サブメニュー
					@new = newMarks_.IsResearchNew();
					create = newMarks_.IsResearceCreate();
				} else if (id == 2) { // 運営サブメニュー
					@new = newMarks_.IsManageNew();
					ok = newMarks_.IsManageOk();
				} else if (id == 4) {
					@new = Hisyo.SearchNewMark() || Billing.SearchNewMark();

				}

				// Places the warning icon near the right end of the build row.
				if (id == 0 && apdat_.player_.IsBuildWarning()) {
					apdat_.resWindow_.DrawSeb(g, x + 106 - 14, y + 10, 57);
				}
				DrawCreateAndNewMark(g, x, y - 1, create, @new, ok);

				// Centers the label in the part of the row right of a 27-pixel icon strip: with w
				// 107, strX = 27 + 40 = 67.
				int strX = x + 27 + (w - 27) / 2;
				int strY = y + dy / 2;
				DrawMenuFont(g, name, strX, strY, focus, 34);

				if (processStep_ == 0 && 3 < value1_) {
					// Resets the clip to the whole screen so the side panels outside the row can
					// draw.
					g.PushClip(0, 0, view_.GetGameWidth(), view_.GetGameHeight());

					if (id == 1 && 0 < apdat_.player_.createInvention_.Count) {
						int[] res = apdat_.resWindow_.seb[15].GetSprite(0, 0);
						Image img = apdat_.resWindow_.img[res[1]];
						int mx = x + w + 2;
						int my = y;
						int mw = 0 + 240 - mx;
						int h = res[5];

						// Shows at most 4 icons, 30 apart. Each bar is 28 wide on black, and the
						// green part scales by GetExeRatio as a percent, so 50 gives 14.
						for (int j = 0; j < apdat_.player_.createInvention_.Count && j < 4; j++) {  // 4件まで
							int px = mx + 3 + j * 30;
							int py = my;

							Invention invention = apdat_.player_.createInvention_[j];

							invention.DrawIcon(g, px, py);

							int barW = 28;
							int barH = 2;
							int barX = px;
							int barY = py + 28 - barH;

							g.SetColor(0, 0, 0);
							g.FillRect(barX, barY, barW, barH);
							barW = barW * invention.GetExeRatio() / 100;
							if(0 < barW){
							g.SetColor(27, 234, 16);
							g.FillRect(barX, barY, barW, barH);
							}


						}

						string msg = LT("作成中 <0>件", apdat_.player_.createInvention_.Count);
						g.PushFont(10);
						int bx = mx + 3;
						int by = my - 18 + 4;
						apdat_.resWindow_.DrawSeb(g, bx, by, 20,0);
						g.SetColor(255, 255, 255);
						g.DrawString(msg, bx + 32, by + 7, 34);
						g.PopFont();
					} else if (id == 2 && 0 < apdat_.player_.contractSponsor_.Count) {
						int mx = x + w + 2;
						int my = y;
						int mw = 0 + 240 - mx;
						// state_[0] gives the number of sponsor slots listed, and 3 or more picks
						// the larger panel sprite. Slots without a contract show the unsigned
						// label.
						int h = (((int) apdat_.player_.state_[0]) >= (3)) ? 60 : 59;

						ext.util.Lib.DrawWide(g, apdat_.resWindow_, h, mx, my, mw);

						g.PushFont(10);
						for (int j = 0; j < (int) apdat_.player_.state_[0]; j++) {
							int px = mx + 4;
							int py = my + j * 16 + 12 + 4;

							// A single slot is moved down 8 to sit in the middle of the panel.
							if ((int) apdat_.player_.state_[0] == 1) {
								py += 8;
							}

							g.SetColor(100, 34, 34);
							if (j < apdat_.player_.contractSponsor_.Count) {
								Sponsor sp = apdat_.player_.contractSponsor_[j];
								g.DrawString(sp.shortNameA_, px, py);

								g.DrawString(sp.GetRemainingPeriod(false), px + mw - 8, py, 4);
							}
							else {
								g.DrawString(LT("未契約"), px, py);
							}
						}

						int bx = mx + 3;
						int by = my - 18 + 16;
						apdat_.resWindow_.DrawSeb(g, bx, by, 20, 2);
						g.SetColor(255, 255, 255);
						g.DrawString(LT("契約中"), bx + 32, by + 7, 34);
						g.PopFont();
					}

					if (processStep_ == 0 && value1_ < 3) {
						g.PopClip();
					}
				}

				if (focus) {
					// selY keeps the focused row's y so the submenu lines up with it.
					selY = y;
				}

				// 選択カーソル


				if (this.processStep_ == 0) {
					if (focus) {
						// カーソル
						if (topForm) {
							apdat_.resCom_.DrawSeb(g, x + w, y + dy / 2, 2);
						}
					}

					// In step 0 each row gets a drag touch carrying its index. In step 1 the rows
					// are dimmed and tapping one is sent as a click instead.
					AddTouch(g, x, y, w, dy, Drug(131072 | i, 1, 0));
				} else {
					// 暗く
					g.SetColor(0, 0, 0, 96);
					g.FillRect(x, y, w, dy);

					AddTouch(g, x, y, w, dy, Click(16, 1, 1));
				}

				if (this.processStep_ == 0 && value1_ != 3) {
					g.PopClip();
				}
			}

			// The corner button shows only in step 0 and is drawn in screen coordinates. Its
			// bubble shows the tournament text unless the button holds an Achieve.
			if (processStep_ == 0 && button_ != null) {
				g.PushOrigin(0, 0, false);
				int bx = view_.GetGameWidth() - 51 + 6 - view_.GetSideSoftWidth(false);
				int by = view_.GetGameHeight() - 51;
				button_.Draw(g, bx, by, Click(1, 1, 1), null);

				// 吹き出し
				apdat_.resWindow_.DrawSeb(g, bx - 4, by + 12, 54);

				// Tips
				string text = LT("大会開催中です。<br>是非参加しましょう!!");

				if (button_.object_ is Achieve) {
					text = ((Achieve) button_.object_).tips_;
				}

				g.SetColor(AppData.COLOR_FONT_BLACK);
				g.PushFont(10);
				g.DrawString2(text, bx - 10 - 93, by + 12 + 17 - 13, 34);

				g.PopFont();
				g.PopOrigin();
			}

			object[] selMenu = (object[]) this.ary1_.ElementAt(this.select_);
			int selId = (int) selMenu[0];

			// 左下情報
			if (this.processStep_ == 0) {
				g.PushOrigin(0, 0, false);
				apdat_.frmGame_.DrawPisteScore(g);
				g.PopOrigin();
			}

			if (this.processStep_ == 1) {
				// サブメニュー選択
				int[] sebArea2 = apdat_.resWindow_.seb[15].GetSprite(0, 0);
				int w2 = sebArea2[4];
				int dy2 = sebArea2[5];
				// Keeps the submenu on screen. If its bottom in screen coordinates passes the game
				// height, selY moves up by the excess, so a bottom of 520 on a 480 screen lifts it
				// by 40.
				int subMenuY = selY + dy2 * this.ary2_.Size() + g.GetOriginY();
				if (0 < subMenuY - view_.GetGameHeight()) {
					selY -= subMenuY - view_.GetGameHeight();				
				}

				for (int i = 0; i < this.ary2_.Size(); i++) {
					object[] menu2 = (object[]) this.ary2_.ElementAt(i);
					string name = (string) menu2[0];
					int state = (int) menu2[1];

					int x = w + 2;
					int y = selY + i * dy2;
					bool focus2 = (this.focus_ == i);

					// アニメ
					int clipW = Graph.Easing(0, w2, 3, value1_, 100);
					int clipH = Graph.Easing(0, dy2, 3, value1_, 100);
					g.SetClip(x, y, clipW, clipH);

					apdat_.resWindow_.DrawSeb(g, x, y, 15, (focus2) ? 1 : 0);
					this.DrawMenuFont(g, name, x + w2 / 2, y + dy2 / 2, focus2, 34);

					// 開発 or 運営
					bool @new = false;
					@new = this.newMarks_.IsNew(state);
					bool ok = this.newMarks_.IsOk(state);
					// Here the ok flag is passed in the create position, so it shows the create
					// mark.
					DrawCreateAndNewMark(g, x, y, ok, @new);
					g.ClearClip();


					if (focus2) {
						// カーソル
						if (topForm) {
							apdat_.resCom_.DrawSeb(g, x + w2, y + dy2 / 2, 2);
						}
					}					

					AddTouch(g, x, y, w2, dy2, Drug(1572864 | i, 1, 0));
				}



				// ------------------------------------------------------
				// システムボタン
				// ------------------------------------------------------
				if (selId != 4) {
					return;
				}

				g.SetOrigin(0, 0);

				// システムメニュー中
				if(!view_.IsSideMode()){
					for (int i = 0; i < SYS_BUTTON_KEY.Length; i++) {
						int ev = SYS_BUTTON_KEY[i][1];

						int gameW = view_.GetGameWidth();
						int gameH = view_.GetGameHeight();

						if (i == 0) {
							// do nothing
						} else if (selId != 4) {
							// システム時のみ表示
							continue;
						}

						if (i == 0) {
							if (selId != 4) {
								Lib.SetAlpha(g, 178);
							}
							this.sysButton_.Draw(g, 3, gameH - 46, Click(ev, 1, 1), i);
							if (selId != 4) {
								Lib.ClearAlpha(g);
							}
						} else if (i == 1 && Hisyo.IsChangeOk()) {
							this.sysButton_.Draw(g, 67, gameH - 47, Click(ev, 1, 1), i);
						} else if (i == 2) {
							this.sysButton_.Draw(g, gameW - 45, 27, Click(ev, 1, 1), i);
						} else if (i == 3) {
							// Y 105 holds at 9:16 or narrower. Wider screens scale it down, so a
							// 0.75 ratio gives 105*0.5625/0.75 = 78.75.
							float sideOffsetY = 105f;
							float apsectRatio  = view_.GetGameWidth()*1.0f/view_.GetGameHeight();
							float thresholdSideRatio = (9.0f/16.0f);
							if(thresholdSideRatio<apsectRatio){
								sideOffsetY *= thresholdSideRatio / apsectRatio;
							}

							this.sysButton_.Draw(g, 178, sideOffsetY, Click(ev, 1, 1), i);
						}
					}
				}else{
					for (int i = 0; i < SYS_BUTTON_KEY.Length; i++) {
						int ev = SYS_BUTTON_KEY[i][1];

						int gameW = view_.GetGameWidth();
						int gameH = view_.GetGameHeight();

						if (i == 0) {
							// do nothing
						} else if (selId != 4) {
							// システム時のみ表示
							continue;
						}

						if (i == 0) {
							this.sysButton_.Draw(g, gameW - 68, 28, Click(ev, 1, 1), i);
						} else if (i == 1 && Hisyo.IsChangeOk()) {
							this.sysButton_.Draw(g, gameW -82-71, 28, Click(ev, 1, 1), i);
						} else if (i == 2) {
							this.sysButton_.Draw(g, gameW -34 -78, 28, Click(ev, 1, 1), i);
						} else if (i == 3) {
							// In side mode, the x offset of -10 is scaled by the side view ratio
							// when that ratio is positive.
							float aspectRatio = pad_.GetSideViewRatio();
							float sideAspect = -10f;
							if(0<aspectRatio){
								sideAspect*=aspectRatio;
							}

							this.sysButton_.Draw(g, gameW - view_.GetSideSoftWidth(false) - 40 +sideAspect, 144, Click(ev, 1, 1), i);
						}
					}}
			}
		}

		/// <summary>
		/// When both marks apply, they take turns every 12 frames of loopCounter_: frames 0–11 show
		/// the create mark and 12–23 the new mark.
		/// </summary>
		private void DrawCreateAndNewMark(Graphics g, int px, int py, bool create, bool newMark, bool ok = false) {
			bool createMark = create || ok;
			ok = true;
			if (createMark && newMark) {
				if (this.loopCounter_ / 12 % 2 == 0) {
					if (ok) {
						apdat_.resCom_.DrawSeb(g, px + 1, py, 91);
					} else {
						apdat_.resWindow_.DrawSeb(g, px, py - 2, 18);
					}
				} else {
					this.DrawNewMark(g, px + 1, py, true);
				}
			} else if (createMark) {
				if (ok) {
					apdat_.resCom_.DrawSeb(g, px + 1, py, 91);
				} else {
					apdat_.resWindow_.DrawSeb(g, px, py - 2, 18);
				}
			} else if (newMark) {
				this.DrawNewMark(g, px + 1, py, true);
			}
		}

		/// <summary>
		/// Resets the map's show-all button frame counter to 0 when the menu closes.
		/// </summary>
		private void FinishMainMenu() {
			apdat_.frmGame_.showAllMapButtonFrame_ = 0;
		}

		/// <summary>
		/// Public entry point that builds the news form with mode 0.
		/// </summary>
		public static SubForm MakeNews(int id, string arg) {
			return MakeNews(id, arg, 0);
		}

		private static SubForm MakeNews(int id, string arg, int mode) {
			AppData appData = AppData.GetInstance();
			data.News news = appData.newsList_[id];
			string text2 = appData.Replace(news.text_, arg);
			// The text layout width is textW-36, plus 10 outside Japanese: 160 in Japanese, 204
			// otherwise.
			int textW = (!MyFormBase.Jp()) ? 230 : 196;
			SubForm next = new SubForm();
			next.type_ = 7;
			next.x_ = 0;
			next.y_ = 0;
			next.select_ = 0;
			next.text_ = text2;
			next.textLay_ = CreateTextLayout(textW - 36
				+ ((!Jp()) ? 10 : 0)
				, 103
                , 3000
                , Graphics.GetColorOfRGB(37, 35, 54), 6, text2, false);
			next.textLay_.Flush();
			next.page_ = 0;
			// Counts lines of 18 pixels after adding 6, then divides by NEWS_LINES rounding up. A
			// height of 120 with NEWS_LINES 4 gives (7+3)/4 = 2 pages.
			next.pagesNum_ = ((next.textLay_.GetHeight() + 6) / 18 + (NEWS_LINES - 1)) / NEWS_LINES;
			next.newsHeadLine_ = news.headLine_;
			// The news effect_ picks the event resource through EvMessage.NEWS_LIST.
			next.resEvent_ = EvMessage.GetResource(EvMessage.NEWS_LIST[news.effect_]);
            return next;
		}

		private void InitNews(){
		}
	}
}
