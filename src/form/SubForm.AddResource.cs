/*
 * Draws and handles several sub-screens of one form class: a two-step lift information and lift
 * change screen, a balance table that switches between two periods of the player's money table,
 * and a resource-investment screen where the player picks quantities of harvested resources (or
 * research points) and pays for them, plus helpers for a food or goods list. They share instance
 * state: processStep_ and value1_ select what the lift and balance screens show, list_ holds lift
 * candidates, and scrolls_, scrollList_ and page_ hold the investment list. Each investment entry
 * is an object[] of a source object and a one-slot int[] counter. The Pro method changes that
 * counter in place and the Draw method reads it. InitChipAddResource must run before
 * ProChipAddResource or DrawChipAddResource, because both read scrolls_ and scrollList_.
 */
namespace form
{
    using data;
    using ext.ui;
    using game;
    using game.map;
    using java.lang;
    using bririlin.unity.form;
    using bririlin.unity.ui;
    using main;
    using System;
    using System.Collections.Generic;

    public partial class SubForm : MyFormBase, JRunnable
    {
        /// <summary>
        /// Renders by processStep_. Step 0 shows the current lift set of chip_; step 1 shows
        /// candidate list_[value1_] with its change cost. Any other step draws nothing.
        /// </summary>
        private void DrawLiftInfo(Graphics g)
        {
            if (this.processStep_ == 0)
            {
                // Assumes the chip's building is a LiftSet.Node; a different building type fails
                // this cast with an InvalidCastException.
                LiftSet.Node node = (LiftSet.Node) this.chip_.building_;
                LiftSet set2 = node.liftSet_;
                LiftModel model = node.liftSet_.GetModel();
                this.DrawWindow(g, 0xe0, 0xad, 0, WINDOW_OFFSET_Y, LT("施設情報"), 0, 0);
                // The returned array is used below as left, top, width and height, so numArray[0]
                // + numArray[2] - 4 is the inner right edge that the cost and value columns line
                // up on.
                int[] numArray = MyFormBase.apdat_.DrawBox(g, 10, 0x24, 0xcb, 0x77, false, 0, 0, 0, 0);
                g.SetColor(AppData.COLOR_FONT_BLACK);
                g.DrawString(model.name_, numArray[0] + 4, (numArray[1] - 14) + 1);
                g.SetColor(AppData.COLOR_FONT_BLUE);
                // The running-cost label sits 0x38 left of the right edge, and the amount itself
                // is drawn at that right edge.
                g.DrawString(LT("維持費"), ((numArray[0] + numArray[2]) - 4) - 0x38, (numArray[1] - 14) + 1, 4);
                ext.util.Lib.DrawMoney(g, set2.GetRunningCost(), (numArray[0] + numArray[2]) - 4, (numArray[1] - 14) + 1, 4, 1);
                int x = numArray[0] + 4;
                int y = numArray[1] + 4;
                MyFormBase.apdat_.resWindow_.DrawSeb(g, x, y, 0x16, 0);
                model.Draw(g, x + 2, y + 2);
                int num3 = 4;
                g.SetColor(AppData.COLOR_FONT_BLUE);
                // The shaft and speed labels sit a further 0x24 left of the cost label's column,
                // each with its value 0x10 lower.
                g.DrawString(LT("ｼｬﾌﾄ数"), (((numArray[0] + numArray[2]) - 4) - 0x38) - 0x24, ((numArray[1] + 4) + 6) + num3);
                g.SetColor(AppData.COLOR_FONT_BLACK);
                // The shaft count shown is node_.Count minus 2, so a set with 5 nodes shows 3.
                g.DrawString(LT("<0>本", set2.node_.Count - 2), (numArray[0] + numArray[2]) - 4, (((numArray[1] + 4) + 6) + num3) + 0x10, 4);
                g.SetColor(AppData.COLOR_FONT_BLUE);
                g.DrawString(LT("速さ"), (((numArray[0] + numArray[2]) - 4) - 0x38) - 0x24, ((numArray[1] + 4) + 6) + 30 + num3);
                g.SetColor(AppData.COLOR_FONT_BLACK);
                g.DrawString(set2.GetSpeedStr(), ((((numArray[0] + numArray[2]) - 4) - 0x23) - 0x10) + 4, (((numArray[1] + 4) + 6) + 30 + num3) + 0x10, 2);
                // The arrow pair is centred on the speed value's row with a span of 0x4e.
                this.DrawLRArrow(g, ((((((numArray[0] + numArray[2]) - 4) - 40) - 15) - 20) - 0x10) + 4, (((((numArray[1] + 4) + 6) + 30) + 5) + num3) + 0x10, 0x4e);
                int[] numArray2 = this.DrawBoard(g, 12, 0x6c, 0, 0xc7);
                g.SetColor(0xff, 0xff, 0xff);
                g.PushFont(11);
                ext.util.Lib.DrawString2(g, model.explain_, numArray2[0] + (numArray2[2] / 2), numArray2[1] + (numArray2[3] / 2), 0x22, 2);
                g.PopFont();
                g.SetColor(AppData.COLOR_FONT_BLACK);
                g.DrawString(LT("速いほど維持費がかかります"), 112f, 157f, 2);
                // The change button appears only when list_ has at least one candidate model.
                if (0 < this.list_.Count)
                {
                    this.DrawDecideButton(g, LT("変更する"), 0x70, 0xaf, true, true, true, null);
                }
            }
            else if (this.processStep_ == 1)
            {
                this.DrawWindow(g, 0xe0, 0xad, 0, WINDOW_OFFSET_Y, LT("リフト変更"), 0, 0);
                int[] numArray3 = MyFormBase.apdat_.DrawBox(g, 10, 0x24, 0xcb, 0x83, false, 0, 0, 0, 0);
                // value1_ must be a valid index into list_ here; an empty list_ or an out-of-range
                // value1_ throws.
                LiftModel model2 = (LiftModel) this.list_[this.value1_];
                int x = 0x42;
                int y = 0x2f;
                int num6 = 90;
                int num7 = 0x3f;
                MyFormBase.apdat_.resWindow_.DrawSeb(g, x, y, 0x16, 0);
                model2.Draw(g, x + 2, y + 2);
                // Arrows and the position counter appear only when there is more than one
                // candidate. The counter is 1-based, so value1_ 0 of 3 candidates shows "1/3".
                if (1 < this.list_.Count)
                {
                    this.DrawLRArrow(g, (x + (num6 / 2)) - 60, y + (num7 / 2), 120);
                    g.SetColor(20, 20, 0xff);
                    g.DrawStringBold(string.Concat(new object[] { this.value1_ + 1, "/", this.list_.Count }), (x + num6) - 4, (y + num7) - 16, Graphics.GetColorOfRGB(0xff, 0xff, 0xff), 4);
                }
                int[] numArray4 = this.DrawBoard(g, 12, 120, 0, 0xc7);
                // Name and explanation are joined with a "<br>" tag so that DrawString2 renders
                // them as one block centred on the board.
                string text = model2.name_ + "<br>" + model2.explain_;
                g.SetColor(0xff, 0xff, 0xff);
                g.PushFont(11);
                ext.util.Lib.DrawString2(g, text, numArray4[0] + (numArray4[2] / 2), numArray4[1] + (numArray4[3] / 2), 0x22, 2);
                g.PopFont();
                // The button is enabled only when the change cost is no more than the player's
                // money. GetChangeLiftCost is called again for the label, so it must give the same
                // value on both calls.
                bool ok = this.GetChangeLiftCost() <= MyFormBase.apdat_.player_.GetMoney();
                this.DrawDecideButton(g, ext.util.Lib.CommaMoney(this.GetChangeLiftCost()), 0x70, 0xaf, ok, ok, true, null);
            }
        }

        /// <summary>
        /// Nothing is prepared here; the balance screen works only from value1_ and the player's
        /// money table.
        /// </summary>
        private void InitBalanceTable()
        {
        }

        /// <summary>
        /// Either of the two keys flips value1_ between 0 and 1: (0 + 1) % 2 is 1 and (1 + 1) % 2
        /// is 0.
        /// </summary>
        private bool ProBalanceTable()
        {
            if (canvas_.CheckKeyRepeat(0x10000) || canvas_.CheckKeyRepeat(0x40000))
            {
                this.value1_ = (this.value1_ + 1) % 2;
            }
            // Returns true while soft label 3 is not pushed; once it is pushed, the result of Pop
            // is returned instead.
            return (!MyFormBase.apdat_.IsPushSoftLabel(3) || base.Pop());
        }

        private void DrawBalanceTable(Graphics g)
        {
            this._DrawBalanceTable(g, 1, 1);
        }

        /// <summary>
        /// value1_ 0 reads period slot 1 of each money row and value1_ 1 reads slot 0. The method
        /// sums the income and expense of every row into the totals line.
        /// </summary>
        private void _DrawBalanceTable(Graphics g, int page = 1, int pageMax = 1)
        {
            this.DrawWindow(g, 0xe0, 0xad, 0, WINDOW_OFFSET_Y, MyFormBase.LT("収支表"), page, pageMax);
            int[] numArray = MyFormBase.apdat_.DrawBox(g, 12, 0x24, 0xc5, 0x84, false, 0, 0, 0, 0);
            // The scroll indicator sits just right of the box, at its right edge plus 5.
            DrawScroll(g, (numArray[0] + numArray[2]) + 2 + 3, numArray[1], numArray[3], 2, 1, 0xe0000, 0x40000);
            g.PushFont(11);
            g.SetColor(20, 20, 0xff);
            // In Japanese the period word is inserted into the "<0>" slot of the title template.
            // Other languages show the period word alone.
            if (MyFormBase.Jp())
            {
                g.DrawString2(bririlin.unity.util.StringUtil.Replace(MyFormBase.LT("<0>収支"), (this.value1_ == 0) ? MyFormBase.LT("月間") : MyFormBase.LT("<co=255,0,0>年</co>間")), 30f, 23f, 0);
            }
            else
            {
                g.DrawString2((this.value1_ == 0) ? MyFormBase.LT("月間") : MyFormBase.LT("<co=255,0,0>年</co>間"), 30f, 23f, 0);
            }
            g.SetColor(20, 20, 0xff);
            if (MyFormBase.Jp())
            {
                g.DrawString(MyFormBase.LT("収入"), 104f, 23f);
                g.DrawString(MyFormBase.LT("支出"), 172f, 23f);
            }
            else
            {
                // Outside Japanese the column headings are drawn with anchor 4 at the same x
                // values the amounts use, so headings and numbers line up.
                g.DrawString(MyFormBase.LT("収入"), 128f, 23f, 4);
                g.DrawString(MyFormBase.LT("支出"), numArray[2], 23f, 4);
            }
            long num = 0L;
            long num2 = 0L;
            g.SetColor(0xdf, 0xef, 0xff);
            // Draws one stripe more than there are money rows, for the totals line. Stripe i sits
            // at y = 0x40 + 16i - 18, so the first is at 46.
            for (int i = 0; i < (MyFormBase.apdat_.player_.moneyTable_.Length + 1); i++)
            {
                g.FillRect(26f, (0x40 + (i * 0x10)) - 6 - 12, 169f, 6f);
            }
            // Indexed as [money type][period][0 income, 1 expense], as the two reads below show.
            long[][][] numArray2 = MyFormBase.apdat_.player_.moneyTable_;
            for (int j = 0; j < MyFormBase.apdat_.player_.moneyTable_.Length; j++)
            {
                // Row j is at y = 0x34 + 16j - 12, so row 0 is at 40 and row 1 at 56.
                int num5 = (0x34 + (j * 0x10)) - 12;
                string str = (string) Player.MONEY_TYPE_LIST[j][0];
                // The display flag from MONEY_TYPE_LIST: 0 shows both columns, 1 only income and 2
                // only expense.
                int num6 = (int) Player.MONEY_TYPE_LIST[j][1];
                g.SetColor(AppData.COLOR_FONT_GRAY);
                g.DrawString(str, 30f, num5);
                long num7 = numArray2[j][(this.value1_ == 0) ? 1 : 0][0];
                long num8 = numArray2[j][(this.value1_ == 0) ? 1 : 0][1];
                if ((num6 == 0) || (num6 == 1))
                {
                    g.SetColor(AppData.COLOR_FONT_BLUE);
                    g.DrawString(ext.util.Lib.CommaMoney(num7), 128f, num5, 4);
                }
                // Totals add every row's values even when a column is hidden for that row, so a
                // hidden amount still counts in the totals line.
                num += num7;
                if ((num6 == 0) || (num6 == 2))
                {
                    g.SetColor(0xff, 0, 0);
                    g.DrawString(ext.util.Lib.CommaMoney(num8), 196f, num5, 4);
                }
                num2 += num8;
            }
            // The totals line uses MONEY_TYPE_LIST.Length, so it lines up only while that list has
            // as many entries as moneyTable_. With 6 types it lands at 40 + 96 = 136.
            int y = 0x34 + (Player.MONEY_TYPE_LIST.Length * 0x10) - 12;
            g.SetColor(AppData.COLOR_FONT_GRAY);
            g.DrawString(MyFormBase.LT("合計"), 34f, y);
            g.SetColor(AppData.COLOR_FONT_BLUE);
            g.DrawString(ext.util.Lib.CommaMoney(num), 128f, y, 4);
            g.SetColor(0xff, 0, 0);
            g.DrawString(ext.util.Lib.CommaMoney(num2), 196f, y, 4);
            g.PopFont();
        }

        /// <summary>
        /// Builds the investment screen (form type 0x26) for a map chip. CreateSkiAddResource
        /// builds the same type for a Ski, so one screen serves both and branches on the runtime
        /// type of object_.
        /// </summary>
        public static SubForm CreateChipAddResource(MapChip chip)
        {
            return new SubForm(0x26) { object_ = chip };
        }

        private static SubForm CreateSkiAddResource(Ski ski)
        {
            return new SubForm(0x26) { object_ = ski };
        }

        /// <summary>
        /// Creates a single scroll list. Its supplier builds one entry per selectable source, each
        /// an object[] of the source and a fresh int[1] counter at 0.
        /// </summary>
        private void InitChipAddResource()
        {
            this.scrolls_ = new ScrollList[1];
            // The supplier reads player and harvest state when it is called, so the entries
            // reflect whatever is current at that moment.
            this.scrolls_[0] = new ScrollList(() => {
                List<object> list = new List<object>();
                // Research points are offered only when the target is a Ski and the player has
                // more than zero of them. They always come first in the list.
                if ((this.object_ is Ski) && (0 < MyFormBase.apdat_.player_.GetResearchPoint()))
                {
                    list.Add(new object[] { MyFormBase.apdat_.player_, new int[1] });
                }
                for (int i = 0; i < MyFormBase.apdat_.harvestList_.Length; i++)
                {
                    Harvest harvest = MyFormBase.apdat_.harvestList_[i];
                    // A harvest is listed only if find_ is not 1, noUse_ is 0 and its current
                    // count is above zero.
                    if ((harvest.find_ != 1) && (harvest.noUse_ == 0))
                    {
                        if (harvest.GetNum() <= 0)
                        {
                            continue;
                        }
                        list.Add(new object[] { harvest, new int[1] });
                    }
                }
                return list;
            }, 5, 0x17, 1, 0);
            base.scrollList_ = this.scrolls_[0];
        }

        /// <summary>
        /// Handles input for the investment screen. It adjusts the selected counter, opens the
        /// goods dialog, commits the purchase or leaves the screen, and returns the result of Push
        /// or Pop when it changes forms.
        /// </summary>
        private bool ProChipAddResource()
        {
            bool flag = false;
            // A non-null dialog_ means a dialog pushed from here has returned. It is cleared and
            // every counter is reset to 0, so nothing chosen before the dialog carries over.
            if (base.dialog_ != null)
            {
                flag = base.dialog_.value1_ == 0;
                base.dialog_ = null;
                for (int j = 0; j < base.scrollList_.list_.Count; j++)
                {
                    object[] objArray = (object[]) base.scrollList_.list_[j];
                    int[] numArray = (int[]) objArray[1];
                    numArray[0] = 0;
                }
            }
            bool flag2 = true;
            // Scans the form stack from the top for a SubForm of type 0x20 or 0x29. If one is
            // found, soft label slot 3 gets 0 instead of 14.
            for (int i = base.formMan_.GetFormsNum() - 1; 0 <= i; i--)
            {
                FormBase form = base.formMan_.GetForm(i);
                if (form is SubForm)
                {
                    SubForm form2 = (SubForm) form;
                    if ((form2.type_ == 0x20) || (form2.type_ == 0x29))
                    {
                        flag2 = false;
                        break;
                    }
                }
            }
            base.SetSoftLabel(!flag2 ? 0 : 14, 3);
            if (base.canvas_.CheckKeyRepeat(0x10000) || base.canvas_.CheckKeyRepeat(0x40000))
            {
                // page_ cycles through scrolls_. With only one list, (0 + 1) % 1 keeps it at 0.
                this.page_ = (this.page_ + 1) % this.scrolls_.Length;
                base.scrollList_ = this.scrolls_[this.page_];
            }
            base.scrollList_.Update();
            if (this.page_ == 0)
            {
                // Key 4 lowers and key 8 raises the selected counter, wrapping within 0 to the
                // amount available. With 3 available, raising from 3 gives 0 and lowering from 0
                // gives 3.
                bool flag3 = base.canvas_.CheckKeyRepeat(4);
                bool flag4 = base.canvas_.CheckKeyRepeat(8);
                if (flag3 || flag4)
                {
                    int research;
                    object[] selectItem = base.scrollList_.GetSelectItem<object[]>();
                    if (selectItem[0] is Harvest)
                    {
                        research = ((Harvest) selectItem[0]).GetNum();
                    }
                    else if (selectItem[0] is Player)
                    {
                        research = ((Player) selectItem[0]).GetResearchPoint();
                    }
                    else
                    {
                        research = 0;
                    }
                    int[] numArray2 = (int[]) selectItem[1];
                    if (flag3)
                    {
                        numArray2[0]--;
                        if (numArray2[0] < 0)
                        {
                            numArray2[0] = research;
                        }
                    }
                    else if (flag4)
                    {
                        numArray2[0]++;
                        if (research < numArray2[0])
                        {
                            numArray2[0] = 0;
                        }
                    }
                }
                // For a restaurant chip this opens the goods list as a dialog. Storing it in
                // dialog_ makes the counter reset above run when it returns.
                if ((base.canvas_.CheckKeyPulse(0x40) && (this.object_ is MapChip)) && ((MapChip) this.object_).building_.GetModel().IsRestaurant())
                {
                    base.dialog_ = CreateGoodsList(((MapChip) this.object_).building_.GetModel());
                    return base.Push(base.dialog_);
                }
                // On commit, num3 sums the counters and num4 sums counter times unit cost;
                // research points cost nothing. For example, 2 units of a harvest costing 150 plus
                // 3 research points give num3 = 5 and num4 = 300.
                if (base.canvas_.CheckKeyPulse(0x100000))
                {
                    int num3 = 0;
                    int num4 = 0;
                    for (int m = 0; m < base.scrollList_.list_.Count; m++)
                    {
                        int cost;
                        object[] objArray2 = (object[]) base.scrollList_.list_[m];
                        if (objArray2[0] is Harvest)
                        {
                            cost = ((Harvest) objArray2[0]).GetCost(this.object_);
                        }
                        else if (objArray2[0] is Player)
                        {
                            cost = 0;
                        }
                        else
                        {
                            cost = 0;
                        }
                        int[] numArray3 = (int[]) objArray2[1];
                        num3 += numArray3[0];
                        num4 += numArray3[0] * cost;
                    }
                    // The purchase goes ahead only if something was chosen.
                    if ((0 < num3) || (0 < num4))
                    {
                        // If the player cannot afford the total, only the low-money dialog is
                        // pushed, and counters and stocks stay unchanged.
                        if (MyFormBase.apdat_.player_.GetMoney() < num4)
                        {
                            return base.Push(Player.CreateLowMoneyDialog(0));
                        }
                        // Money is deducted under category 6 before any resource is consumed.
                        MyFormBase.apdat_.player_.AddMoney(6, -num4);
                        List<object> list = new List<object>();
                        // Each entry's count is taken from its harvest stock or from research
                        // points. A copy of the source and count goes into the list for the
                        // follow-up event, then the counter is zeroed. The copy uses a new int[],
                        // so zeroing does not clear the event's numbers.
                        for (int n = 0; n < base.scrollList_.list_.Count; n++)
                        {
                            object[] objArray3 = (object[]) base.scrollList_.list_[n];
                            int[] numArray4 = (int[]) objArray3[1];
                            if (objArray3[0] is Harvest)
                            {
                                ((Harvest) objArray3[0]).Add(-numArray4[0]);
                            }
                            else if (objArray3[0] is Player)
                            {
                                ((Player) objArray3[0]).AddResearchPoint(-numArray4[0]);
                            }
                            list.Add(new object[] { objArray3[0], new int[] { numArray4[0] } });
                            numArray4[0] = 0;
                        }
                        // The follow-up form depends on the target: a chip update event for a
                        // MapChip, a tune event for a Ski.
                        if (this.object_ is MapChip)
                        {
                            return base.Push(CreateChipUpdateEvent2(((MapChip) this.object_).building_.GetModel(), list));
                        }
                        if (this.object_ is Ski)
                        {
                            return base.Push(CreateTuneEvent((Ski) this.object_, list));
                        }
                    }
                }
            }
            // Soft label 3 closes the screen. Soft label 14 closes it and opens the info screen
            // for the chip in object_.
            if (MyFormBase.apdat_.IsPushSoftLabel(3))
            {
                return base.Pop();
            }
            if (MyFormBase.apdat_.IsPushSoftLabel(14))
            {
                base.Pop();
                return base.Push(CreateMapChipInfo((MapChip) this.object_));
            }
            return true;
        }

        /// <summary>
        /// Picks the title by the runtime type of object_. On page 0 it draws column headings, the
        /// list rows via DrawBuildUpdateBox, the selected item's details and the purchase button.
        /// </summary>
        private void DrawChipAddResource(Graphics g)
        {
            string title = MyFormBase.LT("施設強化");
            if (this.object_ is MapChip)
            {
                MapChip object_ = (MapChip) this.object_;
                ChipModel model = object_.building_.GetModel();
                if ((model.type_ == 7) && model.IsRestaurant())
                {
                    title = MyFormBase.LT("", title);
                }
            }
            else if (this.object_ is Ski)
            {
                title = bririlin.unity.util.StringUtil.Replace(MyFormBase.LT("<0>をチューン"), ((Ski) this.object_).name_);
            }
            else if (0 < this.page_)
            {
                title = MyFormBase.LT("商品一覧");
            }
            this.DrawWindow(g, 0xe0, 0xad, 0, WINDOW_OFFSET_Y, title, this.page_, this.scrolls_.Length);
            if (this.page_ == 0)
            {
                int[] numArray = MyFormBase.apdat_.DrawBox(g, 10, 0x24, 0xcb, 0x73, false, 0, 0, 0, 0);
                g.SetColor(20, 20, 0xff);
                // Outside Japanese the headings use font size 11, and the offsets shift the count
                // and affinity headings. The font is popped after the headings so the list is
                // drawn with the previous font.
                if (!MyFormBase.Jp())
                {
                    g.PushFont(11);
                }
                g.DrawString(MyFormBase.LT("名前"), (numArray[0] + 20) + 4, numArray[1] - 13);
                g.DrawString(MyFormBase.LT("投入個数"), (((((numArray[0] + numArray[2]) - 20) + 12) - 6) - 30) + (!MyFormBase.Jp() ? -10 : 0), numArray[1] - 13, 4);
                g.DrawString(MyFormBase.LT("相性"), (((numArray[0] + numArray[2]) - 20) + 12) + (!MyFormBase.Jp() ? 4 : 0), numArray[1] - 13, 4);
                if (!MyFormBase.Jp())
                {
                    g.PopFont();
                }
                // An empty list shows only the no-resources message, with no scroll bar, details
                // or button.
                if (this.scrollList_.list_.Count <= 0)
                {
                    g.SetColor(AppData.COLOR_FONT_BLACK);
                    g.DrawString(MyFormBase.LT("資源がありません"), 112f, numArray[1] + 10, 2);
                }
                else
                {
                    this.scrollList_.DrawScrollBar(g, (numArray[0] + numArray[2]) + 2, numArray[1], numArray[3], true, true);
                    ScrollList.DrawItem dlg = new ScrollList.DrawItem(this.DrawBuildUpdateBox);
                    this.scrollList_.DrawList(g, numArray[0], numArray[1] + 1, numArray[0], numArray[1] + 1, numArray[2], numArray[3] - 4, dlg, false, true, true);
                    int num = 0;
                    int num2 = 0;
                    // Recomputes every frame the same totals as the commit in ProChipAddResource:
                    // num is the cost of the harvest units and num2 is the count of all units,
                    // including research points.
                    for (int i = 0; i < this.scrollList_.list_.Count; i++)
                    {
                        object[] objArray2 = (object[]) this.scrollList_.list_[i];
                        int[] numArray3 = (int[]) objArray2[1];
                        if (objArray2[0] is Harvest)
                        {
                            Harvest harvest = (Harvest) objArray2[0];
                            num += numArray3[0] * harvest.GetCost(this.object_);
                        }
                        num2 += numArray3[0];
                    }
                    // The detail line describes only the selected entry.
                    object[] objArray3 = this.scrollList_.GetSelectItem<object[]>();
                    if (objArray3[0] is Harvest)
                    {
                        Harvest harvest2 = (Harvest) objArray3[0];
                        if (this.object_ is MapChip)
                        {
                            int x = numArray[0] + 4;
                            int y = 0x9b;
                            g.SetColor(0xff, 0x7e, 0);
                            g.DrawStringBold(LF("10,-2"), MyFormBase.LT("効果"), x, y, Graphics.GetColorOfRGB(0xff, 0xff, 0xff), 0);
                            x += 0x1c;
                            // The effect icons: j 0 shows the fee icon when buildFee_ is above 0,
                            // and j 1 shows the popularity icon when buildPopular_ is above 0.
                            // Each icon shown moves x by 0x18.
                            for (int j = 0; j < 2; j++)
                            {
                                if ((j == 0) && (0 < harvest2.buildFee_))
                                {
                                    MyFormBase.apdat_.resCom_.DrawSeb(g, x, y, 40, 0);
                                    MyFormBase.apdat_.resCom_.DrawSeb(g, x + 14, y + 4, 15, 14);
                                    x += 0x18;
                                    continue;
                                }
                                if ((j == 1) && (0 < harvest2.buildPopular_))
                                {
                                    MyFormBase.apdat_.DrawManageIcon(g, x, y - 2, 0, false);
                                    MyFormBase.apdat_.resCom_.DrawSeb(g, x + 14 - 2, y + 4, 15, 14);
                                    x += 0x18;
                                    continue;
                                }
                            }
                        }
                        g.SetColor(AppData.COLOR_FONT_BLACK);
                        string str = ext.util.Lib.CommaMoney(harvest2.GetCost(this.object_));
                        // The unit cost turns red when one more unit on top of the current total
                        // would exceed the player's money. With 1000 money, 900 already chosen and
                        // a unit cost of 150, it turns red.
                        if (MyFormBase.apdat_.player_.GetMoney() < (num + harvest2.GetCost(this.object_)))
                        {
                            str = "<co=255,0,0>" + str + "</co>";
                        }
                        g.DrawString2(MyFormBase.LT("", str), ((numArray[0] + numArray[2]) - 20) + 12, 155f, 4);
                    }
                    else if (objArray3[0] is Player)
                    {
                        g.SetColor(AppData.COLOR_FONT_BLACK);
                        g.DrawString2(MyFormBase.LT("<0>を使って<co=20,20,255>無料</co>で強化", Player.GetPointName(0)), 112f, 155f, 2);
                    }
                    // A restaurant gets two buttons: the goods list at 0x3e and the purchase at
                    // 0xa2, the purchase enabled only when affordable with at least one unit
                    // chosen. Other targets show one centred purchase button, and only when num2
                    // is above 0.
                    if ((this.object_ is MapChip) && ((MapChip) this.object_).building_.GetModel().IsRestaurant())
                    {
                        this.DrawDecideButton(g, MyFormBase.LT("商品一覧"), 0x3e, 0xaf, true, true, true, MyFormBase.Click(6, 1, 1));
                        ChipModel model2 = ((MapChip) this.object_).building_.GetModel();
                        this.DrawCreateAndNewMark(g, 0x15, 0xad, model2.CheckCreateFood(), model2.CheckNewFood(), false);
                        bool ok = (num <= MyFormBase.apdat_.player_.GetMoney()) && (0 < num2);
                        this.DrawDecideButton(g, ext.util.Lib.CommaMoney(num), 0xa2, 0xaf, ok, ok, true, null);
                    }
                    else if (0 < num2)
                    {
                        bool flag2 = num <= MyFormBase.apdat_.player_.GetMoney();
                        this.DrawDecideButton(g, ext.util.Lib.CommaMoney(num), 0x70, 0xaf, flag2, flag2, true, null);
                    }
                }
            }
        }

        /// <summary>
        /// Expects every list entry's first element to be a Food. The header shows found foods
        /// against the total, such as "4/10", with the arguments packed as one tab-separated
        /// string.
        /// </summary>
        private void DrawGoodsPage(Graphics g, int width, Building build, ChipModel model)
        {
            int[] numArray = MyFormBase.apdat_.DrawBox(g, 10, 0x18, 0xcb, 0x91, false, 0, 0, 0, 0);
            MyFormBase.apdat_.resWindow_.DrawSeb(g, numArray[0] + 1, numArray[1] + 1, 0x1e, 0);
            g.SetColor(AppData.COLOR_FONT_BLACK);
            string str = (model.buildHotelType_ == 12) ? MyFormBase.LT("メニュー") : MyFormBase.LT("商品");
            int num = 0;
            for (int i = 0; i < this.scrollList_.list_.Count; i++)
            {
                object[] objArray = (object[]) this.scrollList_.list_[i];
                if (((Food) objArray[0]).IsFind())
                {
                    num++;
                }
            }
            g.DrawString(MyFormBase.LT("<0>一覧 <1>/<2>種", string.Concat(new object[] { str, "\t", num, "\t", this.scrollList_.list_.Count })), width / 2, numArray[1] + 3, 2);
            this.scrollList_.DrawScrollBar(g, (numArray[0] + numArray[2]) + 2, numArray[1] + 0x12, numArray[3] - 0x12, true, true);
            ScrollList.DrawItem dlg = new ScrollList.DrawItem(this.DrawBuildComboBox);
            this.scrollList_.DrawList(g, numArray[0] + 2, (numArray[1] + 1) + 0x10, numArray[0] - 20, (numArray[1] + 1) + 0x10, numArray[2] + 14, 0x43, dlg, false, true, true);
            object[] selectItem = this.scrollList_.GetSelectItem<object[]>();
            Food food = (Food) selectItem[0];
            // The level-progress line is drawn only when a building is given. It sits just below
            // the visible rows, using showMax_ rows of 0x10 each.
            if (build != null)
            {
                this.DrawFoodExpInfo(g, 0, ((numArray[1] + 1) + 0x10) + (0x10 * this.scrollList_.showMax_) + 4, width, model, food, true);
            }
            this.DrawFindFoodBoard(g, 12, 0x7a, model, food, build);
        }

        /// <summary>
        /// With mode true the text is black and keeps its colour markup. With mode false it is
        /// white and GetEraseTagStr strips the tags. The remaining count shows as "????" while the
        /// model has not found the food.
        /// </summary>
        private void DrawFoodExpInfo(Graphics g, int x, int y, int width, ChipModel model, Food f, bool mode = true)
        {
            g.SetColor(mode ? AppData.COLOR_FONT_BLACK : Graphics.GetColorOfRGB(0xff, 0xff, 0xff));
            if (f.lvo_.IsLvMax())
            {
                g.DrawString(MyFormBase.LT("Lvは最大です"), width / 2, y, 2);
            }
            else
            {
                string str = MyFormBase.LT("あと<co=20,20,255><0></co>個の売上でﾚﾍﾞﾙｱｯﾌﾟ", !model.CheckFoodFind(f) ? "????" : ("" + f.lvo_.GetNextExp()));
                if (!mode)
                {
                    str = ext.util.Lib.GetEraseTagStr(str, "");
                }
                g.DrawString2(str, width / 2, y, 2);
            }
        }

        /// <summary>
        /// For a found food with a building, shows three rows: profit, ingredient cost and stock.
        /// For an unfound food, lists each required harvest with the model's used count against the
        /// amount needed.
        /// </summary>
        public void DrawFindFoodBoard(Graphics g, int x, int y, ChipModel model, Food f, Building build)
        {
            int[] numArray = this.DrawBoard(g, x, y, 0, 0xc7);
            if (model.CheckFoodFind(f))
            {
                if (build != null)
                {
                    string[] strArray = new string[] { MyFormBase.LT("売上"), MyFormBase.LT("材料費"), MyFormBase.LT("在庫数") };
                    for (int j = 0; j < strArray.Length; j++)
                    {
                        // Appends a colon to each label when not IsSC, En is true and the label
                        // lacks one.
                        if (!AppData.IsSC() && MyFormBase.En() && !strArray[j].Contains(":"))
                        {
                            strArray[j] += ":";
                        }
                        int num2 = numArray[0] + 20;
                        int num3 = (numArray[1] + 4) + (j * 12);
                        g.SetColor(0xff, 0xff, 0xff);
                        g.DrawString(strArray[j], num2, num3);
                        num3++;
                        if (j == 0)
                        {
                            ext.util.Lib.DrawCommaNum(g, build.foodProfit_[f.id_], (numArray[0] + numArray[2]) - 20, num3, 4, 1, 0, 1);
                        }
                        else if (j == 1)
                        {
                            // The ingredient cost is passed negated.
                            ext.util.Lib.DrawCommaNum(g, -build.foodCost_[f.id_], (numArray[0] + numArray[2]) - 20, num3, 4, 1, 0, 0);
                        }
                        else if (j == 2)
                        {
                            int num4 = 4;
                            // The stock row is drawn from right to left: the food's own stock, a
                            // separator sprite, then this building's stock for the food.
                            MyFormBase.apdat_.DrawNumImage(g, 15, f.GetStock(), (((numArray[0] + numArray[2]) - 20) - 20) + num4, num3, 0, 1, null, 1f);
                            MyFormBase.apdat_.resCom_.DrawSeb(g, (((((numArray[0] + numArray[2]) - 20) - 20) - 7) - 3) + num4, num3, 15, 0x10);
                            MyFormBase.apdat_.DrawNumImage(g, 15, build.foodStock_[f.id_], ((((((numArray[0] + numArray[2]) - 20) - 20) - 7) - 3) - 3) + num4, num3, 0, 4, null, 1f);
                        }
                    }
                }
            }
            else
            {
                g.PushFont(10);
                // Each script_ row holds an index into harvestList_ at [0] and the required amount
                // at [1]. Rows are 0x12 apart, and a harvest whose find_ is 1 is drawn grey.
                for (int i = 0; i < f.script_.Length; i++)
                {
                    int num7 = ((numArray[1] + 5) + (i * 0x12)) + 2;
                    Harvest harvest = MyFormBase.apdat_.harvestList_[f.script_[i][0]];
                    int num8 = f.script_[i][1];
                    g.SetColor((harvest.find_ == 1) ? Graphics.GetColorOfRGB(200, 200, 200) : Graphics.GetColorOfRGB(0xff, 0xff, 0xff));
                    g.DrawString(MyFormBase.LT("資源<0>: <1>", (i + 1) + "\t" + harvest.name_), 22f, num7);
                    g.DrawString2("(\u3000   × " + model.GetUseHarvestNum(harvest) + "/" + num8 + " )", 128f, num7);
                    harvest.DrawIcon(g, 135f, num7 - 4, 1f, false);
                    // A process icon is added for any harvest whose create_ array is not empty.
                    if (0 < harvest.create_.Length)
                    {
                        Harvest.DrawProcessIcon(g, 0x75, num7 - 1);
                    }
                }
                g.PopFont();
            }
        }

        /// <summary>
        /// Draws wide sprite 0x4a and returns x, y, w and the height read from that sprite's data
        /// at index 5. The result is always the same DrawBoardTmp_ instance, so a later call
        /// overwrites it and callers must read it first.
        /// </summary>
        private int[] DrawMiniBoard(Graphics g, int x, int y, int w = 0xc7)
        {
            ext.util.Lib.DrawWide(g, MyFormBase.apdat_.resWindow_, 0x4a, x, y, w, -1, 0, 0);
            this.DrawBoardTmp_[0] = x;
            this.DrawBoardTmp_[1] = y;
            this.DrawBoardTmp_[2] = w;
            this.DrawBoardTmp_[3] = MyFormBase.apdat_.resWindow_.seb[0x4a].GetSprite(0, 0)[5];
            return this.DrawBoardTmp_;
        }
    }
}
