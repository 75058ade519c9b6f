/*
 * Renders one frame of the main map view. DrawMainMap first decides which humans lie in the
 * visible area and registers them, the workers, optional depth-test objects and the map chips into
 * a depth-sorted list, then sorts and draws that list. Inside a clip rectangle it then adds
 * overlays: harvest badges, shop and unreachable-facility balloons, development effects, worker
 * sprites, and lift wires and covers. After the clip is released, state_ selects the editing aids
 * to draw on top: lift-edit nodes, build position marks, road paths, development frames, the chip
 * frame and cursor, no-way balloons and lift link curves. DrawLiftLink draws link curves, and both
 * it and the state-7 curve block rely on GetLiftLinkArea for target lifts, while DrawBuildEffect
 * draws the ring around a build footprint. Drawing also updates constructBlinkWait_,
 * buildTouchFrame_ and cursorHideWait_, so each call changes form state as well as the screen.
 */
using System;
using System.Collections.Generic;
using cfg;
using data;
using ext.util;
using game;
using bririlin.unity.ui;
using bririlin.unity;
using bririlin.unity.graphics;
using UnityEngine;
using bririlin.unity.math;
using bririlin.unity.graph;
using game.map;
using java.util;
using main;
using Graphics = bririlin.unity.ui.Graphics;

namespace form
{
  public partial class GameForm : MapFormBase
  {
    public void DrawMainMap(Graphics g, Map map, MapChip curChip, int ofsX, int ofsY)
    {
      int gameW = GetGameWidth();
      int gameH = GetGameHeight();
      apdat_.RegistZSortEffect(map, ofsX, ofsY);
      int n;
      Vector<HumanBase> Humans;
      int j;
      HumanBase human;
      int SPACE_X;
      int SPACE_Y;
      int[] pos;
      int ox;
      int oy;
      for (n = 0; n < apdat_.humans_.Length; n++) {
        Humans = apdat_.humans_[n];
        for (j = 0; j < Humans.Size(); j++) {
          human = Humans.ElementAt(j);
          // The flag is reset for every human each frame, including those on other maps, so the
          // overlay pass below only draws humans that passed this frame's test.
          human.isViewArea_ = false;
          if (human.map_ != map) {
            continue;
          }
          // The test box is 20 wide and 30 tall, centred horizontally on the draw position and
          // lying above the head; e.g. pos (100,200), height 10, zero offsets gives ox=90, oy=160,
          // so the box covers x 90..110, y 160..190.
          SPACE_X = 20;
          SPACE_Y = 30;
          pos = human.GetDrawPos();
          ox = pos[0] - SPACE_X / 2;
          oy = (pos[1] - human.GetHeight()[0]) - SPACE_Y;
          ox += ofsX;
          oy += ofsY;
          // A human is culled only when its box lies entirely outside the view rectangle from
          // (VIEW_X, VIEW_Y) to (VIEW_X+gameW, VIEW_Y+gameH).
          if (ox > VIEW_X + gameW || oy > VIEW_Y + gameH || ox
            + SPACE_X < VIEW_X || oy + SPACE_Y < VIEW_Y) {
            continue;
          }
          human.isViewArea_ = true;
          // Customers with a school_ whose IsBuild() is true count as not visible, so they are
          // neither depth-sorted nor given the DrawOpt overlay.
          if (human is HumanCustomer) {
            HumanCustomer customer = (HumanCustomer)human;
            if ((customer.school_ != null) && customer.school_.IsBuild()) {
              human.isViewArea_ = false;
              continue;
            }
          }
          human.RegistZSort(map, j, ofsX, ofsY);
        }
      }
      int workerNo;
      for (workerNo = 0; workerNo < apdat_.player_.workers_.Count; workerNo++) {
        apdat_.player_.workers_[workerNo].RegistZSort(ofsX, ofsY);
      }
      int[] drugPos;
      // In depth-test mode a game object is inserted at the drag position with the map depth of
      // that point; the normal cursor sprite drawn later is skipped in this mode.
      if (cfg.MyConfig.DEPTH_TEST) {
        drugPos = GetDrugPos();
        apdat_.InsertGameObject(0, 1, 0, map.GetDepth(drugPos[0],
          drugPos[1], null), 0, 0, drugPos[0] + ofsX, drugPos[1] + ofsY, 0, null);
      }
      map.RegistZSort(ofsX, ofsY, curChip, buildCommand_, null);
      // The count returned by Zsort is kept because the lift-edit nodes use sortNum + 1 + nodeIdx
      // as mesh depths, placing them after every sorted object.
      int sortNum = apdat_.Zsort(0);
      apdat_.DrawZSortObjects(g, 0, -1, false, ofsX, ofsY);
	  
      // Everything drawn until PopImageClip is clipped to the game view rectangle.
      g.PushImageClip(VIEW_X, VIEW_Y, gameW, gameH);
      int listNo;
      Vector<HumanBase> humans;
      int humanNo;
      HumanBase viewHuman;
      // This pass relies on isViewArea_ from the culling loop, so DrawOpt runs only for humans
      // that were visible and registered this frame.
      for (listNo = 0; listNo < apdat_.humans_.Length; listNo++) {
        humans = apdat_.humans_[listNo];
        for (humanNo = 0; humanNo < humans.Size(); humanNo++) {
          viewHuman = humans.ElementAt(humanNo);
          if (!viewHuman.isViewArea_) {
            continue;
          }
          viewHuman.DrawOpt(g, ofsX, ofsY);
        }
      }
      int buildIdx;
      Building build;
      int[] harvest;
      int x;
      int y;
      // A harvest badge is drawn for each building with a first harvest, except the building (or
      // its parent) that buildCommand_ currently targets; harvest[0] selects the icon in
      // harvestList_ and harvest[2] is the number shown.
      for (buildIdx = 0; buildIdx < map.buildAll_.Count; buildIdx++) {
        build = (Building)map.buildAll_[buildIdx];
        harvest = build.GetFirstHarvest();
        if ((buildCommand_ != null) && ((object)buildCommand_.obj_ == build
          || (object)buildCommand_.obj_ == build.parent_)) {
          continue;
        }
        if (harvest == null) {
          continue;
        }
        // The badge is anchored at the first area chip plus one step and raised 20 pixels; the
        // shop and unreachable balloons below use the same anchor raised 30.
        x = build.areaChips_[0][0].x_ + Map.STEP_X + ofsX;
        y = build.areaChips_[0][0].y_ + Map.STEP_Y + ofsY - 20;
        apdat_.resCom_.DrawSeb(g, x, y, 87);
        apdat_.harvestList_[harvest[0]].DrawIcon(g, x - 8, y - 16 - 4 - 4);
        apdat_.DrawNumImage(g, 17, harvest[2], x + 18 - 4, y
          - 10 - 2 - 2, 0, 4, null,1);
        apdat_.resCom_.DrawSeb(g, x + 18 - 4 - 12 - 3, y - 11 - 2, 17,
          13);
      }
      int shopIdx;
      Building shop;
      for (shopIdx = 0; shopIdx < map.hotelBuild_.Count; shopIdx++) {
        shop = (Building)map.hotelBuild_[shopIdx];
        ChipModel shopModel = shop.GetModel();
        int shopX;
        // Only entries of hotelBuild_ whose model is a shop build and whose stock check fails get
        // the balloon.
        if (shopModel.IsShopBuild() && !shop.IsShopStockOk()) {
          shopX = shop.areaChips_[0][0].x_ + Map.STEP_X + ofsX;
          int shopY = shop.areaChips_[0][0].y_
            + Map.STEP_Y + ofsY - 30;
          // loopCounter_ / 12 % 2 yields a 0/1 bob that flips every 12 frames: counters 0..11 give
          // 0, 12..23 give 1.
          data.BalloonData.DrawFukidashi(g, 175, shopX, shopY
            + loopCounter_ / 12 % 2, false);
        }
      }
      int hotelIdx;
      Building hotel;
      ChipModel hotelModel;
      int wayX;
      int wayY;
      for (hotelIdx = 0; hotelIdx < map.hotelBuild_.Count; hotelIdx++) {
        hotel = (Building)map.hotelBuild_[hotelIdx];
        hotelModel = hotel.GetModel();
        // For facilities flagged noWay_ whose model does not accept that, the balloon text
        // alternates every 12 frames between wayText, chosen by noWayEntrance_, and a second
        // message, with the same one-pixel bob.
        if (!hotelModel.IsNoWayOk() && hotel.noWay_) {
          wayX = hotel.areaChips_[0][0].x_ + Map.STEP_X + ofsX;
          wayY = hotel.areaChips_[0][0].y_ + Map.STEP_Y + ofsY - 30;
          g.SetColor(255, 0, 0);
          string wayText = !hotel.noWayEntrance_ ? LT("ゲレンデから")
            : LT("入口から");
          data.BalloonData.DrawPlane(g, ((loopCounter_ / 12 % 2 == 0) ? wayText
            : LT("辿りつけない")), wayX, wayY + loopCounter_ / 12 % 2,
            Graphics.GetColorOfRGB(255, 0, 0), true);
        }
      }
      int liftIdx;
      LiftSet.Node liftNode;
      int liftX;
      int liftY;
      // Lifts flagged noWay_ get the same red balloon anchored at their first node, always using
      // the entrance text as the first message.
      for (liftIdx = 0; liftIdx < map.liftSet_.Count; liftIdx++) {
        if (!map.liftSet_[liftIdx].noWay_) {
          continue;
        }
        liftNode = map.liftSet_[liftIdx].node_[0];
        liftX = liftNode.areaChips_[0][0].x_ + Map.STEP_X + ofsX;
        liftY = liftNode.areaChips_[0][0].y_
          + Map.STEP_Y + ofsY - 30;
        g.SetColor(255, 0, 0);
        data.BalloonData.DrawPlane(g, ((loopCounter_ / 12 % 2 == 0) ? LT("入口から")
          : LT("辿りつけない")), liftX, liftY + loopCounter_ / 12 % 2,
          Graphics.GetColorOfRGB(255, 0, 0), true);
      }
      apdat_.DrawMainAreaEffect(g, ofsX, ofsY);
      apdat_.player_.DrawFallDownEffect(g, ofsX, ofsY);
      // Development effects are drawn at alpha 128; the frame is loopCounter_ modulo the effect's
      // frame count, e.g. counter 25 with 8 frames shows frame 1.
      Lib.SetAlpha(g, 128);
      int drawIdx;
      int chipX;
      int chipY;
      MapChip drawChip;
      DevelopChip develop;
      // Only the first drawChipCount_ entries of drawChips_ are used, each an [x, y] pair indexing
      // mapchips_[y][x].
      for (drawIdx = 0; drawIdx < map.drawChipCount_; drawIdx++) {
        chipX = map.drawChips_[drawIdx][0];
        chipY = map.drawChips_[drawIdx][1];
        drawChip = map.mapchips_[chipY][chipX];
        develop = drawChip.GetDevelopChip();
        if ((develop != null) && (develop.effect_ >= 0)) {
          apdat_.resEffect_.DrawSeb(g, (drawChip.x_ + ofsX), (drawChip.y_ + ofsY), develop.effect_, loopCounter_% apdat_.resEffect_.seb[develop.effect_].GetMaxFrame());
        }
      }
      Lib.ClearAlpha(g);
      // Alpha is cleared and set again so the worker sprites are also drawn at 128.
      Lib.SetAlpha(g, 128);
      int managerIdx;
      int workerIdx;
      for (managerIdx = 0; managerIdx < apdat_.player_.workers_.Count; managerIdx++) {
        for (workerIdx = 0; workerIdx < apdat_.player_.workers_[managerIdx].workers_.Count; workerIdx++) {
          apdat_.player_.workers_[managerIdx].workers_[workerIdx].Draw(g, ofsX, ofsY);
        }
      }
      Lib.ClearAlpha(g);
      int pass;
      int liftNo;
      // Two passes draw every wire before any cover, so covers sit above all wires; in state 7 the
      // lift equal to liftEdit_ is left out of both.
      for (pass = 0; pass < 2; pass++) {
        for (liftNo = 0; liftNo < map.liftSet_.Count; liftNo++) {
          if (((state_ == 7) && ((object)map.liftSet_[liftNo] == (object)liftEdit_)))
	  {
            continue;
          }
          if (pass == 0) {
            map.liftSet_[liftNo].DrawWire(g, ofsX, ofsY, VIEW_X, VIEW_Y,
              gameW, gameH);
          } else if (pass == 1) {
            map.liftSet_[liftNo].DrawCover(g, ofsX, ofsY);
          }
        }
      }
      map.DrawBackScoreEffect(g, ofsX, ofsY);
      g.PopImageClip();
      // In state 7 the lift being edited, editLift_, is drawn outside the clip, each node at its
      // own depth after the sorted objects, then its wire at the front depth.
      if (state_ == 7) {
        MeshManager meshManager = g.GetMeshManager();
        for (int nodeIdx = 0; nodeIdx < editLift_.node_.Count; nodeIdx++) {
          meshManager.SetDepth(sortNum + 1 + nodeIdx, false);
          LiftSet.Node node = editLift_.node_[nodeIdx];
          Seb seb = node.GetSeb();
          LiftModel liftModel = node.liftSet_.GetModel();
          // A horizontally flipped sprite is shifted 60 pixels so it lines up with the node
          // position.
          int flipOfsX =(!seb.IsFlipHorizontal()) ? 0 : 60;
	  // The node sprite is skipped only when the node type is not 1 and the lift model type is 1.
	  if (node.type_ != 1 && liftModel.type_ == 1)
	  {
	  }
	  else
	  {
	    seb.Draw(g, node.x_ + ofsX + flipOfsX, node.y_ + ofsY, seb.GetManager().img, -1);
	  }
          // Type 0 nodes take the landing cover and end nodes the get-off cover; standDir_ 1
          // selects the non-U variant, and any other node leaves coverSeb at -1 so no cover is
          // drawn.
          if (node.type_ != 1) {
            int coverSeb = -1;
            if ((node.type_ == 0)) {
              coverSeb = ((node.standDir_ != 1) ? liftModel.landingCoverSebU_
                : liftModel.landingCoverSeb_);
            } else if (node.IsTypeEnd()) {
              coverSeb = ((node.standDir_ != 1) ? liftModel.getOffCoverSebU_
                : liftModel.getOffCoverSeb_);
            }
            if (0 <= coverSeb) {
              apdat_.resLift_.DrawSeb(g, node.x_ + ofsX + flipOfsX, node.y_
                + ofsY, coverSeb);
            }
          }
          node.DrawShaftHead(g, node.x_ + ofsX, node.y_ + ofsY);
        }
        meshManager.SetDepthFront();
        editLift_.DrawWire(g, ofsX, ofsY, VIEW_X, VIEW_Y, gameW, gameH);
      }
      bool canShowCursor = state_ != STATE_CAPTURE;
      bool showChip = curChip != null;
      if (showChip) {
        if (state_ == 0) {
          if ((trackingFocus_ || (focus_ != null))) {
            showChip = false;
          }
        } else if (IsBuildState()) {
          // While in a build state with a cursor chip, both counters cycle through 0..19,
          // advancing once per frame.
          constructBlinkWait_ = (constructBlinkWait_ + 1) % 20;
          buildTouchFrame_ = (buildTouchFrame_ + 1) % 20;
        }
      }
      DrawBuildPreview(g, map, curChip, ofsX, ofsY);
      List<MapChip> buildNoWay = apdat_.player_.buildNoWay_;
      List<MapChip> buildPosList = null;
      int posIdx;
      MapChip posChip;
      ChipModel liftPartModel;
      bool cannotBuild;
      // buildPosList holds candidate chips: entrance positions for type-6 models when replacing
      // (state 4) or building (state 1), or lift set positions while a lift with nodes is being
      // edited.
      if (((state_ == 4) && (replaceModel_ != null)) && (replaceModel_.type_ == 6)) {
        buildPosList = map.GetEntranceBuildPos(replaceModel_, buildRotate_);
      } else if (((state_ == 1) && (apdat_.chipModelList_[buildNo_].type_ == 6)))
       {
        buildPosList = map.GetEntranceBuildPos(apdat_.chipModelList_[buildNo_], buildRotate_);
      } else if (((state_ == 7) && (0 < editLift_.node_.Count))) {
        buildPosList = GetLiftSetPos(map, curChip, editLift_, liftReverse_, liftEnd_,
          false);
        if (1 < editLift_.node_.Count) {
          // The loop runs backwards so RemoveAt does not shift entries not yet visited; positions
          // failing CheckBuildLift are drawn red-tinted and removed, leaving only buildable
          // positions for the cursor check later.
          for (posIdx = buildPosList.Count - 1; 0 <= posIdx; posIdx--) {
            posChip = buildPosList[posIdx];
            // The part model is index 5 when liftEnd_ is set, otherwise index 3.
            liftPartModel = apdat_.chipModelList_[((!liftEnd_) ? 3 : 5)];
            cannotBuild = false;
            if (!map.CheckBuildLift(liftPartModel,  posChip.ax_,  posChip.ay_, false))
	    {
              cannotBuild = true;
            }
            if (cannotBuild) {
              g.PushBlendMode(2, 255, 0, 0, 255);
            }
            apdat_.resGame_.DrawSeb(g, posChip.x_ + ofsX,
              posChip.y_ + ofsY, 8, 0);
            if (cannotBuild) {
              g.PopBlendMode();
              buildPosList.RemoveAt(posIdx);
            }
          }
        }
      }
      int markIdx;
      if (buildPosList != null) {
        for (markIdx = 0; markIdx < buildPosList.Count; markIdx++) {
          apdat_.resGame_.DrawSeb(g, buildPosList[markIdx].x_ + ofsX,
            buildPosList[markIdx].y_ + ofsY, 8, 0);
        }
      }
	  // Road marks are drawn in state 3, or in state 2 once buildRoadStartX_ is set; each list
	  // element is an int[] of {x, y} chip indices.
	  if (state_ == 3 || (state_ == 2 && buildRoadStartX_ != -1)) {
        Vector roadList = GetBuildRoadList();
        for (int roadIdx = 0; roadIdx < roadList.Size(); roadIdx++) {
          int[] roadPos = (int[])roadList.ElementAt(roadIdx);
          MapChip roadChip = map.mapchips_[roadPos[1]][roadPos[0]];
          int roadX = roadChip.x_ + ofsX;
          int roadY = roadChip.y_ + ofsY;
          apdat_.resGame_.DrawSeb(g, roadX, roadY, 8, 0);
        }
      }
      int developIdx;
      List<MapChip> reserveArea;
      int reserveIdx;
      MapChip areaChip;
      int areaX;
      int areaY;
      MapChip reserveChip;
      int reserveX;
      int reserveY;
      // State 6 frames each chip of developArea_; state 10 frames the reserve area with marker 12
      // and marks each chip of developReserve_ with marker 92, 16 pixels higher.
      if (state_ == 6) {
        for (developIdx = 0; developIdx < developArea_.Count; developIdx++) {
          DrawChipFrame(g, developArea_[developIdx], ofsX, ofsY, true);
        }
      } else if (state_ == 10) {
        reserveArea = GetDevelopReserveArea(null);
        for (reserveIdx = 0; reserveIdx < reserveArea.Count; reserveIdx++) {
          DrawChipFrame(g, reserveArea[reserveIdx], ofsX, ofsY, false);
          areaChip = reserveArea[reserveIdx];
          areaX = areaChip.x_ + Map.STEP_X;
          areaY = areaChip.y_ + Map.STEP_Y * 3;
          apdat_.resGame_.DrawSeb(g, areaX + ofsX, areaY + ofsY, 12);
        }
        for (int markNo = 0; markNo < developReserve_.Count; markNo++) {
          reserveChip = developReserve_[markNo];
          reserveX = reserveChip.x_ + Map.STEP_X;
          reserveY = reserveChip.y_ + Map.STEP_Y * 3 - 16;
          apdat_.resCom_.DrawSeb(g, reserveX + ofsX, reserveY + ofsY, 92);
        }
      }
      
      // The chip frame is drawn only when this form is on top, no capture is in progress and
      // nothing is focused.
      if (apdat_.IsTopForm(this)) {
        if (canShowCursor && (focus_ == null)) {
          if (((state_ == 0) || IsBuildState())) {
            if (curChip != null) {
              bool showFrame = false;
              // In state 2 the frame blinks every 8 frames and in state 4 it is always on;
              // otherwise it needs a positive cursorHideWait_ with a drag position, or a build
              // state. showFrame is consulted only in state 0; the build states below draw their
              // frame regardless.
              if (state_ == 2) {
                showFrame = (loopCounter_ / 8 % 2) == 0;
              } else if (state_ == 4) {
                showFrame = true;
              } else {
                showFrame = ((0 < cursorHideWait_) && (drugEndPos_ != null
                  || drugPos_ != null)) || IsBuildState();
              }
              if (state_ == 0) {
                if (showFrame) {
                  DrawChipFrame(g, curChip, ofsX, ofsY, true);
                }
              } else if (((((state_ == 1) || (state_ == 3)) || (state_ == 4))
               || (state_ == 7)) || (state_ == 2)) {
                int frameAx;
                int frameAy;
                int frameW = 1;
                int frameH = 1;
                // When GetBuildFrameInfo returns data, elements 1..4 give the frame's ax, ay,
                // width and height; otherwise a 1x1 frame at the cursor chip is used.
                int[] buildFrameInfo = GetBuildFrameInfo();
                if (buildFrameInfo != null) {
                  frameAx = buildFrameInfo[1];
                  frameAy = buildFrameInfo[2];
                  frameW = buildFrameInfo[3];
                  frameH = buildFrameInfo[4];
                } else {
                  frameAx = curChip.ax_;
                  frameAy = curChip.ay_;
                }
                // State 2 draws a partial frame with the last flag set; every other build state
                // draws the full frame.
                bool fullFrame = state_ != 2;
                DrawChipFrame(g, frameAx, frameAy, frameW, frameH, ofsX, ofsY, fullFrame,
                  true, !fullFrame);
                if (state_ == 1) {
                  ChipModel frameModel = apdat_.chipModelList_[buildNo_];
                  // Models with noNumLimit_ equal to 1 show their GetNum() count beside the
                  // cursor.
                  if (frameModel.noNumLimit_ == 1) {
                    apdat_.DrawNumImage(g, 57, ":", frameModel.GetNum(), string.Empty,
                      curChip.x_ + Map.CHIP_W + 11 + ofsX,
                      curChip.y_ - 14 + ofsY, 2, 4, null,1);
                  }
                } else if (state_ == 2) {
                  apdat_.resGame_.DrawSeb(g, curChip.x_ + ofsX,
                    curChip.y_ + ofsY, 0, 1);
                }
              }
            }
          }
        }
      }
      // The focus marker uses the same above-the-head offset as the culling box.
      if (focus_ != null) {
        int[] focusPos = focus_.GetDrawPos();
        apdat_.resCom_.DrawSeb(g, focusPos[0] + ofsX,
          focusPos[1] - 30 + ofsY - focus_.GetHeight()[0], 1);
      }
      // Build states keep cursorHideWait_ at 1, so the cursor and the state-0 frame condition stay
      // active.
      if (IsBuildState()) {
        cursorHideWait_ = 1;
      }
      int cursorType;
      ChipModel cursorModel;
      List<MapChip> entrancePos;
      int[] cursorPos;
      if (canShowCursor && apdat_.IsTopForm(this))
      {
        if ((cursorHideWait_ > 0) || ((drugPos_ != null) && (drugEndPos_ != null)))
	{
          if (!trackingFocus_)
	  {
            if ((focus_ == null) || ((focus_ != null) && (cameraMode_ == CAMERA_MODE_NORMAL)))
	    {
              // cursorType 0 is the normal cursor and 1 marks an invalid spot; state 4 with no
              // replaceModel_ keeps 0, and a null cursor chip always gives 1.
              cursorType = 0;
              if (((state_ == 1) || (state_ == 2)) || (state_ == 4))
	      {
                if (((state_ == 4) && (replaceModel_ == null)))
	        {
                } else if ((curChip == null))
		{
                  cursorType = 1;
                } else if ((state_ == 1) || (state_ == 4))
		{
                  if ((state_ == 1) || (replaceModel_ is ChipModel))
		  {
                    cursorModel = apdat_.chipModelList_[(state_ != 4)
                      ? buildNo_ : replaceModel_.id_];
                    if (cursorModel.type_ == 6) {
                      entrancePos = map.GetEntranceBuildPos(cursorModel,
                        buildRotate_);
                      if (!entrancePos.Contains(curChip)) {
                        cursorType = 1;
                      }
                    } else if (!map.CheckBuild(cursorModel, curChip.ax_,
                      curChip.ay_, buildRotate_)) {
                      cursorType = 1;
                    } else if ((buildNoWay != null) && (0 < buildNoWay.Count))
		    {
                      cursorType = 1;
                    }
                  }
                } else if ((state_ == 2) && !curChip.IsDestruct(false)) {
                  cursorType = 1;
                }
              } else if (state_ == 7) {
                if ((curChip == null)) {
                  cursorType = 1;
                } else if (editLift_.node_.Count <= 0) {
                  if (!map.CheckBuildLift(apdat_.chipModelList_[4], curChip
                    .ax_, curChip.ay_, false))
		  {
                    cursorType = 1;
                  }
                } else if (!buildPosList.Contains(curChip))
		{
                  cursorType = 1;
                }
              }
              if (!cfg.MyConfig.DEPTH_TEST)
	      {
                cursorPos = GetDrugPos();
                apdat_.resCom_.DrawSeb(g, cursorPos[0] + ofsX, cursorPos[1] + ofsY, 0,
                  cursorType);
              }
            }
          }
        }
      }
      // Each entrance position is {ax, ay, param}; the marker is placed at the cell centre moved
      // back one step and passes the third element to DrawSeb.
      List<int[]> buildEntrancePos = GetBuildEntrancePos();
      if ((buildEntrancePos != null) && (0 < buildEntrancePos.Count))
      {
        using (List<int[]>.Enumerator enumerator = buildEntrancePos.GetEnumerator()) {
           while (enumerator.MoveNext()) {
            int[] current = enumerator.Current;
            int[] cellCenter = map.GetCellCenter(current[0], current[1]);
            apdat_.resGame_.DrawSeb(g, cellCenter[0] + ofsX - Map.STEP_X,
              cellCenter[1] + ofsY - Map.STEP_Y - 2, 55, 0, current[2]);
          }
        }
      }
      int noWayIdx;
      MapChip noWayChip;
      int[] noWayCenter;
      // Each chip in buildNoWay gets balloon 80 above its cell centre, bobbing on the 12-frame
      // cycle.
      if ((buildNoWay != null) && (0 < buildNoWay.Count))
      {
        for (noWayIdx = 0; noWayIdx < buildNoWay.Count; noWayIdx++) {
          noWayChip = buildNoWay[noWayIdx];
          noWayCenter = noWayChip.GetCellCenter();
          data.BalloonData.DrawFukidashi(g, 80, noWayCenter[0] + ofsX, noWayCenter[1] + ofsY +
            (loopCounter_ / 12 % 2) - 15 - 8, true);
        }
      }
      DrawBuildEffect(g, map, curChip, ofsX, ofsY);
      // With no nodes yet, curves run from the cursor to get-off nodes of lifts whose end nodes
      // lie near it; once liftEnd_ is set they run to get-on nodes of lifts whose type-0 nodes lie
      // near it.
      if (state_ == 7) {
        List<LiftSet> linkLifts = null;
        bool fromStart = false;
        if (editLift_.node_.Count == 0) {
          fromStart = true;
          linkLifts = GetLiftLinkArea(map, curChip, true, null);
        } else if (liftEnd_) {
          linkLifts = GetLiftLinkArea(map, curChip, false, null);
        }
        if ((linkLifts != null) && (curChip != null)) {
          int startX = curChip.x_ + Map.STEP_X + ofsX;
          int startY = curChip.y_ + Map.STEP_Y + ofsY;
          for (int linkIdx = 0; linkIdx < linkLifts.Count; linkIdx++) {
            int endX = ((!fromStart) ? linkLifts[linkIdx].GetGetOnNode().x_
              : linkLifts[linkIdx].GetGetOffNode().x_) + Map.STEP_X + ofsX;
            int endY = ((!fromStart) ? linkLifts[linkIdx].GetGetOnNode().y_
              : linkLifts[linkIdx].GetGetOffNode().y_) + Map.STEP_Y + ofsY;
            // Each curve is a quadratic Bezier with its control point at the midpoint raised 60
            // pixels; t is fixed-point out of 4096, stepping by 409, so the ten dots sit at t
            // 0..3681 and the endpoint itself gets no dot.
            int ctrlX = startX + (endX - startX) / 2;
            int ctrlY = startY + (endY - startY) / 2 - 60;
            int divNum = 10;
            for (int step = 0; step < divNum; step++) {
              int[] point =Graph.Bezier(startX, startY, ctrlX, ctrlY, endX,
                endY, 4096 / divNum * step, null);
              g.SetColor(255, 255, 255);
              g.FillRect(point[0] - 2, point[1] - 2, 4f, 4f);
              g.SetColor(20, 20, 255);
              g.FillRect(point[0] - 1, point[1] - 1, 2f, 2f);
            }
          }
        }
      }
      
      // When the command targets a lift node other than type 1, its links are drawn, searching for
      // end nodes when it is a type 0 node.
      if (((buildCommand_ != null) && ((buildCommand_.obj_ is MapChip)))) {
        MapChip commandChip = (MapChip)buildCommand_.obj_;
        if (((commandChip.building_ is LiftSet.Node)
          && ((LiftSet.Node)commandChip.building_).type_ != 1)) {
          LiftSet.Node commandNode = (LiftSet.Node)commandChip.building_;
          DrawLiftLink(g, commandNode.liftSet_, ofsX, ofsY, commandChip, map,
            commandNode.type_ == 0);
        }
      }
      int[] firstScript = GetFirstScript();
      // A first script of kind 5 frames the cursor chip and draws marker 12 at the script's
      // position, with element 3 passed as the frame.
      if ((firstScript != null) && (firstScript[0] == 5)) {
        DrawChipFrame(g, curChip, ofsX, ofsY, true);
        apdat_.resGame_.DrawSeb(g, firstScript[1] + ofsX,
          firstScript[2] + ofsY, 12, firstScript[3]);
      }
      for (int managerNo = 0; managerNo < apdat_.player_.workers_.Count; managerNo++) {
        WorkerManager workerManager = apdat_.player_.workers_[managerNo];
        // Reserve entries start at index 1, skipping the first, and each position is shifted by
        // one chip on both axes before its cell centre is taken.
        for (int reserveNo = 1; reserveNo < workerManager.reserve_.Count; reserveNo++) {
          int reserveAx = workerManager.reserve_[reserveNo][0] + 1;
          int reserveAy = workerManager.reserve_[reserveNo][1] + 1;
          int[] reserveCenter = map.GetCellCenter(reserveAx, reserveAy);
          apdat_.resCom_.DrawSeb(g, reserveCenter[0] + ofsX, reserveCenter[1] + ofsY
            - 16, 92);
        }
      }
      // Debug output comes last so it draws over everything else.
      ShowDebug(g, map, curChip, ofsX, ofsY);
    }

    /// <summary>
    /// Draws dotted Bezier curves from curChip to every lift GetLiftLinkArea finds near it, except
    /// `lift` itself; with start set the search accepts end nodes and each curve ends at that
    /// lift's get-off node, otherwise it accepts type-0 nodes and ends at the get-on node, using
    /// the same midpoint-raised-60 control point and ten dots as the state-7 block in DrawMainMap.
    /// </summary>
    static void DrawLiftLink(Graphics g, LiftSet lift, int ofsX, int ofsY, MapChip
      curChip, Map map, bool start)
    {
      List<LiftSet> liftLinkArea = GetLiftLinkArea(map, curChip, start, lift);
      if (liftLinkArea != null) {
        int startX = curChip.x_ + Map.STEP_X + ofsX;
        int startY = curChip.y_ + Map.STEP_Y + ofsY;
        for (int i = 0; i < liftLinkArea.Count; i++) {
          int endX = (start ? liftLinkArea[i].GetGetOffNode()
            : liftLinkArea[i].GetGetOnNode()).x_ + Map.STEP_X + ofsX;
          int endY = (start ? liftLinkArea[i].GetGetOffNode()
            : liftLinkArea[i].GetGetOnNode()).y_ + Map.STEP_Y + ofsY;
          int bezierX = startX + (endX - startX) / 2;
          int bezierY = startY + (endY - startY) / 2 - 60;
          int divNum = 10;
          for (int j = 0; j < divNum; j++) {
            int[] array = Graph.Bezier(startX, startY, bezierX, bezierY, endX, endY, 4096
              / divNum * j, null);
            g.SetColor(255, 255, 255);
            g.FillRect(array[0] - 2, array[1] - 2, 4f, 4f);
            g.SetColor(20, 20, 255);
            g.FillRect(array[0] - 1, array[1] - 1, 2f, 2f);
          }
        }
      }
    }

    /// <summary>
    /// Collects the distinct LiftSets with a qualifying node within five chips of the footprint of
    /// chipModelList_[4], placed so that chip is its bottom-right corner; start accepts end-type
    /// nodes and otherwise type-0 nodes, while nodes inside the footprint or belonging to `lift`
    /// are skipped. A null chip yields an empty list rather than null. Example: a 2x2 model at chip
    /// (10,10) has its footprint at 9..10 and scans 4..15 on both axes.
    /// </summary>
    static List<LiftSet> GetLiftLinkArea(Map map, MapChip chip, bool start,
      LiftSet lift = null)
    {
      List<LiftSet> list = new List<LiftSet>();
      if (chip == null) {
        return list;
      }
      ChipModel model = MyFormBase.apdat_.chipModelList_[4];
      int width_ = model.width_;
      int height_ = model.height_;
      int left = chip.ax_ - (width_ - 1);
      int top = chip.ay_ - (height_ - 1);
      for (int i = -5; i < height_ + 5; i++) {
        for (int j = -5; j < width_ + 5; j++) {
          int cx = left + j;
          int cy = top + i;
          MapChip mapChip = map.GetMapChip(cx, cy);
          if (mapChip == null) {
            continue;
          }
          if (!(mapChip.building_ is LiftSet.Node)) {
            continue;
          }
          LiftSet.Node node = (LiftSet.Node)mapChip.building_;
          if ((node.liftSet_ == lift)) {
            continue;
          }
          if (start) {
            if (!node.IsTypeEnd()) {
              continue;
            }
          } else if (node.type_ != 0) {
            continue;
          }
          if ((left <= cx && cx <= left + (width_ - 1)) && 
             (top <= cy && cy <= top + (height_ - 1))) {
            continue;
          }
          if (list.Contains(node.liftSet_)) {
            continue;
          }
          list.Add(node.liftSet_);
        }
      }
      return list;
    }

    /// <summary>
    /// For the top form and a non-null cursor chip, picks a model: the building under buildCommand_
    /// in state 0, buildNo_ in state 1, or replaceModel_ in state 4, and stops unless
    /// GiveBuildComboChip() is true. The footprint uses width as areaW on odd rotations and is
    /// anchored so the cursor (or, in state 0, the building) is its bottom-right corner. Pass 1
    /// marks every chip within two chips of the footprint at alpha 96. Pass 0 runs only for type 7
    /// models with buildHotelType_ 10: it scans four chips out, skips points inside a rectangle
    /// starting three chips out as tested by CheckHitPointRect, and tints the rest orange. Chips
    /// inside the footprint or off the map are never marked.
    /// </summary>
    void DrawBuildEffect(Graphics g, Map map, MapChip curChip, int ofsX, int
      ofsY)
    {
      if (!apdat_.IsTopForm(this)) {
        return;
      }
      if (curChip == null) {
        return;
      }
      ChipModel chipModel = null;
      if (((state_ == 0) && ((buildCommand_ != null)))) {
        if (((buildCommand_.obj_ is MapChip))) {
          MapChip mapChip = (MapChip)buildCommand_.obj_;
          if (mapChip.building_ != null) {
            chipModel = mapChip.building_.GetModel();
          }
        }
      } else if (((state_ == 1) && (buildNo_ != -1)))
       {
        chipModel = apdat_.chipModelList_[buildNo_];
      } else if (((state_ == 4) && (replaceModel_ != null))) {
        chipModel = apdat_.chipModelList_[replaceModel_.id_];
      }
      if (chipModel != null) {
        if (!chipModel.GiveBuildComboChip()) {
          return;
        }
        bool wideRange = (chipModel.type_ == 7) && (chipModel.buildHotelType_ == 10);
        int areaW = (buildRotate_ % 2 != 0) ? chipModel.width_
          : chipModel.height_;
        int areaH = (buildRotate_ % 2 != 0) ? chipModel.height_
          : chipModel.width_;
        int left = curChip.ax_ - (areaW - 1);
        int top = curChip.ay_ - (areaH - 1);
        if (curChip.building_ != null && state_ == 0) {
          left = curChip.building_.ax_ - (areaW - 1);
          top = curChip.building_.ay_ - (areaH - 1);
        }
        for (int i = 0; i < 2; i++) {
          if (i == 0 && !wideRange) {
            continue;
          }
          int range = 2;
          if (i == 0 && wideRange) {
            range *= 2;
          }
          for (int j = -range; j < areaH + range; j++) {
            for (int k = -range; k < areaW + range; k++) {
              if (i == 0 && (BririlinMath.CheckHitPointRect(k, j, -
                (2) - 1, -(2) - 1, 2 + areaW + 2 + 1, 2
                + areaH + 2 + 1))) {
                continue;
              }
              int cx = left + k;
              int cy = top + j;
              MapChip areaChip = map.GetMapChip(cx, cy);
              if (areaChip == null) {
                continue;
              }
              if (left <= cx && cx <= left + (areaW - 1) && top
                <= cy && cy <= top + (areaH - 1)) {
                continue;
              }
              if (i == 0 && wideRange) {
                g.PushBlendMode(1, Graphics.GetColorOfRGB(255, 122, 0));
              }
              if (i == 1) {
                Lib.SetAlpha(g, 96);
              }
              apdat_.resGame_.DrawSeb(g, areaChip.x_ + ofsX, areaChip.y_ +
                ofsY, 8);
              if (i == 0 && wideRange) {
                g.PopBlendMode();
              }
              if (i == 1) {
                Lib.ClearAlpha(g);
              }
            }
          }
        }
      }
    }
  }
}
