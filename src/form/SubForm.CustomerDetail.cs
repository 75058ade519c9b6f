/*
 * Implements several SubForm screens, each as a per-frame Pro/Draw pair. The first opens a hidden
 * area: it finds the connected map chips that share a hide ID, pans the cursor to them, clears
 * them and moves entrances that no longer fit. The others are a customer detail window with a
 * status page and a rental equipment page, an event popup that plays a sprite animation while
 * revealing text, and a lift screen that changes speed or swaps the lift model for a cost. Create*
 * factories fill the form's fields and Init* does setup. Pro* returns true to stay open or returns
 * Pop() to close, and Draw* reads the value1_, frame_ and processStep_ fields that Pro* advances.
 */
namespace form
{
    using data;
    using game;
    using game.map;
    using java.util;
    using bririlin.unity.graph;
    using bririlin.unity.ui;
    using bririlin.unity.util;
    using main;
    using System;
    using System.Collections.Generic;
    using UnityEngine;
    
    public partial class SubForm : MyFormBase, java.lang.JRunnable
    {
        /// <summary>
        /// Returns the chips of one connected region for a hide ID, or an empty list when no chip
        /// carries the ID. The seed search compares against value1_, and the flood fill compares
        /// against hideID. The only callers in this file pass value1_ as hideID, so both use the
        /// same ID.
        /// </summary>
        private List<MapChip> GetExtensionChips(Map map, int hideID)
        {
            List<MapChip> list = new List<MapChip>();
            MapChip chip = null;
            // Scans row by row (i is the row, which later becomes the y index). The chip == null
            // test in the outer condition ends the scan after the inner break, so the seed is the
            // first match in row-major order.
            for (int i = 0; (i < map.mapchips_.Length) && (chip == null); i++)
            {
                for (int j = 0; j < map.mapchips_[i].Length; j++)
                {
                    MapChip candidate = map.mapchips_[i][j];
                    if (candidate.hideID_ == this.value1_)
                    {
                        chip = candidate;
                        break;
                    }
                }
            }
            if (chip != null)
            {
                // The visited grid takes its width from row 0, so the map is treated as
                // rectangular.
                bool[][] searched = JTool.MakeArray<bool[][]>(new int[] { map.mapchips_.Length, map.mapchips_[0].Length });
                // Passes ax_ and ay_ as x and y, which matches the [y][x] indexing of the
                // recursive fill.
                this._GetExtensionChips(list, map.mapchips_, searched, chip.ax_, chip.ay_, hideID);
            }
            return list;
        }

        /// <summary>
        /// Recursive 4/8-way flood fill (the neighbours are whatever DIR_LIST holds), appending
        /// each matching chip it reaches to list. Recursion depth can grow to the size of the
        /// region.
        /// </summary>
        private void _GetExtensionChips(List<MapChip> list, MapChip[][] chips, bool[][] search, int aryX, int aryY, int hideID)
        {
            // Marks the current cell on entry. This also covers the seed cell, which the caller
            // has not marked.
            search[aryY][aryX] = true;
            list.Add(chips[aryY][aryX]);
            for (int i = 0; i < ext.util.Lib.DIR_LIST.Length; i++)
            {
                int nextX = aryX + ext.util.Lib.DIR_LIST[i][0];
                int nextY = aryY + ext.util.Lib.DIR_LIST[i][1];
                // search is read only after CheckLength passes for the neighbour coordinates.
                if (ext.util.Lib.CheckLength(chips, nextX, nextY) && !search[nextY][nextX])
                {
                    // The neighbour is marked as visited even when its hideID_ does not match, so
                    // each cell is tested at most once per fill.
                    search[nextY][nextX] = true;
                    if (chips[nextY][nextX].hideID_ == hideID)
                    {
                        this._GetExtensionChips(list, chips, search, nextX, nextY, hideID);
                    }
                }
            }
        }

        /// <summary>
        /// State machine for opening a hidden area, driven by processStep_. Step 0 fades in and
        /// collects the region. Step 1 fades out. Step 2 eases the cursor over 20 frames, then
        /// clears the chips and fixes entrances. Step 3 plays the effect and then either loops back
        /// to step 0 or closes.
        /// </summary>
        private bool ProHotelExtension()
        {
            // A value1_ of -1 means there is no area to open, so the form closes at once.
            if (this.value1_ == -1)
            {
                return this.Pop();
            }
            // The forms underneath are redrawn every frame, because this form only adds a fade and
            // effects on top.
            this.formMan_.DrawAllForms();
            if (this.processStep_ == 0)
            {
                this.frame_++;
                // Holds for 10 frames. DrawHotelExtension draws FillFade(frame_, 10) during this
                // count.
                if (this.frame_ < 10)
                {
                    return true;
                }
                Map map = (Map) apdat_.player_.GetCurrentMap();
                this.mapchips_ = this.GetExtensionChips(map, this.value1_);
                // If no chip carries the ID, there is nothing to reveal and the form closes.
                if (this.mapchips_.Count <= 0)
                {
                    return this.Pop();
                }
                int[] bBox = this.GetExtensionBBox(this.mapchips_);
                int entranceIndex = 0;
                // The cursor starts one step up and left of the centre of the first entrance whose
                // dir_ is 1. If no such entrance exists, selectX_ and selectY_ keep their previous
                // values.
                while (entranceIndex < map.entrance_.Count)
                {
                    if (map.entrance_[entranceIndex].dir_ == 1)
                    {
                        MapChip parent = map.entrance_[entranceIndex].parent_;
                        int[] cellCenter = parent.GetCellCenter();
                        this.selectX_ = cellCenter[0] - Map.STEP_X;
                        this.selectY_ = cellCenter[1] - Map.STEP_Y;
                        break;
                    }
                    entranceIndex++;
                }
                MyFormBase.apdat_.frmGame_.SetScale(100);
                MyFormBase.apdat_.frmGame_.SetCursor(this.selectX_, this.selectY_, true);
                // value2_ and value3_ become the easing target, the midpoint of the bounding box
                // read as {left, top, right, bottom}. For example, {100, 40, 200, 80} gives (150,
                // 60).
                this.value2_ = bBox[0] + ((bBox[2] - bBox[0]) / 2);
                this.value3_ = bBox[1] + ((bBox[3] - bBox[1]) / 2);
                this.processStep_ = 1;
                return true;
            }
            // frame_ is 10 on arrival from step 0, so this counts the fade back down over about 11
            // frames before it moves on to step 2 with frame_ reset to 0.
            if (this.processStep_ == 1)
            {
                this.frame_--;
                if (this.frame_ < 0)
                {
                    this.frame_ = 0;
                    this.processStep_ = 2;
                }
                return true;
            }
            if (this.processStep_ == 2)
            {
                this.frame_++;
                // Eases from the start cursor (selectX_, selectY_) to the region midpoint
                // (value2_, value3_) across 20 frames. The cursor is updated every frame.
                int x = Graph.Easing(this.selectX_, this.value2_, 20, this.frame_, 80);
                int y = Graph.Easing(this.selectY_, this.value3_, 20, this.frame_, 80);
                MyFormBase.apdat_.frmGame_.SetCursor(x, y, true);
                // The region is cleared on the frame where frame_ reaches 21, that is, after the
                // pan has completed.
                if (20 >= this.frame_)
                {
                    return true;
                }
                this.frame_ = 0;
                this.processStep_ = 3;
                // Each chip loses its hide ID, has its building disposed and becomes empty floor.
                // Resetting hideID_ keeps these chips out of the next GetExtensionChips call.
                for (int chipIndex = 0; chipIndex < this.mapchips_.Count; chipIndex++)
                {
                    MapChip extChip = this.mapchips_[chipIndex];
                    extChip.hideID_ = -1;
                    if (extChip.building_ != null)
                    {
                        extChip.building_.Dispose();
                    }
                    extChip.building_ = null;
                    extChip.groundID_ = ChipModel.EMPTY_FLOOR_ID;
                }
                Map currentMap = (Map) apdat_.player_.GetCurrentMap();
                // Widening the map can change where each entrance may legally stand, so every
                // entrance is checked against the positions GetEntranceBuildPos now allows for its
                // model and direction.
                for (int i = 0; i < currentMap.entrance_.Count; i++)
                {
                    Building entrance = currentMap.entrance_[i];
                    List<MapChip> entranceBuildPos = currentMap.GetEntranceBuildPos(entrance.GetModel(), entrance.dir_);
                    if (!entranceBuildPos.Contains(entrance.parent_))
                    {
                        int ax = entrance.parent_.ax_;
                        int ay = entrance.parent_.ay_;
                        MapChip target = null;
                        int posIndex = 0;
                        // Prefers a free legal position in the same column (ax_) as the old
                        // entrance.
                        while (posIndex < entranceBuildPos.Count)
                        {
                            MapChip candidate = entranceBuildPos[posIndex];
                            if ((candidate.building_ == null) && (candidate.ax_ == ax))
                            {
                                target = candidate;
                                break;
                            }
                            posIndex++;
                        }
                        // The model id and direction are read before DestructChip removes the old
                        // entrance, because they are needed to rebuild it.
                        int id = entrance.GetModel().id_;
                        int dir = entrance.dir_;
                        MyFormBase.apdat_.frmGame_.DestructChip(entrance.parent_, false, true, false);
                        if (target != null)
                        {
                            List<MapChip> area = currentMap.BuildArea(entrance.GetModel(), target.ax_, target.ay_, (sbyte) dir);
                            for (int j = 0; j < area.Count; j++)
                            {
                                MapChip areaChip = area[j];
                                // Clears destructible buildings inside the footprint at the target
                                // position. Their models get Add(1) when noNumLimit_ is 1, and the
                                // building is disposed so that the entrance can be built there.
                                if (((areaChip != null) && areaChip.IsDestruct(false)) && (areaChip.building_ is Building))
                                {
                                    Building building = (Building) areaChip.building_;
                                    ChipModel model = building.GetModel();
                                    if (model.noNumLimit_ == 1)
                                    {
                                        model.Add(1);
                                    }
                                    areaChip.building_.Dispose();
                                    areaChip.building_ = null;
                                }
                            }
                            target.Build(id, 1, (sbyte) dir, 0, -1, false);
                        }
                        else
                        {
                            // With no free position in the same column, the entrance goes to the
                            // first free legal position. If none is free, it is not rebuilt.
                            for (int k = 0; k < entranceBuildPos.Count; k++)
                            {
                                MapChip freeChip = entranceBuildPos[k];
                                if (freeChip.building_ == null)
                                {
                                    freeChip.Build(id, 1, (sbyte) dir, 0, -1, false);
                                    break;
                                }
                            }
                        }
                    }
                }
                // Map info is refreshed once, after all chips and entrances have changed.
                MyFormBase.apdat_.player_.UpdataMapInfo(null, true);
                return true;
            }
            // Plays sound effect 26 once, at frame 0, then runs the effect until it reaches
            // GetEffectMaxFrame(0) frames. Meanwhile DrawHotelExtension draws the effect on every
            // cleared chip.
            if (this.processStep_ == 3)
            {
                if (this.frame_ == 0)
                {
                    MyFormBase.apdat_.PlaySe(26);
                }

                this.frame_++;
                if ((MyFormBase.apdat_.GetEffectMaxFrame(0) - 1) >= this.frame_)
                {
                    return true;
                }
                this.frame_ = 0;
                this.processStep_ = 0;
                // Only one connected region is cleared per pass. If other chips with the same ID
                // remain, step 0 runs again for the next region, fade included.
                this.mapchips_ = this.GetExtensionChips((Map) apdat_.player_.GetCurrentMap(), this.value1_);
                if (this.mapchips_.Count > 0)
                {
                    return true;
                }
                // All regions are gone, so the hidden area is flagged with open_ = 0 and the form
                // closes.
                MyFormBase.apdat_.hideArea_[this.value1_].open_ = 0;
                return this.Pop();
            }

            return true;
        }

        /// <summary>
        /// Draws the overlay for ProHotelExtension. The fade uses frame_ out of 10 in steps 0 and
        /// 1, and the reveal effect appears in step 3.
        /// </summary>
        private void DrawHotelExtension(Graphics g)
        {
            if ((this.processStep_ == 0) || (this.processStep_ == 1))
            {
                ext.util.Lib.FillFade(g, this.frame_, 10);
            }
            if (this.processStep_ == 3)
            {
                // Converts map cell centres to screen space: view origin minus camera offset.
                int x = MapFormBase.VIEW_X - MyFormBase.apdat_.frmGame_.camX_;
                int y = MapFormBase.VIEW_Y - MyFormBase.apdat_.frmGame_.camY_;
                for (int i = 0; i < this.mapchips_.Count; i++)
                {
                    int[] cellCenter = this.mapchips_[i].GetCellCenter();
                    MyFormBase.apdat_.DrawEffect(g, cellCenter[0] + x, cellCenter[1] + y, 0, this.frame_);
                }
            }
        }


        /// <summary>
        /// Builds form kind 0x22 for the given customer. The draw code reads human_ and its model.
        /// </summary>
        public static SubForm CreateCustomerDetail(HumanCustomer h)
        {
            SubForm form = new SubForm(0x22);
            form.human_ = h;
            return form;
        }

        private void InitCustomerDetail()
        {
        }

        /// <summary>
        /// Scroll input drives the form each frame. Because of the short-circuit, Pop is called
        /// only when soft label 3 is pushed; otherwise the form stays open.
        /// </summary>
        private bool ProCustomerDetail()
        {
            this.ScrollControl(2, 1);
            return (!MyFormBase.apdat_.IsPushSoftLabel(3) || this.Pop());
        }

        private void DrawCustomerDetail(Graphics g)
        {
            this._DrawCustomerDetail(g, 1, 1);
        }

        /// <summary>
        /// Draws one of two pages, chosen by select_. Page 0 shows the customer's stats, and any
        /// other value lists rented equipment. value1_ is the highlighted row: 0–1 are skill
        /// params, 2–5 are money, stamina, hunger and water, 6–7 are the interest and satisfaction
        /// meters, and 8 is the portrait. The highlighted row picks the explanation text at the
        /// bottom.
        /// </summary>
        private void _DrawCustomerDetail(Graphics g, int page = 1, int pageMax = 1)
        {
            Customer model = this.human_.GetModel ();
            this.DrawWindow(g, 0xe0, 0xad, 0, MyFormBase.WINDOW_OFFSET_Y, LT("お客情報"), page, pageMax);
            int[] info = MyFormBase.apdat_.DrawBox(g, 10, 0x18, 0xcb, 0x83, false);
            MyFormBase.apdat_.resWindow_.DrawSeb(g, 11f, 25f, 0x15);
            g.SetColor(AppData.COLOR_FONT_BLACK);
            if (this.select_ == 0)
            {
                g.DrawString(model.name_, info[0] + 12, 28f, 1);
                g.DrawString2(Map.ELEVATION_LIST[this.human_.GetClassLevel()], (info[0] + info[2]) - 12, 28f, 4);
            }
            else
            {
                g.DrawString(LT("レンタルしている装備品"), 112f, 28f, 2);
            }
            if (pageMax == 1)
            {
                // The scroll bar is drawn only when the caller passes a single page.
                DrawScroll(g, 0xd9, 0x18, 0x83, 2, 1, 0x20000, 0x40000);
            }
            if (this.select_ == 0)
            {
                MyFormBase.apdat_.resWindow_.DrawSeb(g, 18f, 43f, 0x24, model.gender_);
                model.DrawBody(g, 58f, 72f, 11, 0, 1, -1, null, null, -1, 0, null);
                // The portrait area is touch target 8. The Drug argument encodes 0xe0000 | 8 and
                // passes 0 when it is already selected, 1 otherwise, which is the same pattern the
                // rows below use.
                this.AddTouch(g, 0x12, 0x2b, 80, 30, MyFormBase.Drug(0xe0008, (sbyte) ((this.value1_ != 8) ? 1 : 0), 1));
                if (this.value1_ == 8)
                {
                    MyFormBase.apdat_.resWindow_.DrawSeb(g, 18f, 58f, 0x43);
                }
                int[] paramSelect = new int[] { 0, 1 };
                for (int i = 0; i < 2; i++)
                {
                    int px = 14;
                    int py = 0x4e + (i * 0x11);
                    // Row 0 shows param 1 and row 1 shows param 2, at y 78 and 95. Param 0 is not
                    // listed here.
                    int param = (i != 0) ? 2 : 1;
                    string str = data.Ski.PARAM_LIST[param];
                    data.Customer.DrawParamIcon(g, param, (px - 3) + 6, py - 1);
                    g.SetColor(AppData.COLOR_FONT_BLACK);
                    g.PushFont(10);
                    g.DrawString(str, (px + 0x10) + 6, py);
                    g.PopFont();
                    MyFormBase.apdat_.DrawNumImage(g, 15, this.human_.GetParam(param), 98f, py, 0, 4, null, 1f);
                    this.AddTouch(g, (px + 4) - 2, py - 2, 0x54, 0x10, MyFormBase.Drug(0xe0000 | paramSelect[i], (sbyte) ((this.value1_ != paramSelect[i]) ? 1 : 0), 1));
                    if (this.value1_ == paramSelect[i])
                    {
                        MyFormBase.apdat_.resWindow_.DrawSeb(g, px - 12, py, 0x43);
                    }
                }
                int[] stateSelect = new int[] { 2, 3, 4, 5 };
                for (int j = 0; j < 4; j++)
                {
                    int icon = 3;
                    string text = string.Empty;
                    if (j == 0)
                    {
                        icon = 3;
                        text = LT("所持金");
                    }
                    else if (j == 1)
                    {
                        icon = 5;
                        text = LT("体力");
                    }
                    else if (j == 2)
                    {
                        icon = 11;
                        text = LT("空腹");
                    }
                    else if (j == 3)
                    {
                        icon = 12;
                        text = LT("水分");
                    }
                    int sx = 110;
                    // The state rows are 17 px apart starting one row up: sy = 61 + 17j − 17 gives
                    // y 44, 61, 78 and 95 for money, stamina, hunger and water.
                    int sy = 0x3d + (j * 0x11) - 0x11;
                    MyFormBase.apdat_.DrawStateIcon(g, sx - 3, sy - 1, icon);
                    g.SetColor(AppData.COLOR_FONT_BLACK);
                    g.PushFont(10);
                    g.DrawString(text, (sx + 0x10) - 2, (sy + 2) - 1);
                    g.PopFont();
                    if (icon == 3)
                    {
                        ext.util.Lib.DrawMoney(g, this.human_.money_, (sx + 0x10) + 0x44 + 12, sy + 1, 4, 1);
                    }
                    else if (icon == 5)
                    {
                        // Stamina and its maximum are both scaled down by 250 before drawing. For
                        // example, 5000 shows as 20.
                        int physical = this.human_.physical_ / 250;
                        int physicalMax = this.human_.GetPhysicalMax() / 250;
                        int nx = ((sx + 50) + 0x17) - 6;
                        int ny = sy + 1;
                        MyFormBase.apdat_.resCom_.DrawSeb(g, nx, ny, 15, 0x10);
                        MyFormBase.apdat_.DrawNumImage(g, 15, physical + 100, nx, ny, 0, 4, null, 1f);
                        MyFormBase.apdat_.DrawNumImage(g, 15, physicalMax + 100, nx + 6, ny, 0, 1, null, 1f);
                    }
                    else if (icon == 11)
                    {
                        ext.util.Lib.DrawMater(g, 0x2c, ((sx + 0x10) + 2) + 4 + 0x16 + 6, sy + 1, this.human_.GetHungryRatio(), null);
                    }
                    else if (icon == 12)
                    {
                        ext.util.Lib.DrawMater(g, 0x2c, ((sx + 0x10) + 2) + 4 + 0x16 + 6, sy + 1, this.human_.GetWaterRatio(), null);
                    }
                    this.AddTouch(g, sx - 1, sy - 2, 0x66, 0x10, MyFormBase.Drug(0xe0000 | stateSelect[j], (sbyte) ((this.value1_ != stateSelect[j]) ? 1 : 0), 1));
                    if (this.value1_ == stateSelect[j])
                    {
                        MyFormBase.apdat_.resWindow_.DrawSeb(g, (sx - 12) - 1, sy, 0x43);
                    }
                }
                int[] ratioSelect = new int[] { 6, 7 };
                for (int k = 0; k < 2; k++)
                {
                    int rx = 0x10;
                    // Meter rows sit at y 116 and 137. k = 0 is the blue interest meter and k = 1
                    // is the orange satisfaction meter.
                    int ry = 0x70 + (k * 0x15) + 4;
                    g.PushFont(10);
                    g.SetColor(AppData.COLOR_FONT_BLACK);
                    g.DrawString((k != 0) ? LT("満足") : LT("ｽｷｰ興味"), rx, ry);
                    g.PopFont();
                    int ratio = (k != 0) ? model.GetSatisfactionRatio() : model.GetInterestRatio();
                    int color = (k != 0) ? Graphics.GetColorOfRGB(0xff, 0x7e, 0) : Graphics.GetColorOfRGB(0, 0x7e, 0xff);
                    data.Customer.DrawMater(g, (rx + 0x18) + 0x18, ry, ratio, 0x8e, color, true);
                    this.AddTouch(g, rx - 1 - 2, ry - 2, 0xc4, 0x10, MyFormBase.Drug(0xe0000 | ratioSelect[k], (sbyte) ((this.value1_ != ratioSelect[k]) ? 1 : 0), 1));
                    if (this.value1_ == ratioSelect[k])
                    {
                        MyFormBase.apdat_.resWindow_.DrawSeb(g, ((rx - 12) - 1) - 2, ry, 0x43);
                    }
                }
                g.SetColor(AppData.COLOR_FONT_BLACK);
                // Explanations are indexed by the highlighted row, so value1_ must be a valid
                // index into CUSTOMER_PARAM_EXP_LIST. Row 8 replaces it with the customer's own
                // explain_ text.
                string explain = CUSTOMER_PARAM_EXP_LIST[this.value1_];
                if (this.value1_ == 8)
                {
                    explain = model.explain_;
                }
                g.DrawString2(explain, 112f, 158f, 2);
            }
            else
            {
                for (int i = 0; i < data.Customer.EQUIP_LIST.Length; i++)
                {
                    data.Ski ski = null;
                    // Equipment is looked up only when wearEquip_ is 0. Otherwise every slot shows
                    // dashes.
                    if (this.human_.wearEquip_ == 0)
                    {
                        int idx;
                        if (i == 0)
                        {
                            // Slot 0 shows the first entry in STYLE_LIST that the customer has
                            // equipped. A negative equip_ index means the slot is empty.
                            int j = 0;
                            while (j < data.Ski.STYLE_LIST.Length)
                            {
                                idx = this.human_.equip_[data.Ski.STYLE_LIST[j]];
                                if (idx >= 0)
                                {
                                    ski = MyFormBase.apdat_.skiList_[idx];
                                    break;
                                }
                                j++;
                            }
                        }
                        else
                        {
                            idx = this.human_.equip_[model.GetEquipType(i)];
                            if (0 <= idx)
                            {
                                ski = MyFormBase.apdat_.skiList_[idx];
                            }
                        }
                    }
                    int x = 0x1c;
                    int y = 0x2b + (i * 0x16) + 4;
                    g.SetColor(AppData.COLOR_FONT_BLACK);
                    g.DrawString(data.Customer.EQUIP_LIST[i], x + 12, y, 2);
                    if (ski != null)
                    {
                        ski.DrawIcon(g, (x + 30) + 2, y - 4);
                        g.DrawString(ski.name_, (x + 30) + 30, y);
                    }
                    else
                    {
                        g.DrawString("------", (x + 30) + 30, y);
                    }
                }
                g.SetColor(AppData.COLOR_FONT_BLACK);
                // The equipment page footer names the rental shop chip model.
                g.DrawString(LT("<0>の品揃えで変化", MyFormBase.apdat_.chipModelList_[ChipModel.RENTAL_SHOP_ID].name_), 112f, 158f, 2);
            }
            // Draws the empty bottom bar background, then re-pushes the same origin to draw the
            // level strip on top of it.
            this.DrawUnderBarText(g, string.Empty, null);
            g.PushOrigin(MyFormBase.view_.GetSideSoftWidth(false), MyFormBase.view_.GetGameHeight() - 0x1a, false);
            int width = MyFormBase.view_.GetGameWidth() - (MyFormBase.view_.GetSideSoftWidth(false) * 2);
            // Lays the param entries 60 px apart, centred on a 170 px span inside the bar width.
            int startX = (width - 170) / 2;
            int baseY = -2;
            for (int l = 0; l < data.Ski.PARAM_LIST.Length; l++)
            {
                int bx = startX + (l * 60);
                int by = (baseY + 2) + 4;
                data.Customer.DrawParamIcon(g, l, bx, by);
                MyFormBase.apdat_.resCom_.DrawSeb(g, bx + 0x10, by + 4, 0x49);
                // Skills at max level get a marker image instead of a number.
                if (model.lvo_[l].IsLvMax())
                {
                    MyFormBase.apdat_.resCom_.DrawSeb(g, (bx + 0x10) + 0x10, (by + 2) + 4, 0x4a);
                }
                else
                {
                    MyFormBase.apdat_.DrawNumImage(g, 15, model.lvo_[l].lv_, (((bx + 0x10) + 0x10) + 12) + 4, by + 2, 0, 4, null, 1f);
                }
                int barX = bx + 2;
                int barY = (by + 0x10) - 2;
                int barW = 0x2d;
                int barH = 3;
                g.SetColor(0, 0, 0);
                g.FillRect(barX, barY, barW, barH);
                // The experience bar is 45 px wide and filled in proportion to the percent
                // returned. For example, 50% gives 45 × 50 / 100 = 22 px; integer division drops
                // the fraction, and nothing is filled at 0.
                int fill = (barW * model.lvo_[l].GetNextExpRatio()) / 100;
                if (0 < fill)
                {
                    g.SetColor(0, 0xff, 0);
                    g.FillRect(barX, barY, fill, barH);
                }
            }
            g.PopOrigin();
        }

        /// <summary>
        /// Draws the bottom bar across the game width minus the side soft areas on both sides, 26
        /// px above the bottom. One text is centred; with text2, text is left-aligned and text2
        /// right-aligned, each 12 px from its edge.
        /// </summary>
        private void DrawUnderBarText(Graphics g, string text, string text2 = null)
        {
            g.PushOrigin(MyFormBase.view_.GetSideSoftWidth(false), MyFormBase.view_.GetGameHeight() - 0x1a, false);
            int w = MyFormBase.view_.GetGameWidth() - (MyFormBase.view_.GetSideSoftWidth(false) * 2);
            ext.util.Lib.DrawWide(g, MyFormBase.apdat_.resGame_, 14, 0, 0, w);
            g.SetColor(AppData.COLOR_FONT_BLACK);
            if (text2 == null)
            {
                g.DrawString(text, w / 2, 13f, 0x22);
            }
            else
            {
                g.DrawString(text, 12f, 13f, 0x21);
                g.DrawString(text2, w - 12, 13f, 0x24);
            }
            g.PopOrigin();
        }
        /// <summary>
        /// Builds form kind 0x23 from event message 2. Its text has arg substituted into it, and
        /// arg must be non-null because its Length is read. An empty arg is replaced by the first
        /// customer's name when the list is non-empty.
        /// </summary>
        public static SubForm CreateFindCustoemr(List<Customer> list, string arg)
        {
            SubForm form = new SubForm(0x23);
            AppData instance = AppData.GetInstance();
            form.evMessage_ = instance.evMessageList_[2];
            form.findCustomer_ = list;
            if ((arg.Length <= 0) && (0 < list.Count))
            {
                arg = list[0].name_;
            }
            form.eventText_ = instance.Replace(form.evMessage_.text_, arg);
            return form;
        }

        private void InitFindCustoemr()
        {
            // The event message's resource supplies the sprite animation (seb[0]) and images (img)
            // that the draw code uses.
            this.resEvent_ = this.evMessage_.GetResource();
        }

        /// <summary>
        /// Advances the event animation by one frame per call. value1_ becomes 0 when the current
        /// frame has a sprite whose second field is −99, or when the last frame is reached, where
        /// frame_ is held. The confirm key closes the form only after that.
        /// </summary>
        private bool ProFindCustoemr()
        {
            if (this.frame_ == 0)
            {
                MyFormBase.apdat_.PlayJingle(this.evMessage_.GetJingleSe());
            }
            if (this.resEvent_.seb[0].GetSprite(this.frame_, 0)[1] == -99)
            {
                this.value1_ = 0;
            }
            this.frame_++;
            if ((this.resEvent_.seb[0].GetMaxFrame() - 1) < this.frame_)
            {
                this.frame_ = this.resEvent_.seb[0].GetMaxFrame() - 1;
                this.value1_ = 0;
            }
            // Stays open while value1_ is non-zero or no confirm pulse arrived. Otherwise it
            // returns the result of Pop.
            return ((this.value1_ != 0) || !this.canvas_.CheckKeyPulse(0x100000) || this.Pop());
        }

        private void DrawFindCustoemr(Graphics g)
        {
            int w = 0xe0;
            int h = 0xad;
            this.DrawWindow(g, w, h, 0, MyFormBase.WINDOW_OFFSET_Y, LT("イベント"));

            // Clips drawing to the rectangle of sprite 1 in frame 0 (size in fields 4–5, offset in
            // 6–7 relative to the origin at 22, 23).
            int[] sprite = this.resEvent_.seb[0].GetSprite(0, 1);
            g.SetClip(0x16 + sprite[6], 0x17 + sprite[7], sprite[4], sprite[5]);
            foreach (int[] current in this.resEvent_.seb[0].GetSprites(this.frame_))
            {
                sprite = current;
                // Field 1 of each sprite picks what to draw. Negative kinds are skipped, 0, 1 and
                // 6 draw resource images, 2 and 3 draw each found customer's head and body, 4
                // draws a speech balloon, and 5 draws the Hisyo jump image.
                int kind = sprite[1];
                Image image = null;
                if (kind < 0)
                {
                    continue;
                }
                if (kind == 0)
                {
                    image = this.resEvent_.img[0];
                }
                else if (kind == 1)
                {
                    image = this.resEvent_.img[1];
                }
                else
                {
                    if (kind == 2)
                    {
                        // Customers are spaced 20 px apart and the last one lands on the base x.
                        // For three customers, offset is 40 and x is −18, 2 and 22, before the
                        // head offset is added.
                        int offset = 20 * (this.findCustomer_.Count - 1);
                        for (int i = 0; i < this.findCustomer_.Count; i++)
                        {
                            Customer customer = this.findCustomer_[i];
                            int headX = 0;
                            int headY = 0;
                            customer.GetHeadOffset(ref headX, ref headY, sprite[2], sprite[4], sprite[8]);
                            ext.util.Lib.DrawSprite(g, MyFormBase.apdat_.resHead_.img[customer.imgHead_], sprite, (0x16 - offset) + (20 * i) + headX, 0x17 + headY, 1f);
                        }
                        continue;
                    }
                    if (kind == 3)
                    {
                        int offset = 20 * (this.findCustomer_.Count - 1);
                        for (int i = 0; i < this.findCustomer_.Count; i++)
                        {
                            Customer customer = this.findCustomer_[i];
                            ext.util.Lib.DrawSprite(g, MyFormBase.apdat_.resBody_.img[customer.GetBodyImgID()], sprite, (0x16 - offset) + (20 * i), 23f, 1f);
                        }
                        continue;
                    }
                    if (kind == 4)
                    {
                        // The balloon is drawn only for sprites whose size is exactly 5 × 5. It is
                        // anchored at the sprite's horizontal centre and bottom edge.
                        if ((sprite[4] != 5) || (sprite[5] != 5))
                        {
                            continue;
                        }
                        g.SetColor(20, 20, 0xff);
                        BalloonData.DrawFukidashi(g, 0x77, (0x16 + sprite[6]) + (sprite[4] / 2), 0x17 + (sprite[7] + sprite[5]), false);
                        continue;
                    }
                    if (kind == 5)
                    {
                        image = Hisyo.GetHisyo().GetJumpImg();
                    }
                    else if (kind == 6)
                    {
                        image = this.resEvent_.img[6];
                    }
                }
                if (image != null)
                {
                    ext.util.Lib.DrawSprite(g, image, sprite, 22f, 23f, 1f);
                }
            }
            g.ClearClip();
            MyFormBase.apdat_.DrawBox(g, 7, 0x6a, 0xd1, 0x3f, false);
            // The text box reveals 3 px per frame. For example, frame 10 shows 30 px. The box
            // opens fully at 63 px, or at once when value1_ is already 0, and then registers touch
            // 4.
            int textHeight = this.frame_ * 3;
            if ((0x3f < textHeight) || (this.value1_ == 0))
            {
                textHeight = 0x3f;
                surface.GameView.AddTouch(4);
            }
            
            g.SetClip(7f, 106f, 209f, textHeight);
            TextLayout.Draw(g, this.eventText_, 7f, 106f, 209f, 63f, AppData.COLOR_FONT_BLACK, 5, 0x22);
            MyFormBase.apdat_.resCom_.DrawSeb(g, 206f, 161f, 12);
            g.ClearClip();
            
        }

        /// <summary>
        /// Builds form kind 0x24 for a chip. InitLiftInfo casts the chip's building to
        /// LiftSet.Node.
        /// </summary>
        public static SubForm CreateLiftInfo(MapChip chip)
        {
            SubForm form = new SubForm(0x24);
            form.chip_ = chip;
            return form;
        }

        private void InitLiftInfo()
        {
            // list_ collects the lift models with find_ equal to 0, except the model of the
            // current lift set. These are the choices for a model change.
            this.list_ = new List<object>();
            this.liftSet_ = ((LiftSet.Node) this.chip_.building_).liftSet_;
            this.value1_ = 0;
            for (int i = 0; i < MyFormBase.apdat_.liftModelList_.Length; i++)
            {
                LiftModel item = MyFormBase.apdat_.liftModelList_[i];
                if (item.find_ == 0)
                {
                    if ((this.chip_.building_ is LiftSet.Node) && (this.liftSet_.GetModel() == item))
                    {
                        continue;
                    }
                    this.list_.Add(item);
                }
            }
        }

        /// <summary>
        /// The cost of a change is the new model's buildCost_ times the number of nodes in the
        /// current set. For example, 500 × 4 nodes = 2000. value1_ must index into list_.
        /// </summary>
        private long GetChangeLiftCost()
        {
            return (((LiftModel) this.list_[this.value1_]).buildCost_ * this.liftSet_.node_.Count);
        }

        /// <summary>
        /// Step 0 adjusts the lift speed and can enter model selection. Step 1 chooses a new model,
        /// confirms it through a yes/no dialog and rebuilds the lift with that model.
        /// </summary>
        private bool ProLiftInfo()
        {
            if (this.processStep_ == 0)
            {
                LiftSet.Node node = (LiftSet.Node) this.chip_.building_;
                LiftSet liftSet = node.liftSet_;
                if (this.canvas_.CheckKeyRepeat(0x10000))
                {
                    // The speed level wraps around. Adding SPEED_LIST.Length keeps the value
                    // non-negative, so with 3 levels, level 0 minus one becomes 2.
                    liftSet.speedLevel_ = ((liftSet.speedLevel_ - 1) + LiftSet.SPEED_LIST.Length) % LiftSet.SPEED_LIST.Length;
                }
                if (this.canvas_.CheckKeyRepeat(0x40000))
                {
                    liftSet.speedLevel_ = ((liftSet.speedLevel_ + 1) + LiftSet.SPEED_LIST.Length) % LiftSet.SPEED_LIST.Length;
                }
                // Selection opens only when there is at least one other model. This also keeps
                // list_.Count non-zero for the modulo arithmetic in step 1.
                if ((0 < this.list_.Count) && this.canvas_.CheckKeyPulse(0x100000))
                {
                    this.value1_ = 0;
                    this.processStep_ = 1;
                }
                else if (MyFormBase.apdat_.IsPushSoftLabel(3))
                {
                    return this.Pop();
                }
                return true;
            }
            if (this.processStep_ == 1)
            {
                // A stored dialog means the form has just returned from the confirmation. It is
                // cleared so that its result is handled once, and result 0 (the first button)
                // carries out the change.
                if (this.dialog_ != null)
                {
                    int result = this.dialog_.result_;
                    this.dialog_ = null;
                    if (result == 0)
                    {
                        MyFormBase.apdat_.player_.AddMoney(2, -this.GetChangeLiftCost());
                        LiftSet set = new LiftSet((Map) MyFormBase.apdat_.player_.GetCurrentMap());
                        set.modelID_ = ((LiftModel) this.list_[this.value1_]).id_;
                        // Each node is copied into the new set before DestructChip runs on the old
                        // set's parent. The copies are then attached to their parent chips and
                        // given the current map area.
                        for (int nodeIndex = 0; nodeIndex < this.liftSet_.node_.Count; nodeIndex++)
                        {
                            set.node_.Add(this.liftSet_.node_[nodeIndex].GetCopy(set));
                        }
                        MyFormBase.apdat_.frmGame_.DestructChip(this.liftSet_.parent_, false, false, false);
                        Map currentMap = (Map) MyFormBase.apdat_.player_.GetCurrentMap();
                        for (int i = 0; i < set.node_.Count; i++)
                        {
                            LiftSet.Node copiedNode = set.node_[i];
                            copiedNode.parent_.building_ = copiedNode;
                            copiedNode.parent_.building_.SetArea(currentMap);
                        }
                        // The new set's route and shaft head are rebuilt from the reattached nodes
                        // before it joins the map's lift list.
                        set.UpdateLiftRoot();
                        set.AdjustShaftHead();
                        currentMap.liftSet_.Add(set);
                        MyFormBase.apdat_.player_.UpdataMapInfo(null, true);
                        return this.Pop();
                    }
                }
                if (this.canvas_.CheckKeyRepeat(0x10000))
                {
                    this.value1_ = ((this.value1_ - 1) + this.list_.Count) % this.list_.Count;
                }
                if (this.canvas_.CheckKeyRepeat(0x40000))
                {
                    this.value1_ = ((this.value1_ + 1) + this.list_.Count) % this.list_.Count;
                }
                if (this.canvas_.CheckKeyPulse(0x100000))
                {
                    long changeLiftCost = this.GetChangeLiftCost();
                    // If the player cannot afford the change, a low-money dialog is shown instead
                    // of the confirmation.
                    if (MyFormBase.apdat_.player_.GetMoney() < changeLiftCost)
                    {
                        return this.Push(Player.CreateLowMoneyDialog(0));
                    }
                    string message = LT("<0>を<br><1>に<br>変更しますか");
                    // The message placeholders are filled from a tab-separated pair: the current
                    // model name, then the chosen model name.
                    message = StringUtil.Replace(message, this.liftSet_.GetModel().name_ + "\t" + ((LiftModel) this.list_[this.value1_]).name_);
                    this.dialog_ = MakeDialog(message, BUTTONSTR_HAI_IIE);
                    return this.Push(this.dialog_);
                }
                // Soft label 3 returns to step 0 and keeps the form open.
                if (MyFormBase.apdat_.IsPushSoftLabel(3))
                {
                    this.processStep_ = 0;
                    return true;
                }
            }
            return true;
        }
    }
}
