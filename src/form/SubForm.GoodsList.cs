/*
 * Drives several sub-screens: a ranking row drawer, an animated season-end ranking result, a paged
 * help viewer, a goods development list, and a two-invention discovery sequence. Each screen is
 * split into an Init method that fills list_, scrollList_, frame_ or processStep_, a Pro method
 * run per frame that advances processStep_, reads keys and returns the result of Push or Pop, and
 * a Draw method that renders from the same fields. The fields list_, page_, value1_, frame_ and
 * processStep_ are reused with a different meaning on each screen, so their values only make sense
 * for the screen currently active.
 */
using ext.ui;
using ext.util;
using main;
using form;
using data;
using game;
using game.map;
using bririlin.unity.ui;
using bririlin.unity.graph;
using System;
using System.Collections.Generic;


namespace form
{
    public partial class SubForm : MyFormBase, java.lang.JRunnable
    {
        /// <summary>
        /// Draws one ranking row and returns its size {199, 16}. A Ranking supplies the name and a
        /// value chosen by value1_. A long[] row keeps the player's save name, shows its first
        /// element and gets a highlighted background.
        /// </summary>
        int[] DrawRankingBox(Graphics g, int x, int y, object obj, bool select, int index, int touchType = -1, int touchValue = -1)
        {
            // Default name, kept when obj is a long[] or any other type.
            string name = apdat_.player_.saveName_;
            string value = string.Empty;
            if (obj is Ranking)
            {
                Ranking r = (Ranking)obj;
                name = r.name_;
                value = AppData.CommaSeparate(((Ranking)obj).GetValue(value1_));
            }
            else if (obj is long[])
            {
                value = AppData.CommaSeparate(((long[])obj)[0]);

                g.SetColor(AppData.COLOR_COMMAND_BG);
                // The highlight is 13 px high, while the returned row height is 16.
                g.FillRect(x, y, 199, 13);
            }
            // Only value type 0 gets the "G" suffix. DrawSeasonEnd(row) uses the same type-0 rule
            // for its unit.
            if (value1_ == 0)
            {
                value = value + "G";
            }

            g.PushFont(11);

            // The long[] row (the player's own) is drawn in brown and Ranking rows in black.
            int color = !(obj is long[]) ? AppData.COLOR_FONT_BLACK : Graphics.GetColorOfRGB(130, 40, 0);
            g.SetColor(color);
            // index is zero-based, so index 0 is shown as 1. The non-Japanese text is a bare
            // number moved 8 px left.
            if (Jp())
            {
                g.DrawString(LT("<0>位", index + 1), x + 23, y + 1, 4);
            }
            else
            {
                g.DrawString("" + (index + 1), x + 23 - 8, y + 1, 4);
            }
            g.DrawString(name, x + 105 + 4 + 6, y + 1, 4);
            g.DrawString(value, x + 199 - 6, y + 1, 4);
            
            g.PopFont();

            return new int[] { 199, 16 };
        }

        /// <summary>
        /// Lowering frame_ by 4 lengthens the first fade step, which runs until frame_ exceeds 16.
        /// Starting from 0, it takes 21 ticks instead of 17.
        /// </summary>
        void InitSeasonEnd()
        {
            frame_ -= 4;

            list_ = new List<object>();
            for (int i = 0; i < Ranking.TYPE_SHORT_LIST.Length; i++)
            {
                // Each row is {type index, animation state, tick counter}. State 0 counts the
                // value up, 1 bounces the rank, 2 holds, and 3 means done.
                list_.Add(new int[] { i, 0, 0 });
            }
            //シーズン開始地点のランキングを取得するためにする
            apdat_.player_.UpdateRanking();

            // Step -1 is the fade-in of the title bar and lower frame.
            processStep_ = -1;
        }

        /// <summary>
        /// Season-end state machine. Step -1 fades in, step 0 slides the rows in, step 1 animates
        /// one row at a time, and step 2 waits for input. It returns true while the screen stays
        /// open.
        /// </summary>
        bool ProSeasonEnd()
        {
            if (processStep_ == -1)
            {
                frame_++;
                if (16 < frame_)
                {
                    frame_ = 0;
                    processStep_ = 0;
                }
            }
            else if (processStep_ == 0)
            {
                frame_++;
                if (16 < frame_)
                {
                    processStep_++;
                    frame_ = 0;

                    // From here on, value1_ is the index of the row currently animating.
                    value1_ = 0;
                }
            }
            else if (processStep_ == 1)
            {
                // Only the row at value1_ advances, so rows animate strictly in order. value1_
                // moves on only when a row reaches state 3.
                if(value1_ < list_.Count)
                {
                    int[] scr = (int[])list_[value1_];
                    // State 0 lasts 11 ticks: the counter rises to 11, then resets with the state
                    // set to 1.
                    if(scr[1] == 0)
                    {
                        scr[2]++;
                        if(10 < scr[2])
                        {
                            scr[1] = 1;
                            scr[2] = 0;
                        }
                    }
                    else if (scr[1] == 1)
                    {
                        scr[2]++;
                        // State 1 lasts as many ticks as NUM_ANIME_TABLE has entries. The drawer
                        // uses the counter as an index into that table for a vertical offset.
                        if (BuildCommand.NUM_ANIME_TABLE.Length - 1 < scr[2])
                        {
                            scr[1] = 2;
                            scr[2] = 0;
                        }
                    }
                    else if (scr[1] == 2)
                    {
                        scr[2]++;
                        // State 2 holds for 11 ticks, then marks the row done and hands over to
                        // the next row.
                        if (10 < scr[2])
                        {
                            scr[2] = 0;
                            scr[1] = 3;
                            value1_++;
                        }
                    }
                }
                else
                {
                    // Input is accepted only once every row has finished.
                    processStep_ = 2;
                }
            }
            else if(processStep_ == 2)
            {
                // frame_ keeps growing in step 2 and drives the hint line's Bezier offset in
                // DrawSeasonEnd.
                frame_++;

                int select = -1;
                // Three key codes select ranking 0, 1 or 2. If several pulse in the same frame,
                // the later check wins.
                if (canvas_.CheckKeyPulse(64)) select = 0;
                if (canvas_.CheckKeyPulse(128)) select = 1;
                if (canvas_.CheckKeyPulse(256)) select = 2;

                if (select != -1)
                {
                    return Push(CreateRanking(select));
                }

                // This key closes the screen instead of opening a ranking.
                if (canvas_.CheckKeyPulse(1048576))
                {
                    return Pop();
                }
            }
            return true;
        }

        void DrawSeasonEndTitleBar(Graphics g, int x, int y, int width)
        {
            // The bar sprite is always placed at x 0.
            apdat_.resWindow_.DrawSeb(g, 0, y, 72, 0);
            string title = LT("シーズンリザルトランキング");
            g.SetColor(AppData.COLOR_FONT_BLACK);
            // The title is drawn twice: a black copy one pixel lower, then the light copy on top,
            // giving a drop shadow.
            g.DrawString(title, width / 2, (y + 5 - 1) + 1 + 2, 2);
            g.SetColor(246, 255, 242);
            g.DrawString(title, width / 2, (y + 5 - 1) + 2, 2);
        }
        void DrawSeasonEnd(Graphics g)
        {

            // Centres a 232×180 area. In side mode it is raised by half of MapFormBase.VIEW_Y.
            Lib.SetCenterOrigin(g, 232, 180);
            g.SetOrigin(g.GetOriginX(), g.GetOriginY() + (!view_.IsSideMode() ? 0 : -MapFormBase.VIEW_Y / 2));
            if (processStep_ == -1)
            {
                // Alpha is eased from 0 to 255 by frame_, so the title and lower frame fade in
                // together.
                Lib.SetAlpha(g, Graph.Easing<int>(0, 255, 16, frame_, 0));
                DrawSeasonEndTitleBar(g, 0, 0, 232);

                //下枠
                apdat_.resWindow_.DrawSeb(g, 2, 26, 72, 1);

                Lib.ClearAlpha(g);
            }
            else if (processStep_ == 0)
            {
                // The panel height eases from 0 to 139 by frame_. 139 is the fixed height used
                // from step 1 on, so the layout does not jump when the step changes.
                int g_height = Graph.Easing<int>(0, 139, 10, frame_, 80);
                int add_y = 0;

                //ランキング一覧
                DrawSeasonEndTitleBar(g, 0, add_y, 232 );
                add_y += 26;

                if (0 < g_height)
                {
                    Lib.SetAlpha(g, 128);
                    g.SetColor(255, 255, 255);
                    g.FillRect(2, add_y, 228, g_height);
                    Lib.ClearAlpha(g);

                    // Rows are clipped to the growing panel, so they appear as it opens.
                    g.SetClip(2, add_y, 228, g_height);
                    int NUM_HEIGHT = 44;
                    for (int i = 0; i < list_.Count; i++)
                    {
                        // Each row's x offset eases from -232 to 0, with its frame delayed by i*3,
                        // so the rows slide in staggered. Row pitch is 44 px.
                        DrawSeasonEnd(g, 2 + Graph.Easing<int>(-232, 0, 10, frame_ - i * 3, 80), add_y + 2 + i * NUM_HEIGHT, (int[])list_[i]);
                    }
                    g.ClearClip();
                }
                // The lower frame follows the current bottom of the panel.
                add_y += g_height;

                //下枠
                apdat_.resWindow_.DrawSeb(g, 2, (add_y), 72, 1);
            }
            else if (1 <= processStep_)
            {
                //ランキング一覧
                DrawSeasonEndTitleBar(g, 0, 0, 232);

                int y = 26;
                int g_height = 139;
                Lib.SetAlpha(g, 128);
                g.SetColor(255, 255, 255);
                g.FillRect(2, y, 228, g_height);
                Lib.ClearAlpha(g);
                for(int i=0; i < list_.Count; i++)
                {
                    int x = 2;
                    int yy = y + 2 + i * 44;
                    DrawSeasonEnd(g, x, yy, (int[])list_[i]);

                    // Touch areas are added only in step 2. Rows 0, 1 and 2 pass 6, 7 and 8, and
                    // any later row passes 0.
                    if (processStep_ == 2)
                    {
                        int JP_UI_001 = 0;
                        if (i == 0)
                            JP_UI_001 = 6;
                        if (i == 1)
                            JP_UI_001 = 7;
                        if (i == 2)
                            JP_UI_001 = 8;
                        AddTouch(g, x, yy, 226, 46, Click(JP_UI_001, 1, 1));

                    }
                }

                //下枠
                apdat_.resWindow_.DrawSeb(g, 2, (y + g_height), 72, 1);

                if (2 <= processStep_)
                {

                    //ボタン
                    int yy = y + g_height + 2;
                    int NEXT0 = 10;
                    // The hint line is shifted down by a Bezier from 0 to 10 driven by frame_
                    // scaled by 1365.
                    yy += Lib.Bezier(0, NEXT0, 0, 1365 * frame_);

                    string buttonTitle = LT("順位タップでランキング確認");
                    int buttonWidth = g.StringWidth(buttonTitle);

                    // The two end caps sit 10 px outside the measured text width, centred in the
                    // 232 px area.
                    apdat_.resWindow_.DrawSeb(g, (232 - buttonWidth) / 2 - 10, yy - 6, 71, 0);
                    apdat_.resWindow_.DrawSeb(g, (232 - buttonWidth) / 2 + buttonWidth + 10, yy - 6, 71, 1);

                    g.SetColor(20, 20, 255);
                    g.DrawString(buttonTitle, 232 / 2, yy + 3, 2);

                    DrawDecideButton(g, LT("終了"), 232 / 2, y + g_height + 2 + 29, true, true, true, null);
                }
            }
        }

        /// <summary>
        /// Draws one result card from {type, state, counter}. State 0 counts the value up with the
        /// rank shown as "??". State 1 reveals the rank with a bounce. State 2 and above add the
        /// old-rank marker. The previous season's value and rank are always shown.
        /// </summary>
        void DrawSeasonEnd(Graphics g, int x, int y, int[] scr)
        {
            apdat_.resWindow_.DrawSeb(g, x, y, 70);
            int type = scr[0];
            int state = scr[1];
            int count = scr[2];

            g.SetColor(255, 255, 255);
            g.DrawStringBold(Ranking.TYPE_SHORT_LIST[type], x + 24, y + 7, Graphics.GetColorOfRGB(123, 37, 37), 2);

            string rankText = "??";
            int rank_x = x + 66;
            int rank_y = y + 14;
            int rank = apdat_.player_.seasonInfo.GetRanking(type);
            // A rank at or beyond rankingList_.Length counts as unranked. For example, with 100
            // entries, rank 100 becomes -1.
            if (apdat_.rankingList_.Length <= rank)
            {
                rank = -1;
            }

            if (state == 1)
            {
                // The rank is zero-based and shown plus one. -1 would give "--", but the check
                // further down replaces it with the out-of-rank label.
                rankText = rank >= 0 ? "" + (rank + 1) : "--";
                // Bounds guard on the bounce table index.
                if (count < BuildCommand.NUM_ANIME_TABLE.Length)
                {
                    rank_y += BuildCommand.NUM_ANIME_TABLE[count];
                }
            }
            else if (1 < state)
            {
                rankText = rank >= 0 ? "" + (rank + 1) : "--";
                int oldRank = apdat_.player_.GetSubOldRank(type);
                // The old-rank value picks the marker sprite frame. A negative value draws no
                // marker.
                if (0 <= oldRank)
                {
                    apdat_.resWindow_.DrawSeb(g, x + 20, y + 25, 69, oldRank);
                }
            }

            // In state 0 an unranked row still shows "??", because this label needs state 1 or
            // more.
            if (1 <= state && rank < 0)
            {
                DrawSeasonString(g, LT("圏外"), rank_x + 4, rank_y + 4, 2, 14, LF("12,-10,+6"));
            }
            else if (Jp())
            {
                DrawSeasonString(g, rankText, rank_x, rank_y, 2, 14, null);
                // Inside this branch Jp() is true, so the conditionals resolve to a y offset of 0
                // and size 14.
                DrawSeasonString(g, LT("位"), x + 77 + 4, y + 23 + (!Jp() ? 6 : 0), 2, !Jp() ? 8 : 14, null);
            }
            else
            {
                // Outside Japanese, the small suffix is drawn first, to the left, and the number
                // is shifted right and down.
                DrawSeasonString(g, LT("位"), x + 77 + 4 - 20 + 2, y + 14 - 4, 2, 8, null);
                DrawSeasonString(g, rankText, rank_x + 12 + 2 + 4, rank_y + 10 - 4, 2, 14, null);
            }

            g.PushFont(13);
            string valueText = "0";
            if (state == 0)
            {
                // During state 0 the value eases from 0 to the season value by the row counter.
                // Later states show the exact value.
                valueText = AppData.CommaSeparate(Graph.Easing<long>(0, apdat_.player_.seasonInfo.GetValue(type), 10, count, 80));
            }
            else
            {
                valueText = AppData.CommaSeparate(apdat_.player_.seasonInfo.GetValue(type));
            }
            g.SetColor(0, 50, 132);
            g.DrawString(valueText + (type != 0 ? "pt" : "G"), x + 208, y + 24, 4);
            g.PopFont();

            //前回
            Player.SeasonInfo oldInfo = apdat_.player_.GetOldSeasonInfo();
            g.PushFont(10);
            // LT receives the value and unit as one tab-separated argument string. Without old
            // info the value is "--" and no rank is appended.
            string oldText = LT("前回<0><1>", (oldInfo != null ? AppData.CommaSeparate(oldInfo.GetValue(type)) : "--") + "\t" + (type != 0 ? "pt" : "G"));
            if (oldInfo != null)
            {
                int oldRanking = oldInfo.GetRanking(type);
                // An old ranking at or past the list length is shown as out of rank, mirroring the
                // current-rank rule.
                oldText = oldText + " " + (oldRanking >= apdat_.rankingList_.Length ? LT("圏外") : LT("<0>位", oldRanking + 1));
            }
            g.SetColor(0, 48, 255);
            g.DrawString(LF("9,,+1"), oldText, x + 208, y + 9, 4);
            g.PopFont();
        }

        /// <summary>
        /// Draws text with a dark blue shadow offset by (1, 1) under a white copy.
        /// </summary>
        void DrawSeasonString(Graphics g, string text, int x, int y, int anchor, int fontSize = 14, TextFormat lf = null)
        {
            g.PushFont(fontSize);
            g.SetColor(0, 50, 132);
            g.DrawString(lf, text, x + 1, y + 1, anchor);
            g.SetColor(255, 255, 255);
            g.DrawString(lf, text, x, y, anchor);
            g.PopFont();
        }

        void InitHelp2()
        {
            // The delegate is built only once. Each call copies apdat_.helpList_ into a new list,
            // and ScrollList is given the delegate rather than a list.
            if (vf == null)
            {
                vf = () =>
                {
                    List<object> list = new List<object>();
                    for (int i = 0; i < apdat_.helpList_.Length; i++)
                    {
                        list.Add(apdat_.helpList_[i]);
                    }
                    return list;
                };
            }
            scrollList_ = new ScrollList(vf, 7, 20, 1, 0);
        }

        /// <summary>
        /// Help viewer. Step 0 browses topics; the decide key opens a topic at page 0 in a text
        /// layout, and soft label 3 closes. Step 1 pages through the text, crossing into the
        /// neighbouring topic at either end.
        /// </summary>
        bool ProHelp2()
        {
            if (processStep_ == 0)
            {
                scrollList_.Update();
                if (canvas_.CheckKeyPulse(1048576))
                {
                    processStep_ = 1;
                    Help help = (Help)scrollList_.GetSelectItem<Help>();

                    this.page_ = 0;

                    textLay_ = new TextLayout();
                    // Layout width is HELP_WIDTH minus 34, plus 12 outside Japanese.
                    textLay_.SetSize(HELP_WIDTH - 34 + (Jp() ? 0 : 12), 124);
                    textLay_.SetLineSpace(6);
                    textLay_.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
                    textLay_.SetText(help.text_[this.page_]);
                    textLay_.Flush();
                }
                else if (apdat_.IsPushSoftLabel(3))
                {
                    return Pop();
                }
            }
            else if (processStep_ == 1)
            {
                bool redraw = false;
                int d = 0;
                // Forward is the repeat of one key or a pulse of the decide key. The back key is
                // checked after, so it wins if both occur.
                if (canvas_.CheckKeyRepeat(262144) || canvas_.CheckKeyPulse(1048576))
                {
                    d = 1;
                }
                if (canvas_.CheckKeyRepeat(65536))
                {
                    d = -1;
                }

                if (d != 0)
                {
                    Help help = (Help)scrollList_.GetSelectItem<Help>();

                    redraw = true;
                    this.page_ += d;
                    if (this.page_ < 0)
                    {
                        // Going back past page 0 selects the previous topic, wrapping, at its last
                        // page. With 5 topics and select 0: (0 - 1 + 5) % 5 = 4.
                        scrollList_.select_ = (scrollList_.select_ + d + scrollList_.list_.Count) % scrollList_.list_.Count;
                        help = (Help)scrollList_.GetSelectItem<Help>();
                        this.page_ = help.text_.Length - 1;
                        scrollList_.ResetCamera();
                    }
                    else if (help.text_.Length - 1 < this.page_)
                    {
                        // Going past the last page selects the next topic at page 0. With 5
                        // topics, select 4 wraps to 0.
                        scrollList_.select_ = (scrollList_.select_ + d + scrollList_.list_.Count) % scrollList_.list_.Count;
                        help = (Help)scrollList_.GetSelectItem<Help>();
                        this.page_ = 0;
                        scrollList_.ResetCamera();
                    }

                    help = (Help)scrollList_.GetSelectItem<Help>();
                    textLay_.SetText(help.text_[this.page_]);
                    textLay_.Flush();
                }

                // Soft label 3 here only returns to the topic list, not out of the screen.
                if (apdat_.IsPushSoftLabel(3))
                {
                    processStep_ = 0;
                }
            }
            return true;
        }

        /// <summary>
        /// Draws one goods row from {Food, ChipModel, Building} and returns {193, 18}. A developed
        /// food shows its icon, level or max marker, name and price. An undeveloped one shows a
        /// dimmed icon, "??????", and either a blinking new mark or a ready marker.
        /// </summary>
        int[] DrawGoodsListBox(Graphics g, int x, int y, object obj, bool select, int index, int touchType = -1, int touchValue = -1)
        {
            object[] item = (object[])obj;
            
            int draw_manup_y = 2;
            Food food = (Food)item[0];
            ChipModel chipModel = (ChipModel)item[1];
            Building bu = (Building)item[2];

            if (select)
            {
                g.SetColor(AppData.COLOR_COMMAND_BG);
                g.FillRect(x, y + 1 + 1, 199 - 6, 16);

                apdat_.resCom_.DrawSeb(g, x - 6, y + 8 + 2, 3);
            }

            int ICON_UP = 3;

            // Drawing a row clears newDelete_. ProGoodsList's close handler reads this to tell
            // which foods were shown.
            food.newDelete_ = 0;
            if (chipModel.CheckFoodFind(food))
            {
                food.DrawIcon(g, x + 4 + ICON_UP, y - 1 + draw_manup_y);

                if (food.lvo_.IsLvMax())
                {
                    apdat_.resCom_.DrawSeb(g, x + 4 + 16 + ICON_UP - 17, y + 16 - 7 + 2, 74, 0);
                }
                else
                {
                    apdat_.resCom_.DrawSeb(g, x + 4 - 6 + ICON_UP, y + 16 - 8 + 1, 73);
                    apdat_.DrawNumImage(g, 17, food.lv_, x + 4 + 16 + ICON_UP, y + 16 - 7 + 1, 0, 4);
                }

                g.SetColor(AppData.COLOR_FONT_BLACK);
                g.DrawString(food.name_, x + 16 + 4 + ICON_UP + 2, y + 3 + draw_manup_y);

                Lib.DrawMoney(g, food.GetPrice(), x + 199 - 6 - 2, y + 4, 4, 1);
            }
            else
            {
                g.SetRenderMode(0, 0);
                food.DrawIcon(g, x + 4 + ICON_UP, y - 1 + draw_manup_y);
                g.SetRenderMode();

                g.SetColor(AppData.COLOR_FONT_BLACK);
                g.DrawString("??????", x + 16 + 4 + 5, y + 3 + draw_manup_y);

                int num = 0;
                // The new mark blinks on loopCounter_ / 12 % 2. For example, counts 0–11 show it
                // and 12–23 hide it. When it is hidden, or the food is not new, the ready marker
                // shows if CheckCreate returns 0.
                if (food.new_ == 0 && loopCounter_ / 12 % 2 == 0)
                {
                    DrawNewMark(g, x + 168 - 2, y + 6);
                }
                else if(food.CheckCreate(chipModel, ref num) == 0)
                {
                    apdat_.resCom_.DrawSeb(g, x + 168 - 2, y + 6, 91);
                }
            }

            g.SetColor(62, 67, 75);
            // One-pixel separator under each row.
            g.FillRect(x, y + 18 + 1, 199 - 6, 1);

            return new int[] { 199 - 6, 18 };
        }

        /// <summary>
        /// Single-model list. page_ is left at its default.
        /// </summary>
        public static SubForm CreateGoodsList(ChipModel model)
        {
            SubForm sf = new SubForm(TYPE_GOODS_LIST);
            sf.list_ = new List<object>();
            sf.list_.Add(model);
            return sf;
        }

        /// <summary>
        /// Multi-model list, one ChipModel per page, with page_ as the starting page. models must
        /// be non-empty and select in range, because InitGoodsList indexes list_[page_].
        /// </summary>
        public static SubForm CreateGoodsList(List<ChipModel> models, int select)
        {
            SubForm sf = new SubForm(TYPE_GOODS_LIST);
            sf.list_ = new List<object>();
            for(int i=0; i<models.Count;i++)
            {
                sf.list_.Add(models[i]);
            }
            sf.page_ = select;
            return sf;
        }

        void InitGoodsList()
        {
            // The scroll list holds the current page's food entries, each an object[] whose first
            // element is a Food.
            scrollList_ = new ext.ui.ScrollList(((ChipModel)list_[page_]).GetFoodList(null), 5, 18, 1, 0);

            // value1_ is set to 1 here and cleared to 0 just before the development event is
            // pushed.
            this.value1_ = 1;
        }

        /// <summary>
        /// Per-frame goods list logic: an optional processing shortcut, page switching, development
        /// on decide, and the new-flag update on close. Development changes nothing unless every
        /// harvest need and the total money are covered.
        /// </summary>
        bool ProGoodsList()
        {
            // Soft label 71 appears only when the processing item has been found. Otherwise the
            // slot is set to 0.
            if (NewMarks.CheckFindItem(TYPE_HARVEST_PROCESS))
            {
                SetSoftLabel(71, 3);
                if (apdat_.IsPushSoftLabel(71))
                {
                    List<Harvest> hs = new List<Harvest>();
                    object[] ret = (object[])scrollList_.GetSelectItem<object[]>();
                    Food food = (Food)ret[0];
                    ChipModel model = (ChipModel)list_[page_];
                    for (int i = 0; i < food.script_.Length; i++)
                    {
                        // Each script_ entry is {harvest index, required count}. Only harvests
                        // with a non-empty create_ list are passed on.
                        Harvest hv = apdat_.harvestList_[food.script_[i][0]];
                        //拠点作成できる加工品のみ
                        if (0 < hv.create_.Length)
                        {
                            hs.Add(hv);
                        }
                    }
                    return Push(CreateHarvestProcess(hs));
                }
            }
            else
            {
                //保険
                SetSoftLabel(0, 3);
            }


            // The page is remembered so the scroll list is rebuilt only when the page actually
            // changes. With 3 pages, going left from page 0 gives 2.
            int fCurrentInd = page_;
            if (canvas_.CheckKeyRepeat(65536))
            {
                page_ = (page_ - 1 + list_.Count) % list_.Count;
            }
            if (canvas_.CheckKeyRepeat(262144))
            {
                page_ = (page_ + 1 + list_.Count) % list_.Count;
            }
            if(fCurrentInd != page_)
            {
                scrollList_ = new ext.ui.ScrollList(((ChipModel)list_[page_]).GetFoodList(null), 5, 18, 1, 0);
            }

            scrollList_.Update();
            if (canvas_.CheckKeyPulse(1048576))
            {
                object[] ret = (object[])scrollList_.GetSelectItem<object[]>();
                Food food = (Food)ret[0];

                ChipModel model = (ChipModel)list_[page_];
                // Deciding on an already developed food does nothing.
                if (model.CheckFoodFind(food))
                {
                    return true;
                }

                int USE_MONEY = 0;
                List<object> list = new List<object>();
                for (int i = 0; i < food.script_.Length; i++)
                {
                    Harvest harvest = apdat_.harvestList_[food.script_[i][0]];
                    //ぶっさしている分も引く
                    int needNum = food.script_[i][1] - model.GetUseHarvestNum(harvest);

                    if (0 < needNum)
                    {
                        list.Add(new object[] { harvest, new int[] { needNum } });
                        USE_MONEY += needNum * harvest.GetCost(model);
                        // This returns before anything is deducted, so a shortfall in any one
                        // harvest leaves all stock and money untouched.
                        if (harvest.GetNum() < needNum)
                        {
                            return true;
                        }
                    }
                }

                // Money is checked against the summed cost of all missing harvests, before any
                // deduction.
                if (apdat_.player_.GetMoney() < USE_MONEY)
                {
                    return true;
                }

                // Harvests are consumed only after both checks pass. The same {Harvest, int[]
                // {count}} list is handed to CreateChipUpdateEvent2.
                for (int i = 0; i < list.Count; i++)
                {
                    object[] item = (object[])list[i];
                    Harvest harvest = (Harvest)item[0];
                    int consume_num = ((int[])item[1])[0];
                    harvest.Add(-consume_num);
                }

                //現金消費
                apdat_.player_.AddMoney(6, -USE_MONEY);

                this.value1_ = 0;
                return Push(CreateChipUpdateEvent2(model, list));
            }

            if (apdat_.IsPushSoftLabel(3))
            {
                // On close, foods whose row was drawn (newDelete_ cleared) or that are found get
                // new_ = 1, which stops the new mark. Every food's newDelete_ is then reset to 1.
                for (int i = 0; i < apdat_.foodList_.Length; i++)
                {
                    Food food = apdat_.foodList_[i];
                    if (food.newDelete_ == 0 || food.IsFind())
                    {
                        food.new_ = 1;
                    }
                    food.newDelete_ = 1;
                }
                return Pop();
            }
            return true;
        }

        /// <summary>
        /// Draws the goods window: a page indicator, a found/total count, the scroll list, and a
        /// lower board. A found food shows its explanation, experience info and a disabled button.
        /// Otherwise the board lists the materials with held/needed amounts and shows a cost
        /// button.
        /// </summary>
        void DrawGoodsList(Graphics g)
        {
            int box_x = 10;
            int box_y = 24;
            
            int box_width = 203;
            int box_height = 145;

            ChipModel model = (ChipModel)list_[page_];
            // buildHotelType_ 12 selects the alternate title. Outside Japanese the first title is
            // always used.
            string title = model.buildHotelType_ != 12 ? LT("商品") : LT("メニュー");
            if(!Jp())
            {
                title = LT("商品");
            }
            DrawWindow(g, 224, 173, 0, WINDOW_OFFSET_Y, LT("", title), page_, list_.Count);

            int[] box = apdat_.DrawBox(g, box_x, box_y, box_width, box_height, false);
            apdat_.resWindow_.DrawSeb(g, box[0] + 1, box[1] + 1, 30, 0);

            int find_num = 0;
            // The found count is recomputed on every draw from the entries' IsFind().
            for (int i = 0; i < scrollList_.list_.Count; i++)
            {
                object[] item = (object[])scrollList_.list_[i];
                if (((Food)item[0]).IsFind())
                {
                    find_num++;
                }
            }
            g.SetColor(AppData.COLOR_FONT_BLACK);
            g.DrawString(LT("<0>一覧 <1>/<2>種", title + "\t" + find_num + "\t" + scrollList_.list_.Count), 112, box[1] + 3, 2);

            scrollList_.DrawScrollBar(g, box[0] + box[2] + 2, box[1] + 18, box[3] - 18, true, true);
            // DrawGoodsListBox is the row callback for the list.
            scrollList_.DrawList(g, box[0] + 2, box[1] + 1 + 16, box[0] - 20, box[1] + 1 + 16, box[2] + 14, box[3] - 2 - 34 - 4 - 16, DrawGoodsListBox, false, true, true);

            object[] ret = (object[])scrollList_.GetSelectItem<object[]>();
            Food food_ = (Food)ret[0];

            int MATERIAL_X = 12;
            int MATERIAL_Y = 132;
            int[] draw1 = DrawMiniBoard(g, MATERIAL_X, MATERIAL_Y, 199);

            bool canMake = model.CheckFoodFind(food_);
            if (canMake)
            {
                g.PushFont(10);

                g.SetColor(255, 255, 255);
                g.DrawString(food_.explain_, 112, draw1[1] + MATERIAL_X - 7, 2);

                
                DrawFoodExpInfo(g, 0, draw1[1] + 12 + 14 - 7, 224, model, food_, false);
                g.PopFont();

                DrawDecideButton(g, LT("開発済"), 112, 175, false, false);
            }
            else
            {
                g.PushFont(10);
                for (int i = 0; i < food_.script_.Length; i++)
                {
                    int ud = draw1[1] + 5 + i * 15;

                    int upDownOffsetX = Jp() ? 0 : -8;
                    int yogenX = Jp() ? 0 : 20;

                    Harvest harvest = apdat_.harvestList_[food_.script_[i][0]];
                    int needNum = food_.script_[i][1];

                    int mx = MATERIAL_X;

                    // Harvests with find_ equal to 1 are drawn grey and all others white.
                    g.SetColor(harvest.find_ != 1 ? Graphics.GetColorOfRGB(255, 255, 255) : Graphics.GetColorOfRGB(200, 200, 200));
                    g.DrawString(LT("資源<0>: <1>", (i + 1) + "\t" + harvest.name_), 32 + upDownOffsetX, ud);
                    mx = MATERIAL_X - 2;
                    // A shortage colours the held/needed numbers orange through <co=> markup. The
                    // Japanese text also includes a ×.
                    if (harvest.GetNum() < needNum)
                    {
                        if (Jp())
                        {
                            g.DrawString2("(　   × <co=255,122,0>" + harvest.GetNum() + "/" + needNum + "</co> )", 118 + mx + yogenX, ud);
                        }
                        else
                        {
                            g.DrawString2("(　    <co=255,122,0>" + harvest.GetNum() + "/" + needNum + "</co> )", 118 + mx + yogenX, ud);
                        }
                    }
                    else
                    {
                        if (Jp())
                        {
                            g.DrawString2("(　   × " + harvest.GetNum() + "/" + needNum + " )", 118 + mx + yogenX, ud);
                        }
                        else
                        {
                            g.DrawString2("(　    " + harvest.GetNum() + "/" + needNum + " )", 118 + mx + yogenX, ud);
                        }
                    }
                    // The harvest icon sits inside the parenthesised gap. Processable harvests add
                    // the process icon 18 px to its left.
                    harvest.DrawIcon(g, 123 + mx + yogenX, ud - 4);
                    if (0 < harvest.create_.Length)
                    {
                        Harvest.DrawProcessIcon(g, 123 + mx - 18 + yogenX, ud - 1);
                    }
                }
                g.PopFont();

                int cost = 0;
                // CheckCreate returns a status and fills cost by ref. Status 0 enables the cost
                // button, 1 shows the shortage label, and other values keep the cost label but
                // disable the button.
                int num = food_.CheckCreate(model, ref cost);

                string buttonString = Lib.CommaMoney(cost);
                bool enable = num == 0;
                if (num == 1)
                {
                    buttonString = LT("資源不足");
                }

                DrawDecideButton(g, buttonString, 112, 175, enable, enable);
            }
        }

        /// <summary>
        /// Stores the two invention indices in list1_.
        /// </summary>
        public static SubForm CreateMultiFindInvention(int find1, int find2)
        {
            SubForm sf = new SubForm(TYPE_MULTI_FIND_INVENTION);
            sf.list1_ = new int[] { find1, find2 };
            return sf;
        }

        /// <summary>
        /// Step 0 pushes a talk form for every findTalk_ line of both inventions, ignoring Push's
        /// result. Step 1 clears both find_ flags, pushes one event naming both inventions, then
        /// returns Pop's result.
        /// </summary>
        bool ProMultiFindInvention()
        {
            if (processStep_ == 0)
            {
                processStep_ = 1;

                for (int i = 0; i < list1_.Length; i++)
                {
                    Invention invention = apdat_.inventionList_[list1_[i]];
                    if (invention.findTalk_ != null)
                    {
                        for (int j = 0; j < invention.findTalk_.Length; j++)
                        {
                            Push(MakeTalkForm(invention.findTalk_[j], -99, -1, invention.GetItemName(), (string)null, (sbyte[])null));
                        }
                    }
                }
            }
            else if (processStep_ == 1)
            {
                Invention i1 = apdat_.inventionList_[list1_[0]];
                Invention i2 = apdat_.inventionList_[list1_[1]];
                i1.find_ = 0;
                i2.find_ = 0;

                string itemText = i2.name_;
                if (En())
                {
                    // In English the second name gets a dash and colour markup.
                    itemText = "<co=30,30,30>-</co> <co=0070c0>" + itemText + "</co>";
                }
                Push(MakeEvent(apdat_.evMessageList_[0], i1.name_ + "<br>" + itemText));

                return Pop();
            }
            return true;                
        }
    }



}
