/*
 * Plans and plays the tricks a skiing customer performs on the way down the piste. CreateTrickNode
 * sets the order of a left/right steering pattern and passes it to GetTrickCells, which walks the
 * play-area grid cell by cell, trying jump ramps through GetTrickChip, until it reaches the end
 * row. CreateTrickNode then turns consecutive cells into TrickNode waypoints: straight segments,
 * three-node ramp runs, or sampled Bezier curves. Each cell is an int array of play-area x,
 * play-area y, direction and chip model id. The nested ExpMulObj, JumpEvent, FootPrints and
 * LiftInfo classes hold per-customer display and motion state, and each saveable type writes and
 * reads its fields in one fixed order.
 */
using System;
using System.Collections.Generic;
using bririlin.unity.ui;
using bririlin.unity.math;
using bririlin.common.cfg;
using bririlin.unity.graph;
using bririlin.unity.util;
using ext.util;
using data;
using game.map;
using main;
using java.io;

namespace game {
	public partial class HumanCustomer : HumanBase {

		/// <summary>
		/// Returns an empty list when the walk yields no cells; otherwise the nodes follow cell
		/// order. The trick id is fixed up front for each style, except style 1, which re-rolls it
		/// from its pool while walking.
		/// </summary>
		private List<HumanCustomer.TrickNode> CreateTrickNode() {
		    int style = GetStyle();

		    List<int> indexTbl = new List<int>();

		    int trickRate = GetParam(1);
		    bool school = IsSchoolPlay();

		    // Fills the base steering pattern LEFT, RIGHT, RIGHT, LEFT that the walk cycles
		    // through.
		    if (indexTbl.Count <= 0) {
		        indexTbl.Add(TrickNode.DIR_LEFT);
		        indexTbl.Add(TrickNode.DIR_RIGHT);
		        indexTbl.Add(TrickNode.DIR_RIGHT);
		        indexTbl.Add(TrickNode.DIR_LEFT);
		    }

		    List<int> indexs = new List<int>();
		    // Start offset for the rotated orders; school play ignores it, so its pattern order is
		    // always the same.
		    int rotBase = Lib.Random(indexTbl.Count);

		    if (school) {
		        for (int i = 0; i != indexTbl.Count; i++) {
		            indexs.Add(indexTbl[i]);
		        }
		    } else if (Lib.Random(2) == 0) {
		        // Half of the time the pattern is read forward from rotBase: with rotBase 1 the
		        // order is RIGHT, RIGHT, LEFT, LEFT.
		        for (int i = 0; i != indexTbl.Count; i++) {
		            indexs.Add(indexTbl[(rotBase + i) % indexTbl.Count]);
		        }
		    } else {
		        // Otherwise the pattern is read backward so it ends on rotBase: with rotBase 1 the
		        // indices are 2, 3, 0, 1, giving RIGHT, LEFT, LEFT, RIGHT. Adding Count before the
		        // modulo keeps the index non-negative.
		        for (int i = indexTbl.Count - 1; 0 <= i; i--) {
		            indexs.Add(indexTbl[(rotBase - i + indexTbl.Count) % indexTbl.Count]);
		        }
		    }


		    // The cells come back with their model column shifted down by one, so the first cell
		    // has model -1.
		    List<int[]> trickCells = this.GetTrickCells(indexs, school);

		    // Kept only in debug builds so the planned path can be inspected.
		    if (Config.DEBUG) {
		        debugTrickCells_ = trickCells;
		    }
		    List<HumanCustomer.TrickNode> ret = new List<HumanCustomer.TrickNode>();
		    if (trickCells.Count <= 0) {
		        return ret;
		    }
		    int trickID = 0;

		    List<int> lp = new List<int>();

		    // Style 0: school players get a trick by instructor level (1 gives 2, 2 gives 1,
		    // anything else 0). Others get 1 from a trick rate of 400, 2 from 200, and 0 below
		    // that. Style 2 is always 8, and unknown styles keep 0.
		    if (style == 0) {
		        if (school) {
		            trickID = 0;
		            int instructorLv = GetInstructorLv();
		            if (instructorLv == 1) {
		                trickID = 2;
		            }
		            if (instructorLv == 2) {
		                trickID = 1;
		            }
		        } else {
		            if (400 <= trickRate) {
		                trickID = 1;
		            } else if (200 <= trickRate) {
		                trickID = 2;
		            }
		        }
		    } else if (style == 1) {
		        // Style 1 builds a pool: 3 always, 7 above 200, 4 and 5 above 300, 6 above 400. A
		        // rate of 350 gives {3, 7, 4, 5}. These comparisons are strict, unlike the style 0
		        // ones.
		        lp.Add(3);
		        if (200 < trickRate) {
		            lp.Add(7);
		        }
		        if (300 < trickRate) {
		            lp.Add(4);
		            lp.Add(5);
		        }
		        if (400 < trickRate) {
		            lp.Add(6);
		        }
		        trickID = Lib.Random<int>(lp);
		    } else if (style == 2) {
		        trickID = 8;
		    }

		    // This trick supplies curve bulges and frame counts below; it is replaced whenever the
		    // id is re-rolled.
		    data.Trick trick = apdat_.trickList_[trickID];

		    // Walks consecutive cell pairs. The curve branch also advances trickI, so one curve
		    // consumes three cells, and the last cell is never the start of a pair.
		    for (int trickI = 0; trickI != trickCells.Count - 1; trickI++) {
		        // Only style 1 fills lp, so only it re-rolls. The extra step after a curve can
		        // shift which pairs land on even indices.
		        if (trickI % 2 == 0 && 0 < lp.Count) {
		            trickID = Lib.Random<int>(lp);
		            trick = apdat_.trickList_[trickID];
		        }
		        int[] trickCell = trickCells[trickI];
		        int[] nextTrickCell = trickCells[trickI + 1];

		        if (trickCell[2] == nextTrickCell[2]) { //直通　あるいはカーブハーフ
		            int[] center = map_.GetPlayAreaCellCenter(trickCell[0], trickCell[1], 0, 0);
		            int x = center[0];
		            int y = center[1];
		            center = map_.GetPlayAreaCellCenter(nextTrickCell[0], nextTrickCell[1], 0, 0);
		            int nextX = center[0];
		            int nextY = center[1];
		            // Places the node a quarter of the way toward the next cell center: from x 100
		            // to 140 gives 110. Integer division truncates.
		            x += (nextX - x) / 4;
		            y += (nextY - y) / 4;

		            // When the point lies above the customer's y plus 10, the segment is clipped
		            // against a vertical ray at the customer's x, from y+10 to y+1000. With no
		            // crossing, the node moves to the next center instead.
		            if (y < this.y_ + 10) {
		                float[] xys = new float[2];
		                bool isHit = BririlinMath.CheckHitLine(x, y, nextX, nextY, this.x_, this.y_ + 10f, this.x_, this.y_ + 1000f, xys);
		                if (isHit) {
		                    x = (int)xys[0];
		                    y = (int)xys[1];
		                } else {
		                    x = nextX;
		                    y = nextY;
		                }
		            }
		            // The model comes from the shifted column, so it is the chip of the previous
		            // cell.
		            ret.Add(new HumanCustomer.TrickNode(trickCell[0], trickCell[1], trickCell[3], x, y, trickID, trickCell[2]));
		        } else {
		            // A direction change with two more cells ahead becomes a three-point curve. At
		            // the end of the list, the else branch below adds a single node instead.
		            if (trickI + 2 < trickCells.Count) {
		                int curveId = 0;
		                // CURVES maps a LEFT-to-RIGHT change to CURVE_LEFT_RIGHT and RIGHT-to-LEFT
		                // to CURVE_RIGHT_LEFT. Changes involving CENTER match nothing and keep 0.
		                for (int curI = 0; curI < HumanCustomer.TrickNode.CURVES.Length; curI++) {
		                    if (HumanCustomer.TrickNode.CURVES[curI][0] == trickCell[2]
		                        && HumanCustomer.TrickNode.CURVES[curI][1] == nextTrickCell[2]) {
		                        curveId = curI;
		                        break;
		                    }
		                }
		                int[] next2TrickCell = trickCells[trickI + 2];
		                int[] center2 = null;
		                bool needsPoint2 = false;
		                // needsPoint2 marks a zigzag that returns to its starting direction two
		                // cells later, or any start from CENTER. These use a fixed one-step
		                // control offset instead of a random bulge.
		                if ((trickCell[2] == next2TrickCell[2]) &&
		                    trickCell[2] != nextTrickCell[2]) {
		                    needsPoint2 = true;
		                }
		                if (trickCell[2] == TrickNode.DIR_CENTER) {
		                    needsPoint2 = true;
		                }
		                center2 = map_.GetPlayAreaCellCenter(trickCell[0], trickCell[1], 0, 0);
		                int x = center2[0];
		                int y = center2[1];

		                // Starts from the previous node's position so the path joins without a
		                // jump.
		                if (0 < ret.Count) {
		                    TrickNode t = ret[ret.Count - 1];
		                    x = t.x_;
		                    y = t.y_;
		                }

		                center2 = map_.GetPlayAreaCellCenter(nextTrickCell[0], nextTrickCell[1], 0, 0);
		                int nextX = center2[0];
		                int nextY = center2[1];
		                float[] xys;
		                // Same clip as the straight case, but with no crossing the start point is
		                // kept.
		                if (y < this.y_ + 10) {
		                    xys = new float[2];
		                    bool isHit = BririlinMath.CheckHitLine(x, y, nextX, nextY, this.x_, this.y_ + 10f, this.x_, this.y_ + 1000f, xys);
		                    if (isHit) {
		                        x = (int)xys[0];
		                        y = (int)xys[1];
		                    }
		                }

		                if (needsPoint2) {
		                    // A LEFT start pushes the control point one STEP_X right, and a RIGHT
		                    // start pushes it one STEP_X left.
		                    if (trickCell[2] == 0) {
		                        nextX += Map.STEP_X;
		                    }
		                    if (trickCell[2] == 2) {
		                        nextX -= Map.STEP_X;
		                    }
		                } else {
		                    // Picks a random bulge from the trick's table, and school play takes
		                    // the last entry. A LEFT start moves the control point left by bulge
		                    // times STEP_X, a RIGHT start moves it right: a bulge of 2 from LEFT
		                    // shifts nextX by -2*STEP_X.
		                    int bulgeRate = Lib.Random(trick.curveBulge_.Length);
		                    if (school) {
		                        bulgeRate = trick.curveBulge_.Length - 1;
		                    }
		                    if (trickCell[2] == 0) {
		                        nextX -= trick.curveBulge_[bulgeRate] * Map.STEP_X;
		                    }
		                    if (trickCell[2] == 2) {
		                        nextX += trick.curveBulge_[bulgeRate] * Map.STEP_X;
		                    }
		                }
		                center2 = map_.GetPlayAreaCellCenter(next2TrickCell[0], next2TrickCell[1], 0, 0);
		                int nextX2 = center2[0];
		                int nextY2 = center2[1];

		                //コマンド仕様
		                if (trickCell[2] == 1) {
		                    
		                    // CENTER starts add the three cell points as plain nodes, with no
		                    // curve or frame.
		                    ret.Add(new HumanCustomer.TrickNode(trickCell[0], trickCell[1], trickCell[3], x, y, trickID, trickCell[2]));
		                    ret.Add(new HumanCustomer.TrickNode(nextTrickCell[0], nextTrickCell[1], nextTrickCell[3], nextX, nextY, trickID, nextTrickCell[2]));
		                    ret.Add(new HumanCustomer.TrickNode(next2TrickCell[0], next2TrickCell[1], next2TrickCell[3], nextX2, nextY2, trickID, next2TrickCell[2]));
		                } else {
		                    // Corrects the curve id by the actual horizontal order. A LEFT_RIGHT
		                    // curve whose control point lies right of the start is played as
		                    // RIGHT_LEFT, and the reverse, so the sprite set matches the drawn
		                    // bend.
		                    int curve = curveId;
		                    if (curveId == HumanCustomer.TrickNode.CURVE_LEFT_RIGHT) {
		                        if (x < nextX) {
		                            curve = TrickNode.CURVE_RIGHT_LEFT;
		                        }
		                    } else if (curveId == HumanCustomer.TrickNode.CURVE_RIGHT_LEFT) {
		                        if (nextX < x) {
		                            curve = TrickNode.CURVE_LEFT_RIGHT;
		                        }
		                    }
		                    int frameMax = trick.GetCurveMaxFrame(curve);
		                    for (int fi = 0; fi < frameMax; fi++) {
		                        // t is the Bezier parameter in 4096 fixed point. A frameMax of 8
		                        // gives 512, 1024 ... 4096, so the last sample lands on the end
		                        // cell. A frameMax that does not divide 4096 ends slightly short:
		                        // 3 gives 1365*3 = 4095.
		                        int t = 4096 / frameMax * (fi + 1);
		                        int[] xys2 = Graph.Bezier(x, y, nextX, nextY, nextX2, nextY2, t);
		                        // Samples are kept at least 18 below the customer's y.
		                        if (xys2[1] < this.y_ + 18) {
		                            xys2[1] = (Int32)this.y_ + 18;
		                        }
		                        // Each sample stores its curve and frame index, so GetSeb and
		                        // GetFrame use the curve sprite and that exact frame.
		                        ret.Add(new HumanCustomer.TrickNode(trickCell[0], trickCell[1], next2TrickCell[3], xys2[0], xys2[1],
		                            trickID, next2TrickCell[2], curve, fi));
		                    }
		                }
		                // Skips the middle cell; with the loop's own increment, the next pair
		                // starts at the curve's end cell.
		                trickI++;
		            } else {
		                int[] center2 = map_.GetPlayAreaCellCenter(nextTrickCell[0], nextTrickCell[1], 0, 0);
		                // Last pair: a single node at the next center. The first cell's model is
		                // -1 after shifting, so in that case the node takes the next cell's
		                // position and model.
		                int model = trickCell[3];
		                int cx = trickCell[0];
		                int cy = trickCell[1];
		                if (model == -1) {
		                    model = nextTrickCell[3];
		                    cx = nextTrickCell[0];
		                    cy = nextTrickCell[1];
		                }
		                ret.Add(new HumanCustomer.TrickNode(cx, cy, model, center2[0], center2[1], trickID, nextTrickCell[2]));
		            }
		        }
		    }

		    return ret;
		}

		private List<int[]> GetTrickCells(List<int> indexs, bool school) {
		    return GetTrickCells(indexs, map_, x_, y_, school);
		}

		/// <summary>
		/// Calls _GetTrickCells, then shifts the model column down one row: models [a, b, c] become
		/// [-1, a, b]. Each cell then carries the ramp model that led into it.
		/// </summary>
		public static List<int[]> GetTrickCells(List<int> indexs, game.map.Map map, float x, float y, bool school) {
		    List<int[]> trickCells = _GetTrickCells(indexs, map, x, y, school);
		    int[] tempModel = new int[trickCells.Count];
		    for (int i = 0; i != tempModel.Length; i++) {
		        tempModel[i] = trickCells[i][3];
		    }
		    trickCells[0][3] = -1;
		    for (int i = 0; i != trickCells.Count - 1; i++) {
		        trickCells[i + 1][3] = tempModel[i];
		    }
		    return trickCells;
		}

		/// <summary>
		/// Greedy walk starting from the play-area cell under (x, y). Each step moves by one DIRS
		/// offset, and every offset raises x, y or both. The walk ends once y reaches pisteEndY_ /
		/// 3. Entries are {x, y, dir, model}, with model -1 for plain steps, and i cycles through
		/// the pattern indexs.
		/// </summary>
		public static List<int[]> _GetTrickCells(List<int> indexs, game.map.Map map, float x, float y, bool school) {
		    List<int[]> ret = new List<int[]>();

		    int[] c = map.GetPlayAreaCellLocation(x, y);
		    int cx = c[0];
		    int cy = c[1];
		    int[][] plUnitDirs_ = HumanCustomer.TrickNode.DIRS;
		    int i = 0;
		    bool isFinish = false;

		    int retry = 0;
		    while (!isFinish) {
		        int dir = indexs[i];
		        int nx = cx + plUnitDirs_[dir][0];
		        int ny = cy + plUnitDirs_[dir][1];
		        int state = map.GetPlayAreaState(nx, ny);
		        int[] jump = null;
		        bool otherDir = false;

		        // otherDir becomes true when any pattern direction from the current cell leads to
		        // a state 0 cell.
		        for (int iii = 0; iii < indexs.Count; iii++) {
		            int _dir = indexs[(i + iii) % (indexs.Count)];
		            int lx = cx + plUnitDirs_[_dir][0];
		            int ly = cy + plUnitDirs_[_dir][1];
		            int _state = map.GetPlayAreaState(lx, ly);
		            if (_state == 0) {
		                otherDir = true;
		                break;
		            }
		        }

		        //学校なら簡単なトリック
		        if (otherDir == false || school == true || Lib.Random(101) < 50) {
		            // Ramps are tried when no free direction exists, always for school play, and
		            // otherwise when Random(101) is below 50, which is 50 of 101 outcomes. CENTER
		            // is tried first, then the pattern direction.
		            jump = GetTrickChip(cx, cy, 1, map);
		            if (jump == null) {
		                jump = GetTrickChip(cx, cy, dir, map);
		            }
		        }

		        // A ramp records both the current cell and the landing cell, with the ramp's
		        // direction and model, then advances one cell.
		        if (jump != null) {
		            dir = jump[0];
		            nx = cx + plUnitDirs_[dir][0];
		            ny = cy + plUnitDirs_[dir][1];
		            ret.Add(new int[] { cx, cy, dir, jump[1] });
		            ret.Add(new int[] { nx, ny, dir, jump[1] });
		            cx = nx;
		            cy = ny;
		            if (map.pisteEndY_ / 3 <= ny) {
		                isFinish = true;
		                break;
		            }
		        } else {
		            // Blocked by a lift cell: tries the next pattern direction without moving, up
		            // to indexs.Count times, then forces CENTER. Later steps reset retry.
		            if (state == 1) { //リフト
		                retry++;
		                if (retry < indexs.Count) {
		                    i = (i + 1) % indexs.Count;
		                    continue;
		                } else {
		                    dir = 1;
		                    nx = cx + plUnitDirs_[dir][0];
		                    ny = cy + plUnitDirs_[dir][1];
		                    retry = 0;
		                }
		            } else if (state == 0) {
		                // State 0: steps in dir and advances the pattern index for the next step.
		                i = (i + 1) % indexs.Count;
		            } else {
		                // Other states: searches the pattern, starting at i, for a neighbour in
		                // state 0.
		                bool failSafes = true;
		                for (int ii = 0; ii < indexs.Count; ii++) {
		                    int _dir = indexs[(i + ii) % (indexs.Count)];
		                    int lx = cx + plUnitDirs_[_dir][0];
		                    int ly = cy + plUnitDirs_[_dir][1];
		                    int _state = map.GetPlayAreaState(lx, ly);
		                    if (_state == 0) {
		                        i = (i + ii) % indexs.Count;
		                        dir = _dir;
		                        nx = lx;
		                        ny = ly;
		                        failSafes = false;
		                        break;
		                    }
		                }

		                if (failSafes) {
		                    // With none found, takes the neighbour among all three DIRS whose
		                    // state is smallest but above 2. If no neighbour qualifies, dir stays
		                    // 0 (LEFT).
		                    int min = Int32.MaxValue;
		                    int minDir = 0;
		                    for (int ii = 0; ii < plUnitDirs_.Length; ii++) {
		                        nx = cx + plUnitDirs_[ii][0];
		                        ny = cy + plUnitDirs_[ii][1];

		                        int t = map.GetPlayAreaState(nx, ny) - 2;
		                        if (0 < t && t < min) {
		                            min = t;
		                            minDir = ii;
		                        }
		                    }
		                    dir = minDir;
		                    nx = cx + plUnitDirs_[dir][0];
		                    ny = cy + plUnitDirs_[dir][1];
		                } else {
		                    // i already points at the chosen direction, and this moves it one past
		                    // it.
		                    i = (i + 1) % indexs.Count;
		                }
		            }
		
		            retry = 0;
		            // Skips the step and loops again from the same cell when the new cell would be
		            // the third in a row on the same screen row. Any index advance made above
		            // carries over into that retry.
		            if (0 < ret.Count) {
		                int[] last = ret[ret.Count - 1];
		                int[] lastTrickCell = map.GetPlayAreaCellCenter(last[0], last[1], 0, 0);
		                int lastY = lastTrickCell[1];
		                lastTrickCell = map.GetPlayAreaCellCenter(nx, ny, 0, 0);
		                if (lastY == lastTrickCell[1] && 1 < ret.Count) {
		                    last = ret[ret.Count - 2];
		                    lastTrickCell = map.GetPlayAreaCellCenter(last[0], last[1], 0, 0);
		                    if (lastY == lastTrickCell[1]) { //同じレーンで3つ並んでいたら移動
		                        continue;
		                    }
		                }

		                // Checks up to the last three entries. Landing exactly on one of them sets
		                // support to 2 at once; otherwise each entry in the same row counts 1.
		                // Newest-first rows 5, 4, 5 with a new cell in row 5 give support 2, so
		                // the step is skipped.
		                int supportCount = 2;
		                int support = 0;
		                int[] nextTrickCell = map.GetPlayAreaCellCenter(nx, ny, 0, 0);
		                int _nx = nextTrickCell[0];
		                int _ny = nextTrickCell[1];
		                for (int ii = 0; ii < 3; ii++) {
		                    if (ret.Count - 1 - ii < 0) {
		                        break;
		                    }

		                    last = ret[ret.Count - ii - 1];
		                    lastTrickCell = map.GetPlayAreaCellCenter(last[0], last[1], 0, 0);
		                    if (_nx == lastTrickCell[0] && _ny == lastTrickCell[1]) {
		                        support = supportCount;
		                        break;
		                    } else {
		                        if ((_ny == lastTrickCell[1])) {
		                            support++;
		                        }
		                    }
		                }

		                if (supportCount <= support) {
		                    continue;
		                }
		            }

		            // Plain step entry with model -1.
		            ret.Add(new int[] { cx, cy, dir, -1 });
		            cx = nx;
		            cy = ny;
		            if (map.pisteEndY_ / 3 <= ny) {
		                isFinish = true;
		                break;
		            }
		        }
		    }//while

		    return ret;
		}

		//Playareaの座標系
		private static int[] GetTrickChip(int sx, int sy, int dir, game.map.Map map) {
		    // Play-area coordinates times 3 give the map-chip coordinates of the neighbour in dir.
		    int t_x = (sx + HumanCustomer.TrickNode.DIRS[dir][0]) * 3;
		    int t_y = (sy + HumanCustomer.TrickNode.DIRS[dir][1]) * 3;
		    MapChip mc = map.GetMapChip(t_x, t_y);
		    int tdir = -1;
		    int chipModel = -1;
		    if (mc != null && mc.building_ is Building && mc.building_.GetModel().IsJumpRamp()) {
		        Building b = (Building)mc.building_;
		        data.ChipModel cm = b.GetModel();
		        // Piste type 3 ramps accept only a CENTER approach. Type 1 ramps accept an
		        // approach matching their own dir_: RIGHT with 1, CENTER with 2, LEFT with 3.
		        // Other types never match.
		        if (cm.buildPisteType_ == 3) {
		            if (dir == TrickNode.DIR_CENTER) {
		                tdir = dir;
		                chipModel = cm.id_;
		            }
		        } else if (cm.buildPisteType_ == 1) {
		            bool tarm = false;
		            if (dir == TrickNode.DIR_RIGHT && b.dir_ == 1) {
		                tarm = true;
		            }
		            if (dir == TrickNode.DIR_CENTER && b.dir_ == 2) {
		                tarm = true;
		            }
		            if (dir == TrickNode.DIR_LEFT && b.dir_ == 3) {
		                tarm = true;
		            }
		            if (tarm) {
		                tdir = dir;
		                chipModel = cm.id_;
		            }
		        }
		    }
		    // Returns {direction, chip model id}, or null when the chip is not a matching ramp.
		    if (tdir < 0 || chipModel < 0) {
		        return null;
		    }

		    return new int[] { tdir, chipModel };
		}




		/// <summary>
		/// Popup for an experience multiplier stored in hundredths (DIV_RATE): 250 is drawn as 2, a
		/// separator sprite, then 50.
		/// </summary>
		public class ExpMulObj {
		    public const int DIV_RATE = 100;
		    public int oldValue_;
		    public int value_;
		    public int frame_;
		    public bool lost_;

		    public ExpMulObj() {

		    }

		    public static int[] NUM_ANIME_TABLE =
		    {
		        0, -1, -2, -1, 0, 0
		    };

		    /// <summary>
		    /// Stays alive for 20 updates; the 21st call returns false.
		    /// </summary>
		    public bool Update() {
		        frame_++;
		        if (20 < frame_) {
		            return false;
		        }
		        return true;
		    }

		    public void Draw(Graphics g, float x, float y) {
		        float tx = x;
		        float ty = y;
		        // A lost popup is offset vertically by Lib.Bezier between 0 and a -20 control
		        // point. t is scaled so that effect 6's max frame count maps to 4096.
		        if (lost_) {
		            y += Lib.Bezier((long)0, -20, (long)0, 4096 /
		                HumanCustomer.apdat_.GetEffectMaxFrame(6) * frame_);
		        }

		        apdat_.resCom_.DrawSeb(g, x, y, 87);

		        apdat_.resGame_.DrawSeb(g, x - 8, y - 23, 51);

		        int val = 0;
		        int seb = lost_ ? 22 : 17;

		        // A lost popup eases from value_ toward 100 with 15 as duration; otherwise it
		        // eases from oldValue_ to value_ with 10.
		        if (lost_) {
		            val = Graph.Easing(value_, 100, 15, frame_, 0);
		        } else {
		            val = Graph.Easing(oldValue_, value_, 10, frame_, 0);
		        }

		        // Total width is 6 for the leading sprite, 5 per width unit of the integer part, 3
		        // for the separator and 5 per unit of the padded fraction. The number is centred
		        // on x.
		        int left = Lib.GetNumWidth(val / 100) * 5;
		        int right = (Lib.GetNumWidth(100) - 1) * 5;
		        int xploup = 6 + left + 3 + right;
		        float tx2 = x - xploup / 2;
		        float ty2 = y - 14;

		        // NUM_ANIME_TABLE gives a small hop over the first frames: offsets 0, -1, -2, -1,
		        // 0, 0.
		        if (frame_ < NUM_ANIME_TABLE.Length) {
		            ty2 += NUM_ANIME_TABLE[frame_];
		        }
		        apdat_.resCom_.DrawSeb(g, tx2, ty2, seb, 13);
		        tx2 += 6;

		        HumanCustomer.apdat_.DrawNumImage(g, seb, (long)(val / 100), tx2, ty2, 0, 1, null);
		        tx2 += left;
		        apdat_.resCom_.DrawSeb(g, tx2, ty2 + 4, seb, 14);
		        tx2 += 3;
		        // The fraction is zero-padded, so 205 shows its fraction as 05.
		        HumanCustomer.apdat_.DrawNumImage(g, seb, StringUtil.FormatString("" + (val % 100), Lib.GetNumWidth(100) - 1, '0'), tx2, ty2);

		        if (lost_) {
		            // The effect is drawn at the original position, not the drifted one.
		            apdat_.DrawEffect(g, tx, ty, 6, frame_);
		        }
		    }

		    /// <summary>
		    /// Same layout as Draw, but static and without animation. Anchor bit 2 centres the
		    /// number on sx and bit 4 right-aligns it.
		    /// </summary>
		    public static void DrawCommaNum(Graphics g, int val, float sx, float sy, int anchor, int seb) {
		        int left = Lib.GetNumWidth(val / 100) * 5;
		        int right = (Lib.GetNumWidth(100) - 1) * 5;
		        int xploup = 6 + left + 3 + right;

		        if ((anchor & 2) != 0) {
		            sx -= xploup / 2;
		        }
		        if ((anchor & 4) != 0) {
		            sx -= xploup;
		        }

		        apdat_.resCom_.DrawSeb(g, sx, sy, seb, 13);
		        sx += 6;

		        HumanCustomer.apdat_.DrawNumImage(g, seb, (long)(val / 100), sx, sy, 0, 1, null);
		        sx += left;
		        apdat_.resCom_.DrawSeb(g, sx, sy + 4, seb, 14);
		        sx += 3;
		        HumanCustomer.apdat_.DrawNumImage(g, seb, StringUtil.FormatString("" + (val % 100), Lib.GetNumWidth(100) - 1, '0'), sx, sy);
		    }

		    /// <summary>
		    /// Load must read the fields in exactly this order.
		    /// </summary>
		    public void Save(OutputStream os) {
		        StreamUtil.WriteInt(os, oldValue_);
		        StreamUtil.WriteInt(os, value_);
		        StreamUtil.WriteInt(os, frame_);
		        StreamUtil.WriteBoolean(os, lost_);
		    }

		    public void Load(InputStream ism) {
		        oldValue_ = StreamUtil.ReadInt(ism);
		        value_ = StreamUtil.ReadInt(ism);
		        frame_ = StreamUtil.ReadInt(ism);
		        lost_ = StreamUtil.ReadBoolean(ism);
		    }
		}

		/// <summary>
		/// Jump state for one customer: an airborne phase that raises and lowers jumpHeight_, then
		/// a landing animation.
		/// </summary>
		public class JumpEvent {
		    public int modelID_;
		    public float vx_;
		    public float vy_;
		    public int step_;

		    public int jumpSeb_;
			public int landingSeb_;
		    public int frame_;
		    public int jumpFrame_;
		    public float jumpPow_;
		    public float jumpHeight_;

		    public JumpEvent() {

		    }

		    /// <summary>
		    /// Copies the stored velocity into the customer on every call. Returns true only on the
		    /// frame the landing animation reaches its last frame.
		    /// </summary>
		    public bool Update(HumanCustomer h, int[] scr,
		        int expType, int expMulType, int subHPMul) {
		        h.vx_ = vx_;
		        h.vy_ = vy_;

		        if (step_ == 0) {
		            // The airborne phase only runs while jumpHeight_ is positive; at zero this
		            // step does nothing.
		            if (0 < jumpHeight_) {
		    	        h.overwriteSeb_ = jumpSeb_;
				        int max = apdat_.resWear_.seb[h.overwriteSeb_].GetMaxFrame();
		                frame_++;
		                if (max - 1 < frame_) {
		                    frame_ = max - 1;
		                }
		                h.frame_ = frame_;
		    
		                jumpFrame_++;
		                // The drain grows with the square of airtime: frame 1 takes 0.0245 from
		                // jumpPow_, frame 2 takes 0.098 and frame 4 takes 0.392, so the arc
		                // steepens.
		                float p = jumpFrame_ * jumpFrame_ * 0.098f * 0.25f;
		                jumpPow_ -= p;
		                jumpHeight_ += jumpPow_;
		                if (jumpHeight_ <= 0) {
		                    // Rewards scale with airtime and elevation rank plus 1. Ten frames at
		                    // rank 1 (el 2) give 600 exp, 580 kirameki and
		                    // (10+2)*PHYSICAL_MUL*subHPMul physical. Model 302 adds 100 to the
		                    // multiplier instead of 200.
		                    int el = h.map_.GetElevationRank(h.y_) + 1;
		                    h.AddExp(scr, expType, jumpFrame_ * el * 30);
		                    h.AddKirameki(jumpFrame_ * 50 + jumpFrame_ * el * 4);
		                    h.SubPhysical((jumpFrame_ + el) * PHYSICAL_MUL * subHPMul);
		                    h.AddExpMul(scr, expMulType, (modelID_ != 302 ? 100 : 50) * 2, false);

		                    // Clears the jump and switches to the landing sprite at frame 0; this
		                    // frame still returns false.
		                    jumpFrame_ = 0;
		                    jumpPow_ = 0;
		                    jumpHeight_ = 0;
					        step_ = 1;
					        h.overwriteSeb_ = landingSeb_;
					        h.frame_ = 0;
		                    return false;
		                }
		            }
		        } else if (step_ == 1) {
			        // Advances the landing sprite until it clamps at the last frame.
			        h.overwriteSeb_ = landingSeb_;
			        int max = apdat_.resWear_.seb[h.overwriteSeb_].GetMaxFrame();
		            frame_++;
		            if (max - 1 < frame_) {
		                frame_ = max - 1;
		                h.frame_ = frame_;
		                return true;
		            }
		        }
		        return false;
		    }

		    /// <summary>
		    /// Load must read the fields in exactly this order.
		    /// </summary>
		    public void Save(OutputStream os) {
		        StreamUtil.WriteInt(os, modelID_);
		        StreamUtil.WriteFloat(os, vx_);
		        StreamUtil.WriteFloat(os, vy_);
		        StreamUtil.WriteInt(os, step_);

		        StreamUtil.WriteInt(os, jumpSeb_);
		        StreamUtil.WriteInt(os, landingSeb_);
		        StreamUtil.WriteInt(os, frame_);
		        StreamUtil.WriteInt(os, jumpFrame_);
		        StreamUtil.WriteFloat(os, jumpPow_);
		        StreamUtil.WriteFloat(os, jumpHeight_);

		    }

		    public void Load(InputStream ism) {
		        modelID_ = StreamUtil.ReadInt(ism);
		        vx_ = StreamUtil.ReadFloat(ism);
		        vy_ = StreamUtil.ReadFloat(ism);
		        step_ = StreamUtil.ReadInt(ism);

		        jumpSeb_ = StreamUtil.ReadInt(ism);
		        landingSeb_ = StreamUtil.ReadInt(ism);
		        frame_ = StreamUtil.ReadInt(ism);
		        jumpFrame_ = StreamUtil.ReadInt(ism);
		        jumpPow_ = StreamUtil.ReadFloat(ism);
		        jumpHeight_ = StreamUtil.ReadFloat(ism);
		    }
		}

		/// <summary>
		/// Footprint node in a singly linked list through next_. life_ starts at lifeMax, 20 by
		/// default. The constructor leaves nextX_ and nextY_ at 0.
		/// </summary>
		public class FootPrints {
		    public FootPrints next_;
		    public int seb_;
		    public int frame_;
		    public int life_;
		    public int lifeMax_;
		    public int x_;
		    public int y_;
		    public int nextX_;
		    public int nextY_;

		    public FootPrints(int seb, int frame, int x, int y, int lifeMax = 20) {
		        seb_ = seb;
		        frame_ = frame;
		        life_ = lifeMax;
		        lifeMax_ = lifeMax;
		        x_ = x;
		        y_ = y;
		    }
		}

		public class LiftInfo {
		    public int id_;
		    public int Ax_;
		    public int Ay_;

		    public LiftInfo() {

		    }

		    /// <summary>
		    /// Copy constructor taking all three fields.
		    /// </summary>
		    public LiftInfo(LiftInfo info) {
		        id_ = info.id_;
		        Ax_ = info.Ax_;
		        Ay_ = info.Ay_;
		    }

		    public LiftInfo(int id, int ax, int ay) {
		        id_ = id;
		        Ax_ = ax;
		        Ay_ = ay;
		    }

		    /// <summary>
		    /// Load must read the fields in the same order.
		    /// </summary>
		    public void Save(OutputStream os) {
		        StreamUtil.WriteInt(os, id_);
		        StreamUtil.WriteInt(os, Ax_);
		        StreamUtil.WriteInt(os, Ay_);
		    }

		    public void Load(InputStream ism) {
		        id_ = StreamUtil.ReadInt(ism);
		        Ax_ = StreamUtil.ReadInt(ism);
		        Ay_ = StreamUtil.ReadInt(ism);
		    }
		}

		/// <summary>
		/// One waypoint of a planned trick path, with the sprite and frame to show there.
		/// </summary>
		public class TrickNode {
		    public const int DIR_LEFT = 0;
		    public const int DIR_CENTER = 1;
		    public const int DIR_RIGHT = 2;
		    public const int CURVE_LEFT_RIGHT = 0;
		    public const int CURVE_RIGHT_LEFT = 1;


		    /// <summary>
		    /// aryX_/aryY_ are the play-area cell and x_/y_ the pixel target. curve_ and frame_
		    /// stay -1 on non-curve nodes, and trickChipModelID_ is -1 without a ramp.
		    /// </summary>
		    public int aryX_;
		    public int aryY_;
		    public int trickChipModelID_;
		    public int x_;
		    public int y_;
		    public int curve_;
		    public int frame_;
		    public int dir_;
		    public int trickID_;

		    public TrickNode() {

		    }

		    public TrickNode(int aryX, int aryY, int trickChipModel, int x, int y, int trickID, int dir, int curve = -1, int frame = -1) {
		        aryX_ = aryX;
		        aryY_ = aryY;
		        trickChipModelID_ = trickChipModel;
		        x_ = x;
		        y_ = y;
		        curve_ = curve;
		        frame_ = frame;
		        dir_ = dir;
		        trickID_ = trickID;
		    }

		    /// <summary>
		    /// DIRS is indexed by the DIR_ constants: LEFT adds 1 to y, CENTER adds 1 to both,
		    /// RIGHT adds 1 to x. CURVES lists the direction pairs that map to the CURVE_ ids.
		    /// </summary>
		    public static int[][] DIRS = { new int[] { 0, 1 }, new int[] { 1, 1 }, new int[] { 1, 0 } };
		    public static int[][] CURVES = { new int[] { 0, 2 }, new int[] { 2, 0 } };

		    public data.ChipModel GetChipModel() {
		        // A negative model id means no ramp, so null is returned.
		        if (trickChipModelID_ < 0) {
		            return null;
		        }
		        return apdat_.chipModelList_[trickChipModelID_];
		    }

		    public data.Trick GetTrick() {
		        return apdat_.trickList_[trickID_];
		    }

		    public int GetSeb() {
		        data.Trick t = apdat_.trickList_[trickID_];
		        int seb = t.schussSeb_;
		        // Curve samples use curveSeb_[curve_]; all other nodes use schussSeb_.
		        if (curve_ != -1 && frame_ != -1) {
		            seb = t.curveSeb_[(int)curve_];
		        }
		        return seb;
		    }

		    public int GetFrame(HumanCustomer h) {
		        int frame = 0;
		        if (curve_ != -1 && frame_ != -1) {
		            frame = frame_;
		        } else {
		            // Non-curve nodes pick the frame from the ski angle in steps of 30, clamped to
		            // [0, max-1]: an angle of 75 gives 2. Truncating division maps -29 to 0, and
		            // the clamp handles lower angles.
		            int rank = h.ColSkiAngle(x_, y_) / 30;
		            int max = apdat_.resWear_.seb[GetSeb()].GetMaxFrame();
		            if (rank < 0) {
		                rank = 0;
		            }
		            if (max - 1 < rank) {
		                rank = max - 1;
		            }
		            return rank;
		        }
		        return frame;
		    }

		    /// <summary>
		    /// Load must read the fields in exactly this order.
		    /// </summary>
		    public void Save(OutputStream os) {
		        StreamUtil.WriteInt(os, aryX_);
		        StreamUtil.WriteInt(os, aryY_);
		        StreamUtil.WriteInt(os, trickChipModelID_);
		        StreamUtil.WriteInt(os, x_);
		        StreamUtil.WriteInt(os, y_);
		        StreamUtil.WriteInt(os, curve_);
		        StreamUtil.WriteInt(os, frame_);
		        StreamUtil.WriteInt(os, dir_);
		        StreamUtil.WriteInt(os, trickID_);
		    }

		    public void Load(InputStream ism) {
		        aryX_ = StreamUtil.ReadInt(ism);
		        aryY_ = StreamUtil.ReadInt(ism);
		        trickChipModelID_= StreamUtil.ReadInt(ism);
		        x_= StreamUtil.ReadInt(ism);
		        y_= StreamUtil.ReadInt(ism);
		        curve_= StreamUtil.ReadInt(ism);
		        frame_= StreamUtil.ReadInt(ism);
		        dir_= StreamUtil.ReadInt(ism);
		        trickID_= StreamUtil.ReadInt(ism);
		    }
		}
	}
}
