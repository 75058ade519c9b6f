/*
 * Runs several modal event screens in one partial form: a skill-find event, a facility (chip)
 * upgrade tally, an item-get animation, the clear-point summary and a high-score screen. Each
 * screen has an Init method that fills shared fields (list_, list1_, value1_, value2_, frame_,
 * processStep_, resEvent_, eventText_, chipUpdateEffect_). A Pro method advances that state by one
 * step per call and returns true, or returns Pop()'s result when the screen closes. A Draw method
 * renders purely from the same fields. The Init method must run before its Pro and Draw
 * counterparts, because they cast and index what Init stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using bririlin.unity.ui;
using bririlin.unity.util;
using ext.util;
using ext.ui;
using data;
using game;
using bririlin.unity.graph;
using surface;
using main;

namespace form
{
	public partial class SubForm : MyFormBase, java.lang.JRunnable
	{
		//--------------------------------
        //********************************
		//--------------------------------
		// 枠外で回復と技発見
		private void InitFindProcessSkill()
		{
            // Event message entry 21 supplies the text, and the name of harvest value1_ is
            // substituted into it, so value1_ must already hold a valid harvestList_ index.
            EvMessage evMes = apdat_.evMessageList_[21];
            evMessage_ = evMes;
            eventText_ = apdat_.Replace(evMessage_.text_, apdat_.harvestList_[value1_].name_);

            // The first sprite animation (seb[0]) of this resource drives both the frame limit in
            // ProFindProcessSkill and the sprites drawn in DrawFindProcessSkill.
            resEvent_ = evMes.GetResource();
        }

        private bool ProFindProcessSkill()
        {
            // The jingle plays only on the call where frame_ is still 0, because frame_ is
            // incremented immediately after.
            if (frame_ == 0)
            {
                apdat_.PlayJingle(evMessage_.GetJingleSe());
            }

            frame_++;
            // Past the animation's last frame, frame_ is clamped so the final pose holds; for a
            // 30-frame animation it stays at 29. Only in that held state can the key pulse close
            // the screen.
            if (resEvent_.seb[0].GetMaxFrame() - 1 < frame_)
            {
                frame_ = resEvent_.seb[0].GetMaxFrame()-1;
                if (canvas_.CheckKeyPulse(1048576))
                {
                    return Pop();
                }
            }

            return true;
        }

        private void DrawFindProcessSkill(Graphics g)
        {
            int w = 224;
            int h = 173;

            DrawWindow(g, w, h, 0, WINDOW_OFFSET_Y, LT("イベント"));

            int boardX = 22;
            int boardY = 23;
            // Sprite 0 of frame 0 defines the visible board: indexes 6 and 7 give its x and y, and
            // 4 and 5 give its width and height, in the order SetClip takes them.
            int[] sp = resEvent_.seb[0].GetSprite(0, 0);

            g.PushOrigin(g.GetOriginX() + boardX, g.GetOriginY() + boardY);
            g.SetClip(sp[6], sp[7], sp[4], sp[5]);

            foreach (int[] sp2 in resEvent_.seb[0].GetSprites(frame_))
            {
                sp = sp2;
                int imgPart = sp[1];
                // Part -2 is a full-screen colour fill whose ARGB value is packed in sp[11]; for
                // example, 0x80FF0000 gives alpha 128, r 255, g 0, b 0. When sp[10] is 1, the fill
                // is blended using that alpha.
                if (imgPart == -2)
                {
                    int alpha = (int)((sp[11] & 0xFF000000L) >> 24);
                    int color = sp[11] & 0xFFFFFF;
                    int r = (color & 0xFF0000) >> 16;
                    int gr = (color & 0x00FF00) >> 8;
                    int b = (color & 0x0000FF);
                    if (sp[10] == 1)
                    {
                        g.SetRenderMode(1, alpha, 255 - alpha);
                    }
                    // A zero origin and a full-game-size clip are pushed so the fill escapes the
                    // board origin and clip; both are popped right after, restoring the board
                    // state for later sprites.
                    g.PushOrigin(0, 0);
                    g.PushClip(0f, 0f, view_.GetGameWidth(), view_.GetGameHeight());
                    g.SetColor(r, gr, b);
                    g.FillRect(0f, 0f, view_.GetGameWidth(), view_.GetGameHeight());
                    g.PopClip();
                    g.PopOrigin();
                    if (sp[10] == 1)
                    {
                        g.SetRenderMode();
                    }
                }
                else if (imgPart == 1)
                {
                    int sx = sp[6];
                    int sy = sp[7];
                    g.PushMatrix(Matrix.Scale(2f, 2f));
                    apdat_.harvestList_[value1_].DrawIcon(g, sx, sy);
                    g.PopMatrix();
                    continue;
                }
                else if (imgPart < 0)
                {
                    continue;
                }

                Lib.DrawSprite(g, this.resEvent_, sp);
            }

            g.ClearClip();
            g.PopOrigin();

            apdat_.DrawBox(g, 7, 106, 209, 63);
            // 文字表示
            {
                // The text is revealed 3 pixels of height per frame, so the full 63-pixel box is
                // shown from frame 21 on. From then on, GameView.AddTouch(4) is called on every
                // draw.
                int textH = frame_ * 3;
                if (63 < textH) { textH = 63; GameView.AddTouch(4); }
                g.SetClip(7f, 106f, 209f, textH);

                bririlin.unity.ui.TextLayout.Draw(
                    g, eventText_
                    , 7, 106
                    , 209, 63
                    , AppData.COLOR_FONT_BLACK
                    , 5, 34
                );

                apdat_.resCom_.DrawSeb(g, 206, 161, 12);
                g.ClearClip();
            }
        }



		//--------------------------------
        //********************************
		//--------------------------------
		// チップアップデートイベント2
		private static SubForm CreateChipUpdateEvent2(ChipModel model,List<object> list)
		{
			// Each list element must be an object[] holding a Harvest and an int[] whose index 0
			// is the gained amount, because InitChipUpdateEvent2 casts it that way.
			SubForm f = new SubForm(TYPE_CHIP_UPDATE_EVENT_2);
			f.chipModel_ = model;
			f.list_ = list;
			return f;
		}
		private void InitChipUpdateEvent2()
		{
			// 獲得した資源の登録
			List<object> newList = new List<object>();
			// Entries with an amount of 0 or less are dropped. Each kept entry gets a start wait
			// of 20 frames per entry kept before it, so the third kept entry waits 40. Slots 4 and
			// 5 are filled later in ProChipUpdateEvent2.
			for (int i = 0; i < list_.Count; i++)
			{
				object[] tmp = (object[])list_[i];
				Harvest h = (Harvest)tmp[0];
				int num = ((int[])tmp[1])[0];

				if (num <= 0) { continue; }

				int waitframe = newList.Count * 20;
                newList.Add(new object[] { h
                    , new int[] { num
                        , 0    // 状態
                        , 0    // カウンタ
                        , waitframe  // スタートまでウェイトカウンタ
                        , 0
                        , 0
                    } 
                });
			}
            list_ = newList;
			// 効果データ 0:料金 1:人気
			chipUpdateEffect_ = new List<int[]>[2];
			chipUpdateEffect_[0] = new List<int[]>();
			chipUpdateEffect_[1] = new List<int[]>();
		}

		private void AddChipUpdateEffect(bool fee, int type, int exp = 0, int comp = 0)
		{
			// An effect is {type, age, countdown, amount, compatibility}. The fee flag picks list
			// 0 when true and list 1 when false.
			chipUpdateEffect_[(fee)?(0):(1)].Add(new int[]{type,0,0,exp,comp});
		}

		private void UpdateChipUpdateEffect(bool popular, List<int[]> list, LvupObject lvo)
		{
            // Iterating backwards lets RemoveAt(i) run without skipping entries. A type-0 effect
            // appended during the loop lands past the starting index, so it is first aged on the
            // next call.
            for (int i = list.Count-1; 0 <= i; i--)
            {
                int[] eff = list[i];
                eff[2]--;
                eff[1]++;

                // A type-2 effect feeds its amount into the level object gradually: each call adds
                // the difference between the easing values at consecutive ages, going from 0
                // toward eff[3] over 10 steps.
                if (eff[0] == 2)
                {
                    int old = Graph.Easing(0, eff[3], 10, eff[1] - 1, 0);
                    int now = Graph.Easing(0, eff[3], 10, eff[1], 0);
                    int add = now - old;
                    // When AddExp returns a positive value, the first type-0 effect in the list
                    // gets its age reset so its animation replays. If there is none, one new
                    // type-0 effect is appended.
                    if (0 < add && 0 < lvo.AddExp(add))
                    {
                        bool findAllEnd = true;
                        for (int j = 0; j < list.Count; j++)
                        {
                            int[] eff2 = list[j];
                            if (eff2[0] == 0)
                            {
                                // リセット
                                eff2[1] = 0;
                                findAllEnd = false;
                                break;
                            }
                        }
                        if (findAllEnd)
                        {
                            AddChipUpdateEffect(popular, 0, 0, 0);
                        }
                    }
                }

                // Every effect is removed once its age passes 20, which is on its 21st update.
                if (20 < eff[1])
                {
                    list.RemoveAt(i);
                }
            }
		}
		
		private bool ProChipUpdateEvent2()
        {
            ChipModel model = chipModel_;

            // Both effect lists are aged on every call, in either step, so floating numbers keep
            // animating while harvests are still dropping in. The level object passed is the fee
            // level for list 0 and the popularity level for list 1.
            for (int i = 0; i < chipUpdateEffect_.Length; i++)
            {
                UpdateChipUpdateEffect(i == 0, chipUpdateEffect_[i], ((i == 0) ? (model.bonusFeeLv_) : (model.bonusPopularLv_)));
            }
            
			if (processStep_ == 0)
			{
                // 背景カウンタ
                value1_ = (value1_ + 1) % apdat_.resGame_.seb[18].GetMaxFrame();

                // The screen moves to step 1 only when the background animation wraps back to
                // frame 0 and all harvest entries and effects are gone. This means a full
                // background cycle always completes first.
                if (value1_ == 0 && list_.Count <= 0 
                    && chipUpdateEffect_[0].Count <= 0 && chipUpdateEffect_[1].Count <= 0)
				{
					// 終了
					processStep_ = 1;
					return true;
				}
				// 獲得処理
				for (int i = list_.Count-1; 0 <= i; i--)
				{
					object[] tmp = (object[])list_[i];
					Harvest h = (Harvest)tmp[0];
					int[] n = (int[])tmp[1];

					// An entry does nothing until its start wait counts down. An entry with a wait
					// of 0 drops to -1 and proceeds on its first call.
					n[3]--;
					if (0 < n[3]) { continue; }

					// State 0 is the falling icon: after its counter exceeds 20, the entry
					// switches to state 1, the harvest is added to the model, and its fee and
					// popularity gains are computed.
					if (n[1] == 0)
					{
						n[2]++;
						if (20 < n[2])
						{
							n[1] = 1;
							n[2] = 0;
							ChipModel.AddHarvest(model.harvest_, h, n[0]);

							// 獲得した資源の生産量と仲の相性によって人気と料金の変動を確定させる。
							int comp = model.GetUseHarvestCompati(h);
							int popular = h.buildPopular_ * n[0];
							int fee = h.buildFee_ * n[0];
							// Compatibility 1 doubles both gains and 2 halves them with integer
							// division; for example, buildFee_ 3 times an amount of 5 gives 15,
							// halved to 7.
							if (comp == 0)
							{
                                // 普通
							}
							else if (comp == 1)
							{
								// 良い
								popular *= 2;
								fee *= 2;
							}
							else if (comp == 2)
							{
								// 悪い
								popular /= 2;
								fee /= 2;
							}
							// Only a positive gain creates a floating type-2 effect for that row.
							if (0 < fee) { AddChipUpdateEffect(true, 2, fee, comp); }
							if (0 < popular) { AddChipUpdateEffect(false, 2, popular, comp); }

							// エフェクト設定
							if (0 < popular || 0 < fee)
							{
								// n[4] and n[5] choose the effect drawn and the sound played in
								// state 1. There is one pair for good compatibility, one for other
								// gains, and one for no gain at all.
								if (comp == 1) { n[4] = 10; n[5] = 14; }
								else { n[4] = 5; n[5] = 18; }
							}
							else
							{
								n[4] = 6; n[5] = 22;
							}
						}
					}
					else if (n[1] == 1)
					{
						// State 1 plays its sound on the first frame. It then advances n[2] modulo
						// the effect's length and removes the entry when n[2] wraps to 0, which
						// happens after exactly one pass.
						if (n[2] == 0) { apdat_.PlaySe(n[5]); }
						int effMaxFrm = apdat_.GetEffectMaxFrame(n[4]);
						n[2] = (n[2]+1) % effMaxFrm;
						if (n[2] == 0)
						{
							list_.RemoveAt(i);
						}
					}

				}
			}
			else if (processStep_ == 1)
			{
				// On the key pulse this form is popped and the foods are scanned from last to
				// first. Each food whose CheckFind(model) passes has its id added to every chip
				// model in its modelIDs_, and a new-menu form is pushed for it.
				if (canvas_.CheckKeyPulse(1048576))
				{
					Pop();
					// 新規メニューのあるフードを探す
					for (int i = apdat_.foodList_.Length-1; 0 <= i; i--)
                    {
                        Food food = apdat_.foodList_[i];
                        if (!food.CheckFind(model)) { continue; }
                        for (int j = 0; j < food.modelIDs_.Length; j++)
                        {
                            apdat_.chipModelList_[food.modelIDs_[j]].foodList_.Add(food.id_);
                        }
                        Push(CreateNewMenu(model, food));
                    }
				}
			}
			
            return true;
        }
		
		private void DrawChipUpdateEvent2(Graphics g)
        {
            DrawWindow(g, 224, 173, 0, WINDOW_OFFSET_Y, LT("施設強化"));
			
			//******************************
			// 外枠
			int[] bd = apdat_.DrawBox(g, 10, 36, 203, 131);

			// チップ
			ChipModel model = chipModel_;
			int bx = 66;
			int by = 47;
			int bw = 90;
			int bh = 63;
            model.DrawThumbnail(g, bx, by);

			// データ
			apdat_.resGame_.DrawSeb(g, bx+10, by+bh-4, 18, value1_);

			// The clip keeps falling icons, which start above the thumbnail, from showing outside
			// its box.
			g.SetClip(bx, by, bw, bh);

			// 表示だし
            for (int i = list_.Count-1; 0 <= i; i--)
            {
                object[] tmp = (object[])list_[i];
                Harvest h = (Harvest)tmp[0];
                int[] n = (int[])tmp[1];
				// Entries still in their start wait are not drawn.
				if (0 < n[3]) { continue; }

				if (n[1] == 0)
				{
					int gx = bx + bw/2;
					// The icon's y moves from by-56 toward by+17 over 15 easing steps, driven by
					// the state-0 counter.
					int gy = by - 16 + Graph.Easing(-40, 33, 15, n[2], 80);
					game.Get.Draw(g, gx, gy, 2, game.Get.Harvest(h.id_, n[0]), false);
				}
				else if (n[1] == 1)
				{
					int gx = bx + (bw - 16)/2;
					int gy = by -16 + 30;
					apdat_.DrawEffect(g, gx + 8, gy + 16, n[4], n[2]);
				}
            }

			g.ClearClip();
			
			int[] kbd = DrawBoard(g, 12, 120, 0, 199);

			g.SetColor(255, 255, 255);
			// Each row is {title, level object or null, value}. A null level skips the experience
			// bar. The row index also picks the icon and the number format: row 1 prints plain
			// digits, and the other rows use CommaMoney.
			object[][] infoTable = new object[][]{
                    new object[] { LT("料金"), model.bonusFeeLv_, model.GetDefFee() }
                    , new object[] { LT("人気"), model.bonusPopularLv_, model.GetPopular(false) }
                    , new object[] { LT("維持費"), null, model.GetRunningCost() }
                };
            g.PushFont(11);
			for (int i = 0; i < infoTable.Length; i++)
			{
				string title = (string)infoTable[i][0];
				LvupObject value = (LvupObject)infoTable[i][1];
				int v = (int)infoTable[i][2];
				// Rows are 13 pixels apart. The effect drawing below uses the same formula with z,
				// so effect list 0 lines up with the fee row and list 1 with the popularity row.
				int oy = kbd[1] + 6 + i*13-2;
				int ox = kbd[0] + 4+4;
				int oy2 = oy;

				if (i == 0)
				{
					apdat_.resCom_.DrawSeb(g, ox, oy2, 40);
				}
				else if (i == 1)
				{
					apdat_.DrawManageIcon(g, ox, oy2-2);
				}

				g.SetColor(255, 255, 255);
				g.DrawString(title, bx-4, oy, 4);
				if (value != null) { DrawExpBar(g, bx + 2, oy + 1, bw - 4, value); }
				g.SetColor(255, 255, 255);
				string txt = ((1 == i)?(string.Empty + v):(Lib.CommaMoney(v)));
				g.DrawString(txt, kbd[0]+kbd[2]-20, oy, 4);
			}
            g.PopFont();
			
			// 効果
			for (int z = 0; z < chipUpdateEffect_.Length; z++)
            {
                for (int i = 0; i < chipUpdateEffect_[z].Count; i++)
                {
                    int[] eff = chipUpdateEffect_[z][i];
                    // A type-2 effect draws its signed amount rising 10 pixels over 20 frames. It
                    // is opaque for ages up to 10 and fades to transparent over ages 11 to 20.
                    // Colour 38 marks good compatibility, and 15 is used otherwise.
                    if (eff[0] == 2)
                    {
						int alpha = 255;
						if (0 < eff[1]-10)
						{
							alpha = Graph.Easing(255, 0, 10, eff[1]-10, 80);
						}
						Lib.SetAlpha(g, alpha);

                        int ny = kbd[1] + 6 + z * 13-2 - Graph.Easing(0, 10, 20, eff[1], 80);
						int col = ((eff[4] != 1)?(15):(38));
                        Lib.DrawSignNum(g, eff[3],
                            bx + (bw-26)/2-4,
                            ny, 2, col, 14
                        );
						Lib.ClearAlpha(g);
                    }
                    else if (eff[0] == 0)
                    {
						int mx = bx+2+bw-4-30-4+4;
						int my = kbd[1] + 6 + z * 13-2-1+2;
                        g.SetClip(mx, my - 1, 50f, 26f);
						int mox = Graph.Easing(-34, 0, 10, eff[1], 80);
                        apdat_.resCom_.DrawSeb(g, mx+mox, my - 1, 76);
						g.ClearClip();
                    }
                }
            }
			
			// The finish button and touch registration appear only in step 1, the only step in
			// which ProChipUpdateEvent2 accepts the closing key.
			if (processStep_ == 1)
			{
                // 完了ボタン
                apdat_.resCom_.DrawSeb(g, kbd[0]+kbd[2]-10, kbd[1]+kbd[3]-10, 12);

				GameView.AddTouch(4);
			}
        }

        private void DrawExpBar(Graphics g, int boxX, int boxY, int boxW, LvupObject lvo)
        {
            // The bar background is the box width minus 34, and the fill covers the inner width
            // times GetNextExpRatio() as a percent. With boxW 86, barW is 52, the inner width is
            // 50, and a ratio of 40 fills 20 pixels.
            int barW = boxW - 30 - 4;
            g.SetColor(AppData.COLOR_FONT_BLACK);
            g.FillRect(boxX, boxY, barW, 6f);
            barW = (barW-2) * lvo.GetNextExpRatio() / 100;
            if (0 < barW)
            {
                g.SetColor(0, 255, 0);
                g.FillRect(boxX + 1, boxY + 1, barW, 4f);
            }
            int px = boxX + boxW - 30;
            int py = boxY - 1;
            apdat_.resCom_.DrawSeb(g, px, py, 73);
            // At max level a fixed sprite replaces the level number.
            if (lvo.IsLvMax())
            {
                apdat_.resCom_.DrawSeb(g, px + 12 + 2, py + 1, 74);
            }
            else
            {
                apdat_.DrawNumImage(g, 17, lvo.lv_, px+30, py+1, 0, 4);
            }
        }

        // 獲得エフェクト
        public static SubForm CreateGetEvent(int[] get)
        {
            // The array is read as [0] type, [1] id (or the money amount for type 0) and [2]
            // count. The same array is passed to game.Get.Add when the screen closes.
            SubForm f = new SubForm(TYPE_GET_EVENT_2);
            f.list1_ = get;

            return f;
        }

        private void InitGetEvent2()
        {
            int getType = list1_[0];

            string getTitle = string.Empty;
            string mes = game.Get.single;
            // Types 0, 1, 2, 3, 4 and 7 build a title, and any other type leaves it empty. For
            // types 1 to 3, a count above 1 switches to the plural message.
            if (getType == 0)
            {
                getTitle = Lib.CommaMoney(list1_[1]);
            }
            else if (getType == 1)
            {
                getTitle = LT("資源 <0> \t<1>", apdat_.harvestList_[list1_[1]].name_ + "\t" + list1_[2]);
                if (1 < list1_[2]) { mes = game.Get.multiple; }
            }
            else if (getType == 2)
            {
                getTitle = LT("大会ｱｲﾃﾑ <0> \t<1>", apdat_.rallyItemList_[list1_[1]].name_ + "\t" + list1_[2]);
                if (1 < list1_[2]) { mes = game.Get.multiple; }
            }
            else if (getType == 3)
            {
                getTitle = apdat_.chipModelList_[list1_[1]].name_ + "\t" + list1_[2];
                if (1 < list1_[2]) { mes = game.Get.multiple; }
            }
            else if (getType == 4)
            {
                getTitle = apdat_.skiList_[list1_[1]].name_;
            }
            else if (getType == 7)
            {
                getTitle = apdat_.liftModelList_[list1_[1]].name_;
            }
            eventText_ = bririlin.unity.util.StringUtil.Replace(mes, getTitle);

			resEvent_ = EvMessage.GetResource(8);
			value1_ = 0;
			// value1_ becomes the animation frame. value2_ starts at 1 and is set to 0 at the
			// marker frame, and DrawGetBox passes it to GetNumWidth.
			value2_ = 1;
        }

        private bool ProGetEvent2()
        {
            // While the animation runs, a frame whose first sprite has part -99 plays sound 14.
            // After the animation ends, frame_ counts up and drives the text reveal.
            value1_++;
            if (value1_ < resEvent_.seb[0].GetMaxFrame())
            {
                if (resEvent_.seb[0].GetSprite(value1_, 0)[1] == -99)
                {
                    value2_ = 0;
                    apdat_.PlaySe(14);
                }
            }
            else
            {
                frame_++;
            }

            // The gain is applied only when the screen is dismissed, which is allowed once frame_
            // passes 20. An earlier key pulse sets frame_ to 20, so after the animation ends one
            // more frame passes before the next press closes the screen.
            if (20 < frame_)
            {
                if (canvas_.CheckKeyPulse(1048576) || apdat_.IsPushSoftLabel(3))
                {
                    game.Get.Add(list1_);
                    return Pop();
                }
            }
            if (canvas_.CheckKeyPulse(1048576))
            {
                frame_ = 20;
            }

            return true;
        }
        
        private void DrawGetEvent2(Graphics g)
        {
			Lib.SetCenterOrigin(g);

			int[] sp = resEvent_.seb[0].GetSprite(0, 1);
			int px = sp[6];
            int py = sp[7];
            int pw = sp[4];
            int ph = sp[5];
            // The origin is shifted so the rectangle of sprite 1 in frame 0 is centred in a
            // 240-pixel area. For example, with x 20 and width 100, the shift is -20 + 70 = +50.
            g.SetOrigin(g.GetOriginX()-sp[6]+(240-sp[4])/2, g.GetOriginY()-sp[7]+(240-sp[5])/2);
            if (value1_ < resEvent_.seb[0].GetMaxFrame())
            {
                foreach (int[] sp2 in resEvent_.seb[0].GetSprites(value1_))
                {
					sp = sp2;
					int part = sp[1];
					// Part -100 marks where the get box is drawn inside the animation, and any
					// other negative part is skipped.
					if (part == -100)
                    {
						DrawGetBox(g, list1_, px, py, pw, ph);
                    }
					else if (part < 0)
                    {
                        continue;
                    }

					Lib.DrawSprite(g, this.resEvent_, sp);
                }
            }
            else
            {
                // After the animation, the box stays drawn, and effect 5 and sprite 6 play above
                // it at 2x scale, timed by frame_.
                DrawGetBox(g, list1_, px, py, pw, ph);
                g.PushMatrix(Matrix.Scale(2f, 2f));
                {
                    apdat_.DrawEffect(g, px + pw/2, py -30, 5
                        , frame_);
                    apdat_.resCom_.DrawSeb(g, px + (pw-58)/2, py -30
                        , 6);
                    
                }
                g.PopMatrix();
            }
			
            {
                int[] bd = DrawBoard(g, px+(pw-199)/2, py+ph, 0, 199);
				{
					// The text reveals 3 pixels per frame up to 64, so it is fully shown from
					// frame 22 on.
					int showPmes = frame_ * 3;
					if (64 < showPmes) { showPmes = 64; }
                    g.SetClip(bd[0], bd[1], 199f, showPmes);

                    TextLayout.Draw(
                        g, eventText_
                        , bd[0], bd[1]
                        , 199, 44
                        , bririlin.unity.ui.Graphics.GetColorOfRGB(255, 255, 255)
                        , 5, 34
                    );

                    apdat_.resCom_.DrawSeb(g, bd[0]+bd[2]-10, bd[1]+bd[3]-10+2, 12);
                    
                    g.ClearClip();

					GameView.AddTouch(4);
                }
            }
        }
        
        private void DrawGetBox(Graphics g, int[] get, int boxX, int boxY, int boxW, int boxH)
        {
			// 獲得物
			if (list1_[0] == 0)
			{
				// Money is drawn centred horizontally and moved down by half of the box height
				// minus 10.
				boxY += (boxH-10)/2;
				game.Get.Draw(g, boxX + boxW/2, boxY, 2, list1_, true);
			} 
			else if (list1_[0] == 1 || list1_[0] == 2)
			{
				float scaOrg = 2f;
				g.PushMatrix(Matrix.Scale(scaOrg, scaOrg));
				int ox = 0;
				int oxWidth = Lib.GetNumWidth(value2_);
				// A value2_ with more than one digit shifts the icon left by 2 units per digit,
				// before the 2x scale applies.
				if (1 < oxWidth) { ox -= oxWidth*2; }
				int dx = boxX + (boxW - 32)/2;
				int dy = boxY + (boxH - 32)/2;
                int[] dInfo = (list1_[0] == 1) ? (game.Get.Harvest(list1_[1], list1_[2])) : (game.Get.RallyItem(list1_[1], list1_[2]));
				game.Get.Draw(g, dx + ox, dy, 2, dInfo, false, false, true, scaOrg);
				g.PopMatrix();
			}
            else if (list1_[0] == 3)
            {
                ChipModel model = apdat_.chipModelList_[list1_[1]];
                float scale = 1f;
                model.DrawBoxIcon(g, boxX, boxY, boxW, boxH, scale);
                // The count badge appears only for counts above 1, and its width is 13 plus 8 per
                // digit. A count of 12 gives mlw 16, so the badge starts at boxX+boxW-33.
                if (1 < list1_[2])
                {
                    int mlw = Lib.GetNumWidth(list1_[2]) * 8;
                    int mx = boxX + boxW - 4 - (13+mlw);
                    int my = boxY + boxH - 14;
                    apdat_.resCom_.DrawSeb(g, mx, my, 14, 13);
                    mx += 13;
                    apdat_.DrawNumImage(g, 14, list1_[2], mx, my - 1, 0, 1);
                }
				g.ClearClip();
            }
            else if (list1_[0] == 4)
            {
                Ski ski = apdat_.skiList_[list1_[1]];
                int[] skiSp = apdat_.resSki_.seb[0].GetSprite(ski.type_, 1);
                // The ski icon is drawn scaled 2x and centred in the box. The sprite's own offsets
                // are subtracted so its rectangle, not its origin, is what gets centred.
                Lib.DrawScaleCenter(g, boxX, boxY-10, boxW, boxH, skiSp[4], skiSp[5], 2f, (float drawX, float drawY) =>
                {
                    ski.DrawIcon(g, drawX-skiSp[6], drawY-skiSp[7]);
                });
            }
            else if (list1_[0] == 7)
            {
                LiftModel model = apdat_.liftModelList_[list1_[1]];
                model.Draw(g, boxX + 2, boxY + 2);
            }
        }
		
		//--------------------------------
        //********************************
		//--------------------------------
		// クリアポイント
		private void InitClearPoint()
		{
			// Each row is {title, int[] {points, shown flag, counter}, display text}. The weights
			// are: rank times 10000, visitors times 1, research, product and customer counts times
			// 100, and rally wins times 2000.
			list_ = new List<object>();
			
			AddClearCommand(LT("ランク"), apdat_.player_.rankNum_ * 10000, string.Empty + apdat_.player_.rankNum_);
			AddClearCommand(LT("総来客数"), apdat_.player_.count_[3] * 1, LT("<0>人", apdat_.player_.count_[3]));
			AddClearCommand(LT("研究数"), EventData.alreadyInventionNum_ * 100, LT("<0>回", EventData.alreadyInventionNum_));
			AddClearCommand(LT("商品開発数"), EventData.alreadyFoodFindNum_ * 100, LT("<0>回", EventData.alreadyFoodFindNum_));
			AddClearCommand(LT("客発見数"), EventData.alreadyCustomerFindNum_ * 100, LT("<0>人", EventData.alreadyCustomerFindNum_));
			AddClearCommand(LT("大会優勝数"), EventData.alreadyRallyClearNum_ * 2000, LT("<0>回", EventData.alreadyRallyClearNum_));
			int achievePoint = 0;
			for (int i = 0; i < apdat_.achieveList_.Length; i++)
			{
				Achieve ach = apdat_.achieveList_[i];
				// Achievements with clear_ equal to 1 or an empty term_ are left out of the sum.
				if (ach.clear_ == 1 || (ach.term_.Length<=0))
				{
					continue;
				}
				achievePoint += ach.point_;
			}
			AddClearCommand(LT("実績"), achievePoint, achievePoint + "pt");
			
            // The total is summed over all rows at init, so it does not depend on the reveal
            // animation.
            totalPoint_ = 0;
			for (int i = 0; i < list_.Count; i++)
			{
				object[] tmp = (object[])list_[i];
				int[] n = (int[])tmp[1];
				totalPoint_ += n[0];
			}

            scrollList_ = new ScrollList(list_, 4, 32, 1, 0);
		}
		
		private void AddClearCommand(string title, int point, string text)
		{
			list_.Add(new object[]{ title, new int[]{point, 0, 0}, text });
		}
		
		private bool ProClearPoint()
        {
            // Event 50 runs once on the first call, and then the reveal starts.
            if (processStep_ == 0)
            {
                processStep_ = 1;
				apdat_.eventList_[50].ExeEvent(-99, 0, string.Empty);
            }
            else if (processStep_ == 1)
            {
				// 1つづつ登場
                for (int i = 1, j = 0; j < i; j++)
                {
					if (!Lib.CheckLength(scrollList_.list_, j))
                    {
                        processStep_ = 2;
                        break;
                    }
					else
                    {
						object[] tmp = (object[])scrollList_.list_[j];
						int[] n = (int[])tmp[1];
						if (n[1] == 0)
						{
							n[2]++;
							if (10 < n[2]) { n[1] = 1; }
						}
						else
						{
							scrollList_.select_ = i;
							scrollList_.ResetCamera();
							i++;
						}
                    }
                }
            }
			else if (processStep_ == 2)
			{
				value1_++;
				scrollList_.Update();
				// On key 2, a total above the saved best is stored with the player's save name and
				// triggers event 51; otherwise event 52 runs. Both paths then set flag 3, grant
				// 100 tickets, save and close.
				if (canvas_.CheckKeyPulse(2))
				{
                    if (apdat_.sysSave_.lngs[0] < totalPoint_)
                    {
                        apdat_.sysSave_.lngs[0] = totalPoint_;
                        apdat_.sysSave_.strs[0] = apdat_.player_.saveName_;
                        apdat_.eventList_[51].ExeEvent(-99, 0, AppData.CommaSeparate(totalPoint_) + "P");
                    }
                    else
                    {
                        apdat_.eventList_[52].ExeEvent(-99, 0, AppData.CommaSeparate(totalPoint_) + "P");
                    }
                    apdat_.player_.EventFlagOn(3);

					// チケット
					apdat_.player_.GetWairoTicket(100);
					
					apdat_.SaveNextGame();
					return Pop();
				}
			}
            return true;
        }
        
        private void DrawClearPoint(Graphics g)
        {
            DrawWindow(g, 229, 182, 0, WINDOW_OFFSET_Y, LT("クリアポイント"));
			apdat_.resWindow_.DrawSeb(g, 114, 2, 97);
            
			int[] bd = apdat_.DrawBox(g, 11, 22, 207, 139);
			
			// The scroll bar, total and button are drawn only in step 2, after every row has been
			// revealed.
			bool showAll = processStep_ == 2;
			if (showAll)
			{
				scrollList_.DrawScrollBar(g, bd[0]+bd[2]+2, bd[1], bd[3], true, true);
			}
			scrollList_.DrawList(g, bd[0]+2, bd[1]+2
				, bd[0]+2-20, bd[1]+2
				, bd[2]-4+20, bd[3]-4-4, DrawClearPointBox, false, true, showAll);
			
			if (!showAll) { return; }
			
			// These sprites show frame 0 for the first 10 calls of step 2 and frame 1 afterwards.
			apdat_.resWindow_.DrawSeb(g, 46, 214, 99, (value1_<10)?(0):(1));
			apdat_.resWindow_.DrawSeb(g, 183, 214, 98, (value1_<10)?(0):(1));
			g.SetColor(AppData.COLOR_FONT_BLUE);
			g.DrawString(LT("合計"), bd[0]+2+29+6, 166);
			g.SetColor(AppData.COLOR_FONT_BLACK);
			g.DrawString(AppData.CommaSeparate(totalPoint_) + "P", 163, 166, 4);
			
			// This is the same comparison ProClearPoint uses before saving, so the record marker
			// shows exactly when the total will replace the stored best.
			if (apdat_.sysSave_.lngs[0] < totalPoint_)
			{
				apdat_.resWindow_.DrawSeb(g, 114, 151, 80);
			}
			
			DrawDecideButton(g, LT("次へ"), 114, 184, true, true, true, Click(1, 1, 1));
		}

        private int[] DrawClearPointBox(Graphics g, int x, int y, object obj, bool select, int index, int touchType = -1, int touchValue = -1)
        {
			x += 6;
			y += 4;
            if (select)
            {
                g.SetColor(AppData.COLOR_COMMAND_BG);
                g.FillRect(x, y-2, 187f, 30f);
            }
			
			// 次の行へのボーダー
			g.SetColor(128, 128, 128);
			g.FillRect(x, y+30-1, 187f, 1f);
			
			object[] oary = (object[])obj;
			string objName = (string)oary[0];
			int[] objNum = (int[])oary[1];
			string objText = (string)oary[2];
			// A row draws its text only once its reveal has started. While still in state 0, its
			// points count up from 0 over 10 counter steps; after that the full value is shown.
			if (objNum[1] != 0 || objNum[2] != 0)
			{
				g.SetColor(AppData.COLOR_FONT_BLUE);
				g.DrawString(objName, x+29, y);
				g.SetColor(AppData.COLOR_FONT_BLACK);
				g.DrawString(objText + " =>", 112, y+16, 4);
				int showValue = objNum[0];
				if (objNum[1] == 0)
				{
					showValue = Graph.Easing(0, objNum[0], 10, objNum[2], 100);
				}
				g.DrawString(AppData.CommaSeparate(showValue) + "P", 163, y+16, 4);
			}

            return null;
        }

		
		//--------------------------------
        //********************************
		//--------------------------------
		// ハイスコア
		private void InitHiScrore()
		{
        }
		
		private bool ProHiScore()
        {
            // Returns true while soft label 3 is not pushed; once it is pushed, returns Pop()'s
            // result.
            return !apdat_.IsPushSoftLabel(3) || Pop();
        }
	}
}
