/*
 * Draws and drives the map chip info screens and the fan-breakdown chart of the SubForm form. The
 * chart draws one bar per cell of the player's fan_ table, with the two cells of a row side by
 * side. While qlist1_ holds per-cell changes, processStep_ selects the animation phase: step 0
 * blinks each change, step 1 grows the bars and rolls the counts, and later steps show the final
 * counts. CreateMapChipInfo and CreateChipDetail make the same form id in mode 0 or mode 1.
 * InitChipInfo must run before ProChipInfo, because it fills chipPage_ and scrolls_, which
 * ProChipInfo pages through each update.
 */
namespace form
{
    using ext.ui;
    using ext.util;
    using bririlin.unity;
    using bririlin.unity.graph;
    using bririlin.unity.ui;
    using bririlin.unity.util;
    using main;
    using System;
    using System.Collections.Generic;

    public partial class SubForm : MyFormBase, java.lang.JRunnable
    {
        /// <summary>
        /// Draws the fan window: a header, a bar chart of fan_ with an icon and number per bar, a
        /// legend, and one status line chosen from the advert result, the weather bonus or the
        /// growth since last season. The page and pageMax values go to DrawWindow unchanged.
        /// </summary>
        private void _DrawAdvertEffect(Graphics g, int page = 1, int pageMax = 1)
        {
            surface.GameView.AddTouch(4);
            string str = MyFormBase.LT("ファン層");
            // With an advert set, the title is its name plus its execution count. Otherwise the
            // default title stays.
            if (this.advert_ != null)
            {
                str = MyFormBase.LT("<0> <1>回目", new object[] { this.advert_.name_ + "\t" + this.advert_.exeNum_ });
            }
            this.DrawWindow(g, 0xe0, 0xad, 0, MyFormBase.WINDOW_OFFSET_Y, str, page, pageMax);
            MyFormBase.apdat_.DrawBox(g, 10, 0x18, 0xcb, 0x83, false);
            MyFormBase.apdat_.resWindow_.DrawSeb(g, 11f, 25f, 0x1e, 0);
            g.SetColor(AppData.COLOR_FONT_BLACK);
            g.PushFont(10);
            g.DrawString(StringUtil.Replace(MyFormBase.LT("<0>のファン"), MyFormBase.apdat_.player_.saveName_), 14f, 28f);
            g.DrawString(StringUtil.Replace(MyFormBase.LT("合計 <0>"), "" + MyFormBase.apdat_.player_.GetFanNum()), 209f, 28f, 4);
            g.PopFont();
            g.SetColor(0x5b, 0x8a, 0xcc);
            g.DrawRect(12f, 41f, 198f, 111f);
            int num = 4;
            MyFormBase.apdat_.resWindow_.DrawSeb(g, 18f, 0x3f + num, 0x30);
            for (int i = 0; i < MyFormBase.apdat_.player_.fan_.Length; i++)
            {
                for (int j = 0; j < MyFormBase.apdat_.player_.fan_[i].Length; j++)
                {
                    int num4 = MyFormBase.apdat_.player_.fan_[i][j];
                    // Cell index used as the icon frame. For rows of length 2, i=1 and j=1 give
                    // 2*1+1 = 3.
                    int modelID = (MyFormBase.apdat_.player_.fan_[i].Length * i) + j;
                    // Only in step 1 does the bar height include the change, eased from 0 toward
                    // the full qlist1_ value by frame_, so the bar grows during the animation.
                    if ((this.qlist1_ != null) && ((this.qlist1_[i][j] != 0) && (this.processStep_ == 1)))
                    {
                        num4 += Graph.Easing(0, this.qlist1_[i][j], 20, this.frame_, 0);
                    }
                    int num7 = 14;
                    // The GetRatio result against 9999 is scaled by 60/100, so a result of 100
                    // gives a 60-pixel bar and 50 gives 30.
                    int num8 = (0x3c * Lib.GetRatio(num4, 0x270fL)) / 100;
                    // The constants reduce to 34 + 46*i + 21*j. Groups are 46 px apart and the
                    // pair inside a group is 21 px apart, so i=1, j=1 lands at x=101.
                    int num9 = ((((0x22 + (0x2e * i)) + (0x15 * j)) + 6) - 4) - 2;
                    // Reduces to 137 - height, so every bar shares its bottom edge at y=137. A
                    // 30-pixel bar starts at y=107.
                    int num10 = ((0x84 - num8) + 1) + num;
                    if (0 < num8)
                    {
                        g.SetColor((j == 0) ? Graphics.GetColorOfRGB(3, 0x60, 0xaf) : Graphics.GetColorOfRGB(230, 0, 0x12));
                        g.FillRect(num9, num10, num7, num8);
                    }
                    // The icon sits centred on top of the bar, and its variant is 0 in winter and
                    // 1 otherwise. It is drawn even when the bar height is 0.
                    Lib.DrawSebUV(g, MyFormBase.apdat_.resWindow_, 0x31, num9 + (num7 / 2), num10, modelID, MyFormBase.apdat_.IsWinter() ? 0 : 1, 0, null);
                    // Labels appear only while a change table exists. They are placed 34 px above
                    // the bar top.
                    if (this.qlist1_ != null)
                    {
                        int ctr_x = num9 + (num7 / 2);
                        int y = (num10 - 0x1c) - 6;
                        // In steps 0 and 1, cells with no change get no label. The plain number
                        // for unchanged cells appears only in later steps.
                        if (this.processStep_ == 0)
                        {
                            if (this.qlist1_[i][j] != 0)
                            {
                                // frame_/10 toggles every 10 frames, so the change is shown for 10
                                // frames and hidden for the next 10.
                                if (((this.frame_ / 10) % 2) == 0)
                                {
                                    Lib.DrawMiniNum(g, this.qlist1_[i][j], ctr_x, y, 2, true);
                                }
                            }
                        }
                        else if (this.processStep_ == 1)
                        {
                            if (this.qlist1_[i][j] != 0)
                            {
                                // The 40x7 clip hides the new total while it slides up from a
                                // 20-pixel offset to its place, so it appears to roll in.
                                g.SetClip(ctr_x - 20, y, 40f, 7f);
                                Lib.DrawMiniNum(g, MyFormBase.apdat_.player_.fan_[i][j] + this.qlist1_[i][j], ctr_x, y + Graph.Easing(20, 0, 20, this.frame_, 100), 2, false);
                                g.ClearClip();
                            }
                        }
                        else if (this.qlist1_[i][j] != 0)
                        {
                            // The final count is clamped to 0..9999 before drawing. For example,
                            // 12000 shows as 9999 and -3 shows as 0.
                            int num11 = MyFormBase.apdat_.player_.fan_[i][j];
                            if (num11 < 0)
                            {
                                num11 = 0;
                            }
                            if (0x270f < num11)
                            {
                                num11 = 0x270f;
                            }
                            Lib.DrawMiniNum(g, num11, ctr_x, y, 2, false);
                        }
                        else
                        {
                            // Unchanged cells show their current count with the number image
                            // instead of the mini digits.
                            MyFormBase.apdat_.DrawNumImage(g, 0x11, MyFormBase.apdat_.player_.fan_[i][j], ctr_x, y, 0, 2, null, 1f);
                        }
                    }
                }
            }
            g.SetColor(AppData.COLOR_FONT_BLACK);
            g.PushFont(9);
            // A positive value2_ replaces the fever progress line with the surge message.
            if (0 < this.value2_)
            {
                g.DrawString(MyFormBase.LT("人気急上昇!!"), 28f, 141f);
            }
            else
            {
                // Shows the exp still needed for the next fever level, or "--" once the level is
                // at its maximum.
                g.DrawString(MyFormBase.LT("ﾌｨｰﾊﾞｰまで <0>", !MyFormBase.apdat_.player_.feverExp_.IsLvMax() ? "" + MyFormBase.apdat_.player_.feverExp_.GetNextExp() : "--"), 28f, 141f);
            }
            g.PopFont();
            // Legend: k=0 is the blue swatch for male guests and k=1 the red one for female
            // guests, matching the bar colours for j. Swatches sit at x=136+38k and labels at
            // x=142+38k.
            for (int k = 0; k < 2; k++)
            {
                g.SetColor((k == 0) ? Graphics.GetColorOfRGB(3, 0x60, 0xaf) : Graphics.GetColorOfRGB(230, 0, 0x12));
                g.FillRect((0x62 + (k * 0x26)) + 0x26, 145f, 3f, 3f);
                g.SetColor(AppData.COLOR_FONT_BLACK);
                g.PushFont(9);
                g.DrawString((k == 0) ? MyFormBase.LT("男性客") : MyFormBase.LT("女性客"), (0x68 + (k * 0x26)) + 0x26, 141f);
                g.PopFont();
            }
            // The resCom_ sprite appears only in the final step of the change animation.
            if ((this.qlist1_ != null) && (this.processStep_ == 2))
            {
                MyFormBase.apdat_.resCom_.DrawSeb(g, 205f, 163f, 12);
            }
            g.SetColor(AppData.COLOR_FONT_BLACK);
            // value1_ is read here as the advert outcome. In step 2, a value of 1 selects the
            // no-effect message.
            if (((this.qlist1_ != null) && (this.processStep_ == 2)) && (this.value1_ == 1))
            {
                g.PushFont(11);
                g.DrawString(MyFormBase.LT("この広告では効果が無いようです"), 112f, 157f, 2);
                g.PopFont();
            }
            else if (!((this.advert_ == null) || !((this.advert_.IsWeatherUp() && (this.value1_ == 0)) && (this.processStep_ != 2))))
            {
                // Reached only with an advert whose IsWeatherUp holds, value1_ equal to 0 and a
                // step other than 2.
                g.SetColor(AppData.COLOR_FONT_BLACK);
                g.DrawString(MyFormBase.LT("お天気で広告効果20%UP!!"), 112f, 157f, 2);
            }
            else
            {
                // Growth is the current fan total minus oldSeasonFan_, and the prefix is chosen by
                // its sign. For example, 1200 against 1000 gives a difference of 200 with a "+"
                // prefix.
                int num13 = MyFormBase.apdat_.player_.GetFanNum() - MyFormBase.apdat_.player_.oldSeasonFan_;
                g.PushFont(11);
                g.DrawString(MyFormBase.LT("前シーズンからの全体の伸び <0><1>", new object[] { ((num13 < 0) ? "-" : "+") + "\t" + num13 }), 112f, 157f, 2);
                g.PopFont();
            }
        }

        /// <summary>
        /// Static chart that shares the layout of _DrawAdvertEffect but takes any fan table and its
        /// own maximum. It draws only the title, the bars, the icons and the legend, with no
        /// numbers.
        /// </summary>
        private static void DrawFunBox(Graphics g, string title, int[][] fan, int FAN_MAX)
        {
            MyFormBase.apdat_.resWindow_.DrawSeb(g, 11f, 25f, 0x1e, 0);
            g.SetColor(AppData.COLOR_FONT_BLACK);
            g.DrawString(title, 111f, 28f, 2);
            int num = 4;
            MyFormBase.apdat_.resWindow_.DrawSeb(g, 18f, 0x3f + num, 0x30);
            for (int i = 0; i < fan.Length; i++)
            {
                for (int j = 0; j < fan[i].Length; j++)
                {
                    int num5 = fan[i][j];
                    int modelID = (fan[i].Length * i) + j;
                    // Cells with zero or negative values get neither a bar nor an icon here,
                    // unlike the advert chart.
                    if (0 < num5)
                    {
                        int num7 = 14;
                        // Scaled by 70/100 instead of 60/100, so a GetRatio result of 100 gives a
                        // 70-pixel bar. Its top can then rise above the advert chart's maximum.
                        int num8 = (70 * Lib.GetRatio(num5, FAN_MAX)) / 100;
                        int num9 = ((((0x22 + (0x2e * i)) + (0x15 * j)) + 6) - 4) - 2;
                        int num10 = ((0x84 - num8) + 1) + num;
                        if (0 < num8)
                        {
                            g.SetColor((j == 0) ? Graphics.GetColorOfRGB(3, 0x60, 0xaf) : Graphics.GetColorOfRGB(230, 0, 0x12));
                            g.FillRect(num9, num10, num7, num8);
                        }
                        Lib.DrawSebUV(g, MyFormBase.apdat_.resWindow_, 0x31, num9 + (num7 / 2), num10, modelID, MyFormBase.apdat_.IsWinter() ? 0 : 1, 0, null);
                    }
                }
            }
            for (int k = 0; k < 2; k++)
            {
                g.SetColor((k == 0) ? Graphics.GetColorOfRGB(3, 0x60, 0xaf) : Graphics.GetColorOfRGB(230, 0, 0x12));
                g.FillRect((0x62 + (k * 0x26)) + 0x26, 145f, 3f, 3f);
                g.SetColor(AppData.COLOR_FONT_BLACK);
                g.PushFont(9);
                g.DrawString((k == 0) ? MyFormBase.LT("男性客") : MyFormBase.LT("女性客"), (0x68 + (k * 0x26)) + 0x26, 141f);
                g.PopFont();
            }
        }

        /// <summary>
        /// Mode 0: both factories build form id 0x20 and differ only in mode_. Mode 0 enables the
        /// build-spot page, the soft-label actions and two entries in page 1's list.
        /// </summary>
        public static SubForm CreateMapChipInfo(game.map.MapChip chip)
        {
            return new SubForm(0x20) { chip_ = chip, mode_ = 0 };
        }

        /// <summary>
        /// Builds chipPage_, the ordered page ids the left and right keys cycle through, and
        /// scrolls_, where each list-backed page reads its own slot. Pages 0 and 6 have no list.
        /// </summary>
        private void InitChipInfo()
        {
            data.ChipModel model = this.chip_.building_.GetModel();
            this.chipPage_ = new List<int>();
            this.value1_ = 0;
            // In mode 1, value1_ counts how many of this kind exist on the current map. That is
            // the entrance count for type 6, or otherwise the number of buildings with the same
            // model id.
            if (this.mode_ == 1)
            {
                game.map.Map currentMap = (game.map.Map)MyFormBase.apdat_.player_.GetCurrentMap();
                if (model.type_ == 6)
                {
                    this.value1_ = currentMap.entrance_.Count;
                }
                else
                {
                    this.value1_ = 0;
                    for (int i = 0; i < currentMap.buildAll_.Count; i++)
                    {
                        if (currentMap.buildAll_[i].GetModel().id_ == model.id_)
                        {
                            this.value1_++;
                        }
                    }
                }
            }
            // Slot map: page 2 uses slot 0, page 3 slot 1, page 4 slot 2, page 1 slot 3, and page
            // 5 slot 4. The type 8 branch instead puts its page 5 list in slot 0.
            this.scrolls_ = new ext.ui.ScrollList[5];
            if (model.type_ == 7)
            {
                game.map.Building build = (game.map.Building) this.chip_.building_;
                if (model.buildHotelType_ == 1)
                {
                    this.chipPage_.Add(6);
                }
                // The check below is separate from the buildHotelType_ 1 check above. A type 1
                // hotel still falls through to the interest and harvest checks, and its page 6
                // comes first.
                if (model.buildHotelType_ == 2)
                {
                    this.chipPage_.Add(0);
                    this.chipPage_.Add(4);
                    List<object> list3 = new List<object>();
                    bool flag = MyFormBase.apdat_.IsWinter();
                    // Lists only non-null ski entries whose find_ is not 1 and whose CheckSeason()
                    // passes.
                    for (int k = 0; k < MyFormBase.apdat_.skiList_.Length; k++)
                    {
                        data.Ski ski = MyFormBase.apdat_.skiList_[k];
                        if (ski != null)
                        {
                            if (ski.find_ != 1)
                            {
                                if (ski.CheckSeason())
                                {
                                    list3.Add(ski);
                                }
                            }
                        }
                    }
                    this.scrolls_[2] = new ext.ui.ScrollList(list3, 8, 0x10, 1, 0);
                }
                else if (model.IsInterestChip(false))
                {
                    // Page order for interest chips: 0, then 3 if it is a restaurant with foods,
                    // then 1, then 2 in mode 0. Tracing a mode 0 restaurant gives pages 0, 3, 1,
                    // 2.
                    this.chipPage_.Add(0);
                    if (model.IsRestaurant() && (0 < model.foodList_.Count))
                    {
                        this.chipPage_.Add(3);
                        this.scrolls_[1] = new ext.ui.ScrollList(model.GetFoodList(build), 4, 0x10, 1, 0);
                    }
                    this.chipPage_.Add(1);
                    // Page 1's list is built by a factory that yields placeholder null entries,
                    // two in mode 0 and one in mode 1.
                    this.scrolls_[3] = new ext.ui.ScrollList(() => {
                        List<object> list = new List<object>();
                        if (this.mode_ == 0)
                        {
                            list.Add(null);
                            list.Add(null);
                        }
                        else if (this.mode_ == 1)
                        {
                            list.Add(null);
                        }
                        return list;
                    }, 1, 1, 1, 0);
                    // The build-spot page lists every buildSpot_ entry followed by every
                    // buildCombo_ entry.
                    if (this.mode_ == 0)
                    {
                        this.chipPage_.Add(2);
                        List<object> list = new List<object>();
                        for (int j = 0; j < build.buildSpot_.Count; j++)
                        {
                            list.Add(build.buildSpot_[j]);
                        }
                        for (int m = 0; m < build.buildCombo_.Count; m++)
                        {
                            list.Add(build.buildCombo_[m]);
                        }
                        this.scrolls_[0] = new ext.ui.ScrollList(list, 5, 0x10, 1, 0);
                    }
                }
                else if (model.IsPisteHarvestChip(true))
                {
                    // The harvest list is produced by a factory that reads harvestTime_ of the
                    // build captured when it was made.
                    this.chipPage_.Add(0);
                    this.chipPage_.Add(5);
                    this.scrolls_[4] = new ext.ui.ScrollList(() => {
                        List<object> list = new List<object>();
                        for (int i = 0; i < build.harvestTime_.Length; i++)
                        {
                            list.Add(build.harvestTime_[i]);
                        }
                        return list;
                    }, 8, 0x10, 1, 0);
                }
            }
            else if (model.type_ == 8)
            {
                // Every type 8 chip gets page 0. Only piste type 4 adds page 5, so any other type
                // 8 chip has a single page.
                this.chipPage_.Add(0);
                if (model.buildPisteType_ == 4)
                {
                    this.chipPage_.Add(5);
                    this.scrolls_[0] = new ext.ui.ScrollList(() => {
                        List<object> list = new List<object>();
                        game.map.Building build = (game.map.Building) this.chip_.building_;
                        for (int i = 0; i < build.harvestTime_.Length; i++)
                        {
                            list.Add(build.harvestTime_[i]);
                        }
                        return list;
                    }, 8, 0x10, 1, 0);
                }
            }
        }

        /// <summary>
        /// Per-frame update for the chip info form. It handles paging, updates the visible page's
        /// scroll list, handles the mode 0 actions, and returns the result of Pop when soft label 3
        /// is pressed, or true otherwise.
        /// </summary>
        private bool ProChipInfo()
        {
            data.ChipModel model = this.chip_.building_.GetModel();
            if (model.type_ == 7)
            {
                int num = -1;
                // An empty chipPage_ leaves num at -1, so no list updates and the mode 0 rank
                // label is shown only for buildHotelType_ 2.
                if (0 < this.chipPage_.Count)
                {
                    if (this.canvas_.CheckKeyRepeat(0x10000))
                    {
                        // Adding Count before the modulo keeps the index non-negative. With 3
                        // pages at index 0, left gives (0-1+3)%3 = 2.
                        this.chipPageScroll_ = ((this.chipPageScroll_ - 1) + this.chipPage_.Count) % this.chipPage_.Count;
                    }
                    if (this.canvas_.CheckKeyRepeat(0x40000))
                    {
                        this.chipPageScroll_ = ((this.chipPageScroll_ + 1) + this.chipPage_.Count) % this.chipPage_.Count;
                    }
                    // The selected page's list becomes scrollList_ and is updated on every call,
                    // so only the visible list responds to input.
                    num = this.chipPage_[this.chipPageScroll_];
                    if (num == 2)
                    {
                        this.scrollList_ = this.scrolls_[0];
                        this.scrollList_.Update();
                    }
                    else if (num == 3)
                    {
                        this.scrollList_ = this.scrolls_[1];
                        this.scrollList_.Update();
                    }
                    else if (num == 4)
                    {
                        this.scrollList_ = this.scrolls_[2];
                        this.scrollList_.Update();
                    }
                    else if (num == 1)
                    {
                        this.scrollList_ = this.scrolls_[3];
                        this.scrollList_.Update();
                    }
                    else if (num == 5)
                    {
                        this.scrollList_ = this.scrolls_[4];
                        this.scrollList_.Update();
                    }
                }
                if (this.mode_ == 0)
                {
                    // The build rank action is offered on pages 0 and 6, or on every page of a
                    // buildHotelType_ 2 chip. On any other page, label 0x44 is replaced with 0.
                    if (((num == 0) || (num == 6)) || (model.buildHotelType_ == 2))
                    {
                        base.SetSoftLabel(0x44, 3);
                        if (MyFormBase.apdat_.IsPushSoftLabel(0x44))
                        {
                            return base.Push(CreateBuildRank((game.map.Building) this.chip_.building_));
                        }
                    }
                    else
                    {
                        base.SetSoftLabel(0, 3);
                    }
                    // This key opens the resource-add form for interest chips, or form 0x29 for
                    // buildHotelType_ 4. It does nothing for other chips.
                    if (this.canvas_.CheckKeyPulse(0x100000))
                    {
                        if (model.IsInterestChip(false))
                        {
                            return base.Push(CreateChipAddResource(this.chip_));
                        }
                        if (model.buildHotelType_ == 4)
                        {
                            return base.Push(new SubForm(0x29));
                        }
                    }
                }
            }
            else if ((model.type_ == 8) && (model.buildPisteType_ == 4))
            {
                // This branch assumes InitChipInfo gave this chip pages 0 and 5, so Count is 2 and
                // the modulo never divides by zero.
                if (this.canvas_.CheckKeyRepeat(0x10000))
                {
                    this.chipPageScroll_ = ((this.chipPageScroll_ - 1) + this.chipPage_.Count) % this.chipPage_.Count;
                }
                if (this.canvas_.CheckKeyRepeat(0x40000))
                {
                    this.chipPageScroll_ = ((this.chipPageScroll_ + 1) + this.chipPage_.Count) % this.chipPage_.Count;
                }
                if (this.chipPage_[this.chipPageScroll_] == 5)
                {
                    this.scrollList_ = this.scrolls_[0];
                    this.scrollList_.Update();
                }
            }
            // When soft label 3 is not pressed the form stays with true. When it is pressed, the
            // result of Pop is returned.
            return (!MyFormBase.apdat_.IsPushSoftLabel(3) || base.Pop());
        }

        /// <summary>
        /// Mode 1: the detail view counts matching buildings into value1_ and omits the build-spot
        /// page and the mode 0 key actions.
        /// </summary>
        public static SubForm CreateChipDetail(game.map.MapChip chip)
        {
            return new SubForm(0x20) { chip_ = chip, mode_ = 1 };
        }
    }
}
