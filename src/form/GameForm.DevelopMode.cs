/*
 * Drives the map editing modes of the game form: finding land that can be developed, building and
 * editing lifts, previewing and placing buildings, laying roads over a dragged rectangle,
 * demolishing, taking a screenshot, and drawing the map each frame. Mode entry methods call
 * ChangeState and fill shared fields such as developArea_, editLift_, liftModel_ and
 * buildRoadStartX_/Y_, which the preview helpers read later. GetBuildFrameInfo and GetDestructRect
 * return shared scratch arrays, so a caller must copy a result before the next call. BuildChip and
 * DestructChip change the map and then call ResetOffscreen. RenderScreen re-renders the static
 * layer while resetOffscreen_ is set, and StaticRender clears that flag.
 */
using System;
using System.Collections.Generic;

using bririlin.common;
using bririlin.unity.form;
using bririlin.unity.ui;
using bririlin.unity.util;
using bririlin.unity.graphics;

using data;
using game;
using game.map;


using ext.util;

namespace form {

    public partial class GameForm : MapFormBase {

        /// <summary>
        /// Keeps each chip in the map's develop data that passes both CheckDevelop and the player's
        /// WorkerCheck. If any remain, it enters state 6, stores them in developArea_ and steers
        /// toward the one closest to the drag position. Otherwise it only shows a popup and leaves
        /// the state unchanged.
        /// </summary>
        public void DevelopMode() {
            List<MapChip> developArea = new List<MapChip>();
            Map map = (Map)GetCurrentMap();
            // 土地
            for ( int i = 0 ; i < map.developData_.Count ; i++ ) {
                Map.DevelopData dd = map.developData_[i];
                // Develop data holds grid indices, and mapchips_ is indexed row first, so ay_
                // comes before ax_.
                MapChip chip = map.mapchips_[dd.ay_][dd.ax_];
                if ( !map.CheckDevelop( chip ) ) {
                    continue;
                }
                if ( !apdat_.player_.WorkerCheck( chip ) ) {
                    continue;
                }
                developArea.Add( chip );
            }

            // 開拓エリアが複数ある場合はプレイヤーに近い方に移動する
            if ( 0 < developArea.Count ) {
                ChangeState( 6 );
                developArea_ = developArea;

                // Distances are compared squared, which avoids a square root and keeps the same
                // order. For example, a chip 3 right and 4 down of the drag point scores 25. On a
                // tie the earlier index wins because the test is strictly less than.
                int min = int.MaxValue;
                int min_i = 0;
                int[] drug_pos = GetDrugPos();

                for ( int i = 0 ; i < developArea_.Count ; i++ ) {
                    MapChip chip = developArea_[i];
                    int ox = chip.x_ - drug_pos[0];
                    int oy = chip.y_ - drug_pos[1];
                    int d = ox*ox+oy*oy;
                    if ( d < min ) {
                        min = d;
                        min_i = i;
                    }
                }

                // The target point is offset from the chip's pixel position by one STEP_X across
                // and two STEP_Y down.
                int dx = developArea_[min_i].x_ + Map.STEP_X;
                int dy = developArea_[min_i].y_ + Map.STEP_Y * 2;
                // While event 44's CheckEvent is false, the target is queued as a command for
                // event 44. After that the camera simply moves there.
                if ( !apdat_.eventList_[44].CheckEvent() ) {
                    AddCommandToObject( new int[] {dx, dy}, 44);
                } else {
                    AddCommandCamera( dx, dy, 5, true);
                }
            }
            else {
                apdat_.RemoveAllPopup();
                apdat_.AddPopup( LT( "開拓できる場所がありません" ), null );
            }
        }

        /// <summary>
        /// Starts a new lift in state 7 with an empty LiftSet that carries only the model id. A
        /// liftOldLength_ of -1 and a null liftEdit_ set it apart from EditLiftMode, which fills
        /// both.
        /// </summary>
        public void BuildLiftMode( LiftModel model ) {
            ChangeState( 7 );

            editLift_ = new LiftSet( null );
            liftReverse_ = false;
            liftEnd_ = false;
            liftModel_ = model;
            editLift_.modelID_ = model.id_;
            apdat_.player_.UpdataMapInfo( new Player.BuildLiftInfo( editLift_, liftReverse_, liftEnd_ ), false );

            liftOldLength_ = -1;
            liftEdit_ = null;
        }

        /// <summary>
        /// Re-enters lift building on an existing line. It works on the GetCopy result of each
        /// node, parented to editLift_, rather than on ls.node_ itself, and keeps ls in liftEdit_.
        /// </summary>
        public void EditLiftMode( LiftSet.Node node ) {
            ChangeState( 7 );

            LiftSet ls = node.liftSet_;
            Map map = (Map)GetCurrentMap();

            editLift_ = new LiftSet( null );
            editLift_.id_ = ls.id_;
            liftModel_ = ls.GetModel();
            editLift_.modelID_ = liftModel_.id_;
            for ( int i = 0 ; i < ls.node_.Count ; i++ ) {
                editLift_.node_.Add( ls.node_[i].GetCopy( editLift_ ) );
            }

            // Needs ls to have at least one node, or indexing Count - 1 fails. The last node is
            // removed from the working line, and liftOldLength_ records what is left: a 5-node
            // line leaves 4. The camera moves to the cell center of the removed node.
            LiftSet.Node lastNode = editLift_.node_[editLift_.node_.Count - 1];
            editLift_.node_.RemoveAt( editLift_.node_.Count-1 );
            liftEnd_ = false;
            liftReverse_ = false;
            liftOldLength_ = editLift_.node_.Count;
            liftEdit_ = ls;

            int[] pos = map.GetCellCenter( lastNode.ax_, lastNode.ay_ );
            Push(SubForm.CreateMoveCamera(pos[0], pos[1], 10));
            apdat_.player_.UpdataMapInfo( new Player.BuildLiftInfo( editLift_, liftReverse_, liftEnd_ ), false );
        }

        /// <summary>
        /// Returns the preview frame as {model id, ax, ay, width, height} for the cursor chip. It
        /// returns null when there is no cursor chip, when the state is not 1, 2, 4 or 7, or when
        /// no model applies. The result is the shared GetBuildChipInfoTmp_ buffer and is
        /// overwritten by the next call.
        /// </summary>
        private int[] GetBuildFrameInfo() {
            MapChip chip = (MapChip)GetCursorChip();
            if ( chip == null ) {
                return null;
            }
            if ( state_ != 1 && state_ != 4 && state_ != 7 && state_ != 2 ) {
                return null;
            }

            // Chipモデル
            ChipModel model = null;
            int ax = chip.ax_;
            int ay = chip.ay_;
            int width = 1;
            int height = 1;

            // An even rotation swaps width and height below, so a 2x3 model at rotation 0 or 2
            // previews as 3 wide and 2 high.
            bool evenRotate = buildRotate_ % 2 == 0;

            if (state_ == 1) {
                model = apdat_.chipModelList_[buildNo_];
                if (model.IsGridBuildModel()) {
                    // Grid-build models snap to a 3x3 block and then move to that block's third
                    // cell. For example, ax 7 becomes 6 and then 8.
                    ax = ax / 3 * 3;
                    ay = ay / 3 * 3;
                    ax += 2;
                    ay += 2;
                }
            } else if (state_ == 4) {
                // With a replacement model chosen, its footprint is previewed like a new build.
                // Otherwise, if the chip can be replaced, the existing building's id, parent
                // anchor and size are returned unrotated.
                if (replaceModel_ != null) {
                    model = replaceModel_;
                    if (model.IsGridBuildModel()) {
                        ax = ax / 3 * 3;
                        ay = ay / 3 * 3;
                        ax += 2;
                        ay += 2;
                    }
                } else if (CheckReplace(chip)) {
                    BuildBase build = chip.building_;
                    GetBuildChipInfoTmp_[0] = build.GetModel().id_;
                    GetBuildChipInfoTmp_[1] = build.parent_.ax_;
                    GetBuildChipInfoTmp_[2] = build.parent_.ay_;
                    GetBuildChipInfoTmp_[3] = build.width_;
                    GetBuildChipInfoTmp_[4] = build.height_;

                    return GetBuildChipInfoTmp_;
                }
            } else if (state_ == 7) {
                // Lift previews ignore rotation. Model 4 is used while the line has no nodes, and
                // model 5 once liftEnd_ is set. Any other lift step leaves model null, so no frame
                // is returned.
                evenRotate = false;
                if ( editLift_.node_.Count <= 0 ) {
                    model = apdat_.chipModelList_[4];
                }
                else if ( liftEnd_ ) {
                    model = apdat_.chipModelList_[5];
                }
            } else if (state_ == 2 ) {
                // For demolition the frame covers the existing building, anchored at its parent
                // chip. A destructible chip without a building falls through with model null and
                // yields null.
                if ( chip != null && chip.IsDestruct() ) {
                    BuildBase build = chip.building_;
                    if ( build != null) {
                        GetBuildChipInfoTmp_[0] = build.GetModel().id_;
                        GetBuildChipInfoTmp_[1] = build.parent_.ax_;
                        GetBuildChipInfoTmp_[2] = build.parent_.ay_;
                        GetBuildChipInfoTmp_[3] = build.width_;
                        GetBuildChipInfoTmp_[4] = build.height_;
                        return GetBuildChipInfoTmp_;
                    }
                }
            }
            if ( model == null ) {
                return null;
            }
            if (model != null) {
                width = model.width_;
                height = model.height_;
                if (evenRotate) {
                    width = model.height_;
                    height = model.width_;
                }
            }
            // For new builds the frame is reported at the cursor cell, or at the snapped cell for
            // grid models, with the rotated size.
            GetBuildChipInfoTmp_[0] = model.id_;
            GetBuildChipInfoTmp_[1] = ax;
            GetBuildChipInfoTmp_[2] = ay;
            GetBuildChipInfoTmp_[3] = width;
            GetBuildChipInfoTmp_[4] = height;
            return GetBuildChipInfoTmp_;
        }

        /// <summary>
        /// Lists as {ax, ay, 0} each cell of the dragged rectangle from GetDestructRect that lies
        /// on the map and whose chip passes CheckBuildFloor. Before a drag has started the list is
        /// empty.
        /// </summary>
        public java.util.Vector GetBuildRoadList() {
            int[] cur = GetCursor();
            java.util.Vector v = new java.util.Vector();

            Map map = (Map)GetCurrentMap();
            int[] loc = map.GetCellLocation( cur[0], cur[1] );
            int[] rect = GetDestructRect();
            if ( rect != null ) {
                int x = 0;
                int y = 1;
                int width = 2;
                int height = 3;
                MapChip[][] mapchips = map.mapchips_;
                // Only the cursor corner of the rectangle is clamped, so each cell is
                // bounds-checked with CheckLength before it is indexed.
                for (int yy = rect[y] ; yy < rect[y] + rect[height] ; yy++) {
                    for (int xx = rect[x] ; xx < rect[x] + rect[width] ; xx++) {
                        if (ext.util.Lib.CheckLength(mapchips, xx, yy) == false) {
                            continue;
                        }
                        MapChip mp = mapchips[yy][xx];
                        if (mp.CheckBuildFloor()) {
                            v.AddElement(new int[] { mp.ax_, mp.ay_ , 0,});
                        }
                    }
                }
            }

            return v;
        }

        /// <summary>
        /// Builds {x, y, width, height} spanning the road start cell and the cursor cell, both
        /// inclusive, or returns null while buildRoadStartY_ is -1. For example, start (5,2) and
        /// cursor (3,6) give {3,2,3,5}. The shared getBuildRoadRect_tmp buffer is returned.
        /// </summary>
        private int[] GetDestructRect() {
            if (buildRoadStartY_ == -1) {
                return null;
            }

            Map map = (Map)GetCurrentMap();
            MapChip[][] mapchips = ((Map)GetCurrentMap()).mapchips_;

            int[] cur = GetCursor();
            int[] loc = map.GetCellLocation(cur[0], cur[1]);

            int sx = buildRoadStartX_;
            int sy = buildRoadStartY_;

            // Columns come from row 0 and rows from the outer array, matching the [y][x] layout,
            // so the cursor end always lies on the map.
            int ex = main.AppData.Clamp(loc[0], 0, mapchips[0].Length - 1);
            int ey = main.AppData.Clamp(loc[1], 0, mapchips.Length - 1);

            int sx2 = sx >= ex ? ex : sx;
            int sy2 = sy >= ey ? ey : sy;
            int ex2 = sx >= ex ? sx : ex;
            int ey2 = sy >= ey ? sy : ey;
            getBuildRoadRect_tmp[0] = sx2;
            getBuildRoadRect_tmp[1] = sy2;
            getBuildRoadRect_tmp[2] = (ex2) - sx2 + 1;
            getBuildRoadRect_tmp[3] = (ey2) - sy2 + 1;

            return getBuildRoadRect_tmp;
        }

        // 道路配置予定のマスの料金を取得
        public int GetBuildRoadPrice() {
            // Charges the selected model's buildCost_ once per listed cell, skipping cells whose
            // groundID_ already equals that model's id. For example, 6 cells with 2 already
            // matching, at a cost of 10, give 40.
            int price = 0;
            java.util.Vector list = GetBuildRoadList();
            ChipModel model = (ChipModel)apdat_.chipModelList_[buildNo_];
            Map map = (Map)GetCurrentMap();
            for (int i = 0; i < list.Size(); i++) {
                int[] arr = (int[])list.ElementAt(i);
                // List entries are {ax, ay, 0}, so arr[1] selects the row and arr[0] the column.
                MapChip mp = (MapChip)map.mapchips_[arr[1]][arr[0]];
                if (mp.groundID_ == model.id_) {
                    continue;
                }
                price += model.buildCost_;
            }
            return price;
        }

        // 道路破棄予定のマスの料金を取得
        public int DestructRoadPrice() {
            int 価格 = 0;
            return 価格;
        }

        /// <summary>
        /// States 1, 2, 3, 4, 5 and 7 count as build states. State 6, entered by DevelopMode, does
        /// not.
        /// </summary>
        public bool IsBuildState() {
            return state_ == 1 || state_ == 2 || state_ == 3 || state_ == 4 || state_ == 5 || state_ == 7;
        }

        //道路配置中は最終配置場所のチップを返す
        public ChipBase GetBuildRoadLast() {
            // Indexes [y][x] with the cursor cell location, which is not clamped here.
            int[] i = GetBuildRoadLastLocation();
            return GetCurrentMap().GetMapChips()[i[1]][i[0]];
        }

        public int[] GetBuildRoadLastLocation() {
            return GetCurCellLocation();
        }

        /// <summary>
        /// Copies a Building's shop figures into saveShopInfo_ so that LoadChipChipInfo can put
        /// them onto a building on a chip later. A chip that holds anything other than a Building
        /// clears the snapshot.
        /// </summary>
        private void SaveChipChipInfo( game.map.MapChip chip ) {
            if ( chip == null || !( chip.building_ is game.map.Building ) ) {
                saveShopInfo_ = null;
                return;
            }
            saveShopInfo_ = new SaveShopInfo( (Building)chip.building_ );
        }

        private void LoadChipChipInfo( game.map.MapChip chip ) {
            // The snapshot is applied at most once and then cleared, so a second call does
            // nothing. A target that is not a Building discards the snapshot as well.
            if ( saveShopInfo_ == null ) {
                return;
            }
            if ( chip == null || !( chip.building_ is game.map.Building ) ) {
                saveShopInfo_ = null;
                return;
            }
            Building build = (Building)chip.building_;
            build.guestNum_ = saveShopInfo_.guestNum_;
            build.monthlyProfit_ = saveShopInfo_.monthlyProfit_;
            build.monthlyCost_ = saveShopInfo_.monthlyCost_;
            build.foodProfit_ = saveShopInfo_.foodProfit_;
            build.foodCost_ = saveShopInfo_.foodCost_;
            build.foodStock_ = saveShopInfo_.foodStock_;
            build.harvestTime_ = saveShopInfo_.harvestTime_;
            saveShopInfo_ = null;
        }

        //施設を作る
        public void BuildChip(MapChip chip, ChipModel model, sbyte build = 0, bool payMoney = true) {
            // Each build replaces buildPush_ with a fresh one-element array.
            buildPush_ = new int[1];
            // 金を払う
            if ( payMoney ) {
                // Payment happens before placement when payMoney is set. Each buildCostHarvest_
                // entry is a {harvest model id, amount} pair that is subtracted from that harvest.
                apdat_.player_.AddMoney( 2, -model.buildCost_ );
                if ( model.buildCostHarvest_ != null ) {
                    for (int i = 0 ; i < model.buildCostHarvest_.Length ; i++) {
                        int harvestModelID = model.buildCostHarvest_[i][0];
                        int harvestNum = model.buildCostHarvest_[i][1];
                        apdat_.harvestList_[harvestModelID].Add( -harvestNum );
                    }
                }
            }
            // マップにチップを設置（上にかぶせる）
            int ax = chip.ax_;
            int ay = chip.ay_;
            int[] areaInfo = model.GetBuildAreaInfo(ax, ay, buildRotate_);
            // The chip that is actually built on is the far corner of the rotated footprint. With
            // area info {10, 4, 2, 3} the build goes to (11, 6).
            ax = areaInfo[0] + (areaInfo[2] - 1);
            ay = areaInfo[1] + (areaInfo[3] - 1);
            chip = chip.map_.GetMapChip(ax, ay);
            chip.Build( model.id_, build, (sbyte)buildRotate_, buildLightColor_, buildExRotate_ );

            // インベントリ数を消費
            if ( model.noNumLimit_ == 1 ) {
                model.Add( -1 );
            }
            apdat_.PlaySe( 25);
            apdat_.player_.UpdataMapInfo( new Player.BuildChipInfo( model, buildRotate_), true );

            // オフスクリーン更新
            ResetOffscreen();
        }

        //施設を解体する（成功時はtrue）
        public bool DestructChip( MapChip chip, bool effect = true, bool forceEntrance = false, bool forceRequiredRoomType = false) {
            // Returns false without any change for a null or non-destructible chip, for an
            // entrance whose removal is refused, or when the chip holds neither a Building nor a
            // lift node. Otherwise it demolishes, refreshes the offscreen and returns true.
            if ( chip == null || !chip.IsDestruct() ) {
                return false;
            }
            bool destructed = false;

            // 施設
            if (chip.building_ is Building) {
                Building build = (Building)chip.building_;
                ChipModel model = build.GetModel();
                Map map = (Map)apdat_.player_.GetCurrentMap();

                // ゲレンデ侵入口はそれぞれ１つ以上必要
                if ( model.type_ == 6 && !forceEntrance) {
                    int enter = 0;
                    int exit = 0;
                    for (int i = 0 ; i < map.entrance_.Count ; i++) {
                        if ( chip.building_ == map.entrance_[i] ) {
                            continue;
                        }
                        if ( map.entrance_[i].dir_ == 1 ) {
                            enter++;
                        }
                        else {
                            exit++;
                        }
                    }
                    if (enter == 0) {
                        Push( SubForm.MakeDialog( LT( "ホテルに入れなくなります" ) ) );
                        return false;
                    } else if (exit == 0) {
                        Push( SubForm.MakeDialog( LT( "ゲレンデに出られなくなります" ) ) );
                        return false;
                    }
                }

                // 解体
                if ( model.noNumLimit_ == 1 ) {
                    model.Add( 1 );
                }
                if ( effect ) {
                    AddDestructSmoke( chip );
                }
                chip.Destruct();

                destructed = true;
            }
            // リフト
            else if (chip.building_ is LiftSet.Node ) {
                // Removing any node removes the whole line. Riders on every chair are sent home,
                // each node's parent chip is demolished with smoke (the sound plays only for the
                // first), and the LiftSet is dropped from the map's list.
                LiftSet.Node liftNode = (LiftSet.Node)chip.building_;
                LiftSet liftLine = liftNode.liftSet_;
                for (int i = 0 ; i < liftLine.lift_.Count ; i++) {
                    // Counting down keeps the remaining indices valid as each rider leaves
                    // humans_.
                    for (int j = liftLine.lift_[i].humans_.Count - 1; 0 <= j; j--) { // ForceGoHome takes the rider off the chair
                        liftLine.lift_[i].humans_[j].ForceGoHome();
                    }
                }
                for (int i = 0 ; i < liftLine.node_.Count ; i++) {
                    LiftSet.Node node = liftLine.node_[i];
                    AddDestructSmoke( node.parent_, i == 0 );
                    node.parent_.Destruct();
                }
                // リストから削除
                chip.map_.liftSet_.Remove( liftLine );

                destructed = true;
            }

            if ( destructed ) {
                // オフスクリーン更新
                ResetOffscreen();
                // After any removal the player's map info is reset with {-1}, and buildEffectWait_
                // starts at 40 at the demolished chip's cell.
                apdat_.player_.UpdataMapInfo( new int[] {-1}, true );
                buildEffectX_ = chip.ax_;
                buildEffectY_ = chip.ay_;
                buildEffectWait_ = 40;
            }
            return destructed;
        }

        /// <summary>
        /// Single-chip wrapper with no replacement model.
        /// </summary>
        public bool DestructCheck( MapChip chip) {
            List<MapChip> list = new List<MapChip>();
            list.Add(chip);
            return DestructCheck( list );
        }

        //解体できるかチェックする
        private bool DestructCheck(List<MapChip> list, ChipModel replaceModel = null) {
            // Checks the chips in order and stops at the first one that can't be removed, pushing
            // a dialog that says why. It returns true only if every chip passes. Chips that hold
            // neither a Building nor a lift node pass.
            for (int i = 0; i < list.Count; i++) {
                MapChip chip = (MapChip)list[i];
                // 施設
                if (chip.building_ is Building) {
                    Building build = (Building)chip.building_;
                    ChipModel model = build.GetModel();
                    Map map = (Map)apdat_.player_.GetCurrentMap();

                    // ゲレンデ侵入口はそれぞれ１つ以上必要
                    if (model.type_ == 6) {
                        int enterCount = 0;
                        int exitCount = 0;
                        for (int j = 0; j < map.entrance_.Count; j++) {
                            if (chip.building_ == map.entrance_[j]) {
                                continue;
                            }
                            if (map.entrance_[j].dir_ == 1) {
                                enterCount++;
                            } else {
                                exitCount++;
                            }
                        }
                        if (enterCount == 0) {
                            Push(SubForm.MakeDialog(LT("ホテルに入れなくなります")));
                            return false;
                        } else if (exitCount == 0) {
                            Push(SubForm.MakeDialog(LT("ゲレンデに出れなくなります")));
                            return false;
                        }
                    }
                    // A required room type can't lose its last instance. The count of that hotel
                    // type, plus 1 when the replacement has the same type, must exceed 1. A count
                    // of 1 with a same-type replacement gives 2 and is allowed, while plain
                    // removal of the last one is refused.
                    if ( model.IsRequiredRoomType() ) {
                        int add = 0;
                        if ( replaceModel != null && model.buildHotelType_ == replaceModel.buildHotelType_ ) {
                            add = 1;
                        }
                        if ( map.hotelBuildTypes_[ model.buildHotelType_ ].Count + add <= 1 ) {
                            Push( SubForm.MakeDialog( LT( "<0>の<br>最後の一つは撤去できません", model.name_ ) ) );
                            return false;
                        }
                    }
                }
                // リフト
                else if (chip.building_ is LiftSet.Node) {
                    // Every node belongs to a line, so on a map with a single lift line any lift
                    // removal is refused.
                    if ( chip.map_.liftSet_.Count == 1 ) {
                        Push( SubForm.MakeDialog( LT( "リフトの最後の一つは<br>撤去出来ません" ) ) );
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Plays sound 26 when se is set, then adds effect 1 at the center of each chip in the
        /// building's area. The chip must still hold its building, so callers run this before
        /// Destruct.
        /// </summary>
        private void AddDestructSmoke( MapChip chip, bool se = true ) {
            if ( se ) {
                apdat_.PlaySe( 26);
            }
            for (int i = 0; i < chip.building_.areaChips_.Length; i++) {
                for (int j = 0; j < chip.building_.areaChips_[i].Length; j++) {
                    int ex = chip.building_.areaChips_[i][j].x_;
                    int ey = chip.building_.areaChips_[i][j].y_;
                    apdat_.AddEffect( ex + Map.CHIP_W / 2, ey + Map.CHIP_H / 2, 1 );
                }
            }
        }

        /// <summary>
        /// Per-frame capture handler that always returns true. Once a shot has started it does
        /// nothing. Otherwise it moves the cursor, key code 1048576 triggers Capture, and soft
        /// label 3 leaves capture mode.
        /// </summary>
        private bool ProCapture() {
            if ( captured_ ) {
                return true;
            }
            MoveCursor();
            if ( canvas_.CheckKeyPulse( 1048576 ) ) {
                Capture();
                return true;
            }
            if ( apdat_.IsPushSoftLabel( 3 ) ) {
                FinishCapture();
            }
            return true;
        }

        public void CaptureMode() {
            // Saves save_.ints[6] and sets it to 0 for the time of the capture. FinishCapture
            // restores the saved value, so the two must run as a pair.
            captured_ = false;
            captureBackupQuality_ = apdat_.save_.ints[6];
            apdat_.save_.ints[ 6 ] = 0;
            ResetOffscreen();
            ChangeState( STATE_CAPTURE );
        }

        void Capture() {
            // captured_ is set first so that ProCapture ignores input while sharing runs. The
            // callback finishes the capture and queues sub form 6. When event flag 14 is set and
            // event 57 is not yet checked, it also queues a wait of 20 and event 57.
            captured_ = true;
            SNSShareUtil.ShareScreenshot(LT ("きらめきスキー白書でゲレンデをつくっているんだよ\n#カイロソフト\n"), cfg.MyConfig.SHARE_URL, () => {
                FinishCapture();
                AddCommandSubForm( 6 );
                // 集合写真イベント(仮)
                if ( apdat_.player_.CheckEventFlag(14) && !apdat_.eventList_[57].CheckEvent() ) {
                    AddCommandWait(20);
                    AddCommandEvent( 57, -99 );
                }
            });
        }

        void FinishCapture() {
            // Returns to state 0, restores the saved setting and redraws every form so the
            // restored setting shows at once.
            ChangeState( 0 );
            apdat_.save_.ints[ 6 ] = captureBackupQuality_;
            ResetOffscreen();
            formMan_.DrawAllForms();
        }

        public void ShowDebug( Graphics g, game.map.Map map, game.map.MapChip curChip, int ofsX, int ofsY ) {
            // Returns early unless debug config is on, a cursor chip exists and the pad is
            // visible. Nothing is drawn after these checks.
            if ( !bririlin.common.cfg.Config.DEBUG) {
                return;
            }
            if ( curChip == null ) {
                return;
            }
            if ( pad_.hide_ ) {
                return;
            }
        }

        // 描画関連

        // 描画サイズ Scale最小時のサイズ
        public override void ScreenLayout( out int width, out int height, out Image.Format format, out Image.Filter filterMode ) {
            // Sizes the render target for the smallest scale, treated as a percentage. For
            // example, a 960-wide game at scale 50 gives 960*100/50+1 = 1921 pixels.
            width = MyFormBase.view_.GetGameWidth() * 100 / GetScaleMin() + 1;
            height = MyFormBase.view_.GetGameHeight() * 100 / GetScaleMin() + 1;
            format = Image.Format.ARGB32;
            filterMode = Image.Filter.Point;
        }

        public override bool StaticRender( Graphics g, Offscreen offscreen ) {
            // Draws the map's offscreen layer, logs the time taken in milliseconds, and clears
            // resetOffscreen_ so RenderScreen stops asking for static re-rendering.
            MapBase map = GetCurrentMap();
            SetView();
            int ofsX = VIEW_X - camX_;
            int ofsY = VIEW_Y - camY_;

            long start = java.lang.JSystem.CurrentTimeMillis();

            map.DrawOffScreen( g, 0 , 0, 0, 0, 0, 0 );
            bririlin.unity.util.Log.Info( "[ DrawOffScreen : " + ( java.lang.JSystem.CurrentTimeMillis() - start ) + " ]" );
            resetOffscreen_ = false;
            return true;
        }

        private bool IsNoDraw() {
            // Always returns false, so RenderScreen never skips drawing at this point.
            bririlin.unity.form.FormBase tf = formMan_.GetTopForm();
            return false;
        }

        public override bool RenderScreen( Graphics g, Offscreen offscreen ) {
            // ぼかし中は吹き出しを表示しない
            if ( blur_.enabled ) {
                BalloonData.ENABLE = false;
            }
            try {
                if ( IsNoDraw() ) {
                    return true;
                }
                MapBase map = GetCurrentMap();
                ChipBase curChip = GetCursorChip();

                int ofsX = VIEW_X - camX_;
                int ofsY = VIEW_Y - camY_;

                // 夜景かどうか
                bool night = !sceneMode_;

                if ( fadeType_ != -1 ) {
                    night = false;
                }

                bool qu = apdat_.CheckQuality();

                // VIEW_W and VIEW_H are widened to the game size for this frame only and restored
                // in the finally, so other code still sees the original view size.
                int bkW = VIEW_W;
                int bkH = VIEW_H;
                try {
                    VIEW_W = GetGameWidth();
                    VIEW_H = GetGameHeight();

                    map.SetDrawArea( VIEW_X, VIEW_Y, VIEW_W, VIEW_H, -(VIEW_X - camX_), -(VIEW_Y - camY_), GetScale() );//※VIEWの見えるサイズ拡大してるので座標範囲も調整して指定する
                    offscreen.SetStaticsTransform( ofsX, ofsY, 0, 1.0f, 1.0f );
                    // The static layer is re-rendered only while resetOffscreen_ is set, and
                    // StaticRender clears that flag.
                    if ( resetOffscreen_ ) {
                        offscreen.RenderStatics();
                    }
                    apdat_.ClearZSortObjects();

                    UpdateOffscreen();
                    // Only a Map gets the main map and snow drawn. Any other MapBase receives only
                    // the draw area and the static transform.
                    if ( map is Map ) {

                        DrawMainMap( g, (Map)map, (MapChip)curChip, ofsX, ofsY );
                        snows_.Draw( g );
                    }
                }
                finally {
                    VIEW_W = bkW;
                    VIEW_H = bkH;
                }
            }
            finally {
                BalloonData.ENABLE = true;
            }
            return true;
        }
    }
}
