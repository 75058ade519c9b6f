/*
 * Draws the build-placement ghost, the animated selection frames on the isometric map, and a
 * minimap with its info bar. DrawBuildPreview picks what to draw from state_, and both frame
 * methods draw the four corner parts of sprite set 9 from resGame_. The minimap measures in map
 * pixels multiplied by MINI_SCALE; ground tiles go into the miniOffScreen_ static layer, and
 * markers are redrawn each frame at the offset from GetTouchOff. GetTouchPoint reuses that offset
 * and SCALE to turn a touch back into map pixels. miniMapInfo_ holds [value, frames since last
 * change] pairs that CreateMiniMapInfo builds, UpdateMiniMapInfo advances and DrawMiniMapInfoBar
 * shows.
 */
namespace form {
	public partial class GameForm : MapFormBase
	{
		/// <summary>
		/// Draws the ghost at curChip's screen position plus the offsets; state_ 1 uses buildNo_, 4
		/// uses replaceModel_, 3 draws buildNo_ without tint or extras, and 7 draws the lift
		/// placement stages.
		/// </summary>
		public void DrawBuildPreview(bririlin.unity.ui.Graphics g, game.map.Map map, game.map.MapChip curChip,
			int ofsX, int ofsY)
		{
			if (curChip == null)
			{
				return;
			}
			int a = curChip.x_ + ofsX;
			int b = curChip.y_ + ofsY;
			if (buildPush_ != null)
			{
				// The first entry of buildPush_ picks a vertical shift from BUILD_PUSH.
				b += BUILD_PUSH[buildPush_[0]];
			}
			if (state_ == 1 && buildNo_ != -1 || (state_ == 4 && replaceModel_ != null))
			{
				data.ChipModel c = MyFormBase.apdat_.chipModelList_[(state_ != 1) ? replaceModel_.id_ : buildNo_];
				// A non-empty list from BuildArea makes the whole ghost half transparent; the
				// alpha is cleared again after Draw.
				bool d = (0 < map.BuildArea(c, curChip.ax_, curChip.ay_, buildRotate_).Count);
				if (d)
				{
					ext.util.Lib.SetAlpha(g, 128);
				}
				if (c.IsGridBuildModel())
				{
					// Grid models snap to the 3x3 block holding the chip and anchor on its corner
					// cell. Example: ax 7, ay 4 gives e 6+2=8 and f 3+2=5, so a = 3*STEP_X and b =
					// 13*STEP_Y before the offsets.
					int e = curChip.ax_ / 3 * 3;
					int f = curChip.ay_ / 3 * 3;
					e += 2;
					f += 2;
					a = e * game.map.Map.STEP_X - f * game.map.Map.STEP_X;
					b = f * game.map.Map.STEP_Y + e * game.map.Map.STEP_Y;
					a += ofsX;
					b += ofsY;
					// b was recomputed above, so the push shift has to be added again.
					if (buildPush_ != null)
					{
						b += BUILD_PUSH[buildPush_[0]];
					}
				}
				c.Draw(g, a, b, buildRotate_, 0, buildLightColor_, buildEntrance_, buildExRotate_, 1f);
				if (d)
				{
					ext.util.Lib.ClearAlpha(g);
				}
				// The waiting count appears only when placing a new building of type 7 with hotel
				// type 5 or 3, and only when it is above zero.
				if (state_ == 1)
				{
					int h = 0;
					if (c.type_ == 7 && c.buildHotelType_ == 5)
					{
						h = MyFormBase.apdat_.player_.GetRoomWaitNum();
					}
					else if (c.type_ == 7 && c.buildHotelType_ == 3)
					{
						h = MyFormBase.apdat_.player_.GetLockerWaitNum();
					}
					if (0 < h)
					{
						MyFormBase.apdat_.player_.DrawWaitInfo(g, h, a + 5, b - 16);
					}
				}
			}
			else if (state_ == 3)
			{
				data.ChipModel i = MyFormBase.apdat_.chipModelList_[buildNo_];
				i.Draw(g, a, b, buildRotate_, 0, 0, -1, -1, 1f);
			}
			else if (state_ == 7)
			{
				// Lift editing has three stages: no nodes yet (start landing preview), liftEnd_
				// set (end preview), otherwise a plain shaft piece.
				if (editLift_.node_.Count <= 0)
				{
					System.Collections.Generic.List<game.map.MapChip> j = GetLiftSetPos(curChip.map_, curChip, editLift_, liftReverse_, false, true);
					// liftReverse_ chooses sprite 4 over 3, and a horizontally flipped sprite is
					// shifted 60 px right so it stays on the same spot.
					int k = (!liftReverse_) ? 3 : 4;
					int l = (!MyFormBase.apdat_.resLift_.seb[k].IsFlipHorizontal()) ? 0 : 60;
					if (liftModel_.type_ != 1)
					{
						// The animation steps one frame every 4 loop ticks and wraps at the
						// sprite's frame count; type 1 models skip this layer.
						MyFormBase.apdat_.resLift_.DrawSeb(g, a + l, b, k, loopCounter_ / 4 % MyFormBase.apdat_.resLift_.seb[k].GetMaxFrame());
					}
					// k is reused for the cover sprite; a negative index means the model has none.
					k = ((!liftReverse_) ? liftModel_.landingCoverSeb_ : liftModel_.landingCoverSebU_);
					if (0 <= k)
					{
						MyFormBase.apdat_.resLift_.DrawSeb(g, a + l, b, k, 0);
					}
					// The first chip from GetLiftSetPos gets a half-transparent shaft piece and a
					// head in style 2 or 4.
					if (0 < j.Count)
					{
						ext.util.Lib.SetAlpha(g, 128);
						MyFormBase.apdat_.resLift_.DrawSeb(g, j[0].x_ + ofsX, j[0].y_ + ofsY, 0);
						game.map.LiftSet.Node.DrawShaftHead(g, j[0].x_ + ofsX, j[0].y_ + ofsY, (!liftReverse_) ? 2 : 4);
						ext.util.Lib.ClearAlpha(g);
					}
				}
				else if (liftEnd_)
				{
					// standDir_ of the first node overrides the default: 19 when it is 1 and
					// reversed, 21 when it is not 1 and not reversed.
					int m = (!liftReverse_) ? 7 : 8;
					if (editLift_.node_[0].standDir_ == 1 && liftReverse_)
					{
						m = 19;
					}
					else if (editLift_.node_[0].standDir_ != 1 && !liftReverse_)
					{
						m = 21;
					}
					int n = (!MyFormBase.apdat_.resLift_.seb[m].IsFlipHorizontal()) ? 0 : 60;
					if (liftModel_.type_ != 1)
					{
						MyFormBase.apdat_.resLift_.DrawSeb(g, a + n, b, m, loopCounter_ / 4 % MyFormBase.apdat_.resLift_.seb[m].GetMaxFrame());
					}
					m = ((!liftReverse_) ? liftModel_.getOffCoverSeb_ : liftModel_.getOffCoverSebU_);
					if (0 <= m)
					{
						MyFormBase.apdat_.resLift_.DrawSeb(g, a + n, b, m, 0);
					}
				}
				else
				{
					MyFormBase.apdat_.resLift_.DrawSeb(g, a, b, 0);
					game.map.LiftSet.Node.DrawShaftHead(g, a, b, 0);
				}
			}
		}

		/// <summary>
		/// Turns a chip into a frame anchor, size and colour, then calls the overload with
		/// buildMode off. A develop area shows nothing until event flag 7 is set and covers 3x3
		/// from the develop anchor plus 2; it is green unless a check fails, which turns it red. A
		/// chip under a building gets the building's footprint from its parent anchor, green when
		/// the model's noBuild_ is 1 or the lift node reports IsDestruct.
		/// </summary>
		private void DrawChipFrame(bririlin.unity.ui.Graphics g, game.map.MapChip chip, int ofsX, int ofsY, bool check = true)
		{
			if (chip == null)
			{
				return;
			}
			int a = chip.ax_;
			int b = chip.ay_;
			int c = 1;
			int d = 1;
			bool e = false;
			bool f = false;
			if (chip.GetDevelopArea() != null)
			{
				if (!MyFormBase.apdat_.player_.CheckEventFlag(7))
				{
					return;
				}
				e = true;
				a = chip.GetDevelopAx() + 2;
				b = chip.GetDevelopAy() + 2;
				c = 3;
				d = 3;
				f = false;
				// With check false the worker, develop and money tests are skipped, so the area
				// stays green.
				if (check)
				{
					if (!MyFormBase.apdat_.player_.WorkerCheck(chip))
					{
						f = true;
					}
					else if (!chip.map_.CheckDevelop(chip))
					{
						f = true;
					}
					else
					{
						data.DevelopArea h = chip.GetDevelopArea();
						if (h == null || MyFormBase.apdat_.player_.GetMoney() < h.GetCost())
						{
							f = true;
						}
					}
				}
				// Red cancels green so the two bands are never both requested.
				if (f)
				{
					e = false;
				}
			}
			else if (chip.building_ != null)
			{
				c = chip.building_.width_;
				d = chip.building_.height_;
				a = chip.building_.parent_.ax_;
				b = chip.building_.parent_.ay_;
				if (chip.building_ is game.map.Building)
				{
					game.map.Building i = (game.map.Building)chip.building_;
					data.ChipModel j = i.GetModel();
					e = (j.noBuild_ == 1);
				}
				else if (chip.building_ is game.map.LiftSet.Node)
				{
					game.map.LiftSet.Node k = (game.map.LiftSet.Node)chip.building_;
					e = k.IsDestruct();
				}
			}
			DrawChipFrame(g, a, b, c, d, ofsX, ofsY, e, false, f);
		}

		/// <summary>
		/// ax/ay name the far corner; subtracting w-1 and h-1 moves it to the near corner so the
		/// parts span the footprint. Example: w 3, ax 8 gives corners at 6 and 8.
		/// </summary>
		private void DrawChipFrame(bririlin.unity.ui.Graphics g, int ax, int ay, int w, int h, int ofsX, int ofsY, bool green, bool buildMode, bool red = false)
		{
			ax -= w - 1;
			ay -= h - 1;
			// Frame animation advances every 8 loop ticks.
			int a = loopCounter_ / 8 % MyFormBase.apdat_.resGame_.seb[9].GetMaxFrame();
			int[][] b = MyFormBase.apdat_.resGame_.seb[9].GetSprites(a);
			bririlin.unity.ui.Image[] c = MyFormBase.apdat_.resGame_.img;
			// The pulse phase runs 0..19 (offset by 14 from buildTouchFrame_); scale grows from
			// 1.1 at phase 0 to 2.24 at phase 19 while alpha eases from 128 towards 0.
			int d = (buildTouchFrame_ + 14) % 20;
			float e = 1.1f + d * 0.06f;
			int f = bririlin.unity.graph.Graph.Easing(128, 0, 20, d, 0);
			// Parts 0..3 are placed at the near, +x, far and +y corners; any further parts stay at
			// the near corner.
			for (int i = 0; i < b.Length; i++)
			{
				int[] j = b[i];
				int k = ax;
				int l = ay;
				if (i == 0)
				{
				}
				else if (i == 1)
				{
					k += w - 1;
				}
				else if (i == 2)
				{
					k += w - 1;
					l += h - 1;
				}
				else if (i == 3)
				{
					l += h - 1;
				}
				// Each part holds: [1] image index, [2..5] source rect, [6..7] screen offset.
				int m = game.map.MapBase.GetIsometricX(k, l, game.map.Map.STEP_X) + ofsX + j[6];
				int n = game.map.MapBase.GetIsometricY(k, l, game.map.Map.STEP_Y) + ofsY + j[7];
				int o = j[3];
				// The image holds three equal vertical bands: plain, red, green; red is assigned
				// last, so it wins if both flags are set.
				int p = c[j[1]].GetHeight() / 3;
				if (green)
				{
					o = j[3] + p * 2;
				}
				if (red)
				{
					o = j[3] + p * 1;
				}
				g.DrawImage(c[j[1]], m, n, j[2], o, j[4], j[5]);
				if (buildMode)
				{
					g.SetRenderMode(1, f);
					int q = (int)(j[4] * e);
					int r = (int)(j[5] * e);
					// s and t are half the growth of the enlarged copy; their signs and doubling
					// differ per corner, so each enlarged copy sits at its own offset around the
					// frame.
					int s = (q - j[4]) / 2;
					int t = (r - j[5]) / 2;
					if (i == 0)
					{
						s = -s;
						t = -(t * 2);
					}
					else if (i == 1)
					{
						t = -t;
					}
					else if (i == 2)
					{
						s = -s;
					}
					else if (i == 3)
					{
						s = -(s * 2);
						t = -t;
					}
					g.DrawScaledImage(c[j[1]], m + s, n + t, q, r, j[2], o, j[4], j[5]);
					// Restores the default render mode after each pulse copy so later draws are
					// not blended.
					g.SetRenderMode();
				}
			}
		}

		/// <summary>
		/// Same corner drawing as the overload above, but always pulsing and never tinted; the
		/// frame starts at the chip, or is centred on it when chipOff is set. Example: chipOff with
		/// width 4 moves k back by 2, so the corners are at ax-2 and ax+1.
		/// </summary>
		private void DrawBuildFrame(bririlin.unity.ui.Graphics g, game.map.MapChip chip, int ofsX, int ofsY, int width, int height, bool reverse, bool chipOff)
		{
			int a;
			if (reverse)
			{
				// reverse swaps width and height for a rotated footprint.
				a = width;
				width = height;
				height = a;
			}
			int b = loopCounter_ / 8 % MyFormBase.apdat_.resGame_.seb[9].GetMaxFrame();
			int c = (buildTouchFrame_ + 14) % 20;
			float d = 1.1f + c * 0.06f;
			int e = bririlin.unity.graph.Graph.Easing(128, 0, 20, c, 0);
			int[][] f = MyFormBase.apdat_.resGame_.seb[9].GetSprites(b);
			bririlin.unity.ui.Image[] h = MyFormBase.apdat_.resGame_.img;
			for (int i = 0; i < f.Length; i++)
			{
				int[] j = f[i];
				int k = chip.ax_;
				int l = chip.ay_;
				if (chipOff)
				{
					k -= width / 2;
					l -= height / 2;
				}
				if (i == 0)
				{
				}
				else if (i == 1)
				{
					k += width - 1;
				}
				else if (i == 2)
				{
					k += width - 1;
					l += height - 1;
				}
				else if (i == 3)
				{
					l += height - 1;
				}
				int m = game.map.MapBase.GetIsometricX(k, l, game.map.Map.STEP_X) + ofsX + j[6];
				int n = game.map.MapBase.GetIsometricY(k, l, game.map.Map.STEP_Y) + ofsY + j[7];
				g.DrawImage(h[j[1]], m, n, j[2], j[3], j[4], j[5]);
				g.SetRenderMode(1, e);
				int o = (int)(j[4] * d);
				int p = (int)(j[5] * d);
				int q = (o - j[4]) / 2;
				int r = (p - j[5]) / 2;
				if (i == 0)
				{
					q = -q;
					r = -(r * 2);
				}
				else if (i == 1)
				{
					r = -r;
				}
				else if (i == 2)
				{
					q = -q;
				}
				else if (i == 3)
				{
					q = -(q * 2);
					r = -r;
				}
				g.DrawScaledImage(h[j[1]], m + q, n + r, o, p, j[2], j[3], j[4], j[5]);
				g.SetRenderMode();
			}
		}

		private float MINI_SCALE
		{
			get
			{
				// Map pixels to minimap pixels, so one STEP_X becomes 4 minimap pixels; SCALE is
				// its inverse, and the two multiply to 1.
				return (float)4 / game.map.Map.STEP_X;
			}
		}
		private float SCALE
		{
			get
			{
				return (float)game.map.Map.STEP_X / 4;
			}
		}

		private void CreateMiniOffScreen()
		{
			if (miniOffScreen_ == null)
			{
				// Created once; the offscreen then calls back into the two render methods and the
				// layout method below.
				miniOffScreen_ = bririlin.unity.graphics.Offscreen.CreateOffscreen(MiniMapRenderScreen, MiniMapStaticRender, MiniMapScreenLayout, 0);
			}
		}

		public void MiniMapScreenLayout(out int width, out int height, out bririlin.unity.ui.Image.Format format, out bririlin.unity.ui.Image.Filter filterMode)
		{
			width = MyFormBase.view_.GetGameWidth();
			height = MyFormBase.view_.GetGameHeight();
			format = bririlin.unity.ui.Image.Format.ARGB32;
			// The offscreen is screen sized, and Point filtering keeps the small tiles sharp.
			filterMode = bririlin.unity.ui.Image.Filter.Point;
		}

		/// <summary>
		/// Returns the shared GetMiniBBoxTmp_ array, which each call overwrites; callers must copy
		/// it if they keep it.
		/// </summary>
		public int[] GetMiniBBox()
		{
			game.map.Map a = (game.map.Map)MyFormBase.apdat_.player_.GetCurrentMap();
			GetMiniBBoxTmp_[0] = (int)(a.viewX_ * MINI_SCALE);
			GetMiniBBoxTmp_[1] = (int)(a.viewY_ * MINI_SCALE);
			GetMiniBBoxTmp_[2] = (int)(a.viewW_ * MINI_SCALE);
			GetMiniBBoxTmp_[3] = (int)(a.viewH_ * MINI_SCALE);
			return GetMiniBBoxTmp_;
		}

		/// <summary>
		/// Draws the static ground layer; outside state 9 it returns false and draws nothing.
		/// Clearing miniMapResetOffscreen_ here means RenderScreen re-renders statics only after
		/// the flag is set again.
		/// </summary>
		public bool MiniMapStaticRender(bririlin.unity.ui.Graphics g, bririlin.unity.graphics.Offscreen offscreen)
		{
			if (state_ != 9)
			{
				return false;
			}
			game.map.Map a = (game.map.Map)MyFormBase.apdat_.player_.GetCurrentMap();
			miniMapResetOffscreen_ = false;
			bririlin.unity.graphics.MeshManager b = g.GetMeshManager();
			b.SetDepth(100, false);
			int c = (int)(a.viewX_ * MINI_SCALE);
			int d = (int)(a.viewY_ * MINI_SCALE);
			int e = (int)(a.viewW_ * MINI_SCALE);
			int f = (int)(a.viewH_ * MINI_SCALE);
			bool h = MyFormBase.apdat_.GetTimeZone() == 3;
			g.SetImageClip(c, d, e, f);
			for (int k = 0; k < a.mapchips_.Length; k++)
			{
				for (int l = 0; l < a.mapchips_[k].Length; l++)
				{
					game.map.MapChip m = a.mapchips_[k][l];
					// Each chip steps 4 px in x and 2 px in y per index, giving 8x4 diamond tiles;
					// a bare slope of base type 3 is lifted 1 px.
					int n = l * 4 - k * 4;
					int o = k * 2 + l * 2;
					if (m.baseType_ == 3 && m.IsSlope() && m.building_ == null && m.develop_ == null)
					{
						o--;
					}
					// p is the tile frame: building type 7 gives 3, type 8 gives 6, a lift node
					// gives 5; any other building leaves 0 and falls through to the ground rules
					// below.
					int p = 0;
					bool q = true;
					if (m.building_ != null)
					{
						data.ChipModel r = m.building_.GetModel();
						if (m.building_ is game.map.Building)
						{
							if (r.type_ == 7)
							{
								p = 3;
							}
							else if (r.type_ == 8)
							{
								p = 6;
							}
						}
						else if (m.building_ is game.map.LiftSet.Node)
						{
							p = 5;
						}
					}
					if (p == 0)
					{
						// Chips with a negative groundID_ and no frame from a building are
						// skipped.
						if (m.groundID_ < 0)
						{
							continue;
						}
						if (m.baseType_ == 0 || m.baseType_ == 7)
						{
							p = 2;
						}
						else if (m.baseType_ == 6)
						{
							p = 0;
						}
						else if (m.baseType_ == 2)
						{
							if (m.IsFloor())
							{
								p = 1;
							}
							else if (m.groundID_ == 6)
							{
								p = 4;
							}
							else
							{
								if (m.building_ == null && (m.groundID_ == 0 || m.groundID_ == 1))
								{
									p = 0;
								}
								else
								{
									p = 2;
								}
							}
						}
						else if (m.GetDevelopArea() != null)
						{
							p = 2;
						}
						else if (m.groundID_ == 0 || m.groundID_ == 1)
						{
							p = 0;
						}
						else if (m.groundID_ == 6)
						{
							p = 4;
						}
					}
					// Tiles outside the scaled view rectangle are culled.
					if (!bririlin.unity.math.BririlinMath.CheckHitRect(n, o, 8, 4, c, d, e, f))
					{
						continue;
					}
					// Frames 1 and 3 are never tinted; otherwise, when GetTimeZone is 3, a chip
					// with nonzero lightArea_ is drawn through blend mode 2 at 200 grey.
					if (p == 1 || p == 3)
					{
						q = true;
					}
					else if (h)
					{
						q = (m.lightArea_ == 0);
					}
					if (!q)
					{
						g.PushBlendMode(2, 200, 200, 200, 255);
					}
					MyFormBase.apdat_.resMiniMap_.DrawSeb(g, n, o, 0, p);
					// Only the parent chip draws overlay frame 7, so a building of type 8 with
					// piste type 8 is marked once.
					if (m != null && m.building_ != null && m.building_ is game.map.Building && m.IsBuildParent())
					{
						data.ChipModel s = m.building_.GetModel();
						if (s.type_ == 8 && s.buildPisteType_ == 8)
						{
							MyFormBase.apdat_.resMiniMap_.DrawSeb(g, n, o, 0, 7);
						}
					}
					// Pops only when the matching push was made, keeping the blend stack balanced.
					if (!q)
					{
						g.PopBlendMode();
					}
				}
			}
			g.ClearImageClip();
			return true;
		}

		/// <summary>
		/// Per-frame minimap pass; returns false outside state 9. It draws the scaled background,
		/// positions the static layer at the GetTouchOff offset and re-renders it only when
		/// miniMapResetOffscreen_ is set.
		/// </summary>
		public bool MiniMapRenderScreen(bririlin.unity.ui.Graphics g, bririlin.unity.graphics.Offscreen offscreen)
		{
			if (state_ != 9)
			{
				return false;
			}
			game.map.Map a = (game.map.Map)MyFormBase.apdat_.player_.GetCurrentMap();
			int[] b = GetTouchOff();
			int c = b[0];
			int d = b[1];
			int e = a.GetHeightNum() * 2 + a.GetWidthNum() * 2;
			bririlin.unity.graphics.MeshManager f = g.GetMeshManager();
			f.SetDepth(0, false);
			MyFormBase.apdat_.DrawSebScale(g, 0, MapFormBase.VIEW_Y, MyFormBase.apdat_.resMiniMap_.seb[1], 0, MyFormBase.view_.GetGameWidth(), MyFormBase.view_.GetGameHeight());
			miniOffScreen_.SetStaticsTransform(c, d, 0, 1f, 1f);
			if (miniMapResetOffscreen_)
			{
				miniOffScreen_.RenderStatics();
			}
			// Markers get depth e+200, above the static layer's depth of 100.
			f.SetDepth(e + 200, false);
			g.SetColor(0, 0, 255);
			// The blue rectangle is the screen size in minimap pixels, centred on GetDrugPos; it
			// is also stored in miniTouchArea_.
			int h = (int)(GetDrugPos()[0] * MINI_SCALE + c);
			int i = (int)(GetDrugPos()[1] * MINI_SCALE + d);
			int j = (int)(MyFormBase.view_.GetGameWidth() * MINI_SCALE);
			int k = (int)(MyFormBase.view_.GetGameHeight() * MINI_SCALE);
			miniTouchArea_[0] = h - j / 2;
			miniTouchArea_[1] = i - k / 2;
			miniTouchArea_[2] = j - 1;
			miniTouchArea_[3] = k - 1;
			g.FillRect(h - 1, i - 1, 2f, 2f);
			g.DrawRect(h - j / 2, i - k / 2, j - 1, k - 1);
			for (int l = 0; l < MyFormBase.apdat_.player_.workers_.Count; l++)
			{
				game.WorkerManager m = MyFormBase.apdat_.player_.workers_[l];
				game.map.MapChip n = m.GetChip();
				// Worker icons are placed one map step down-right of the chip and shifted 8 left
				// and 16 up.
				MyFormBase.apdat_.DrawManageIcon(g, (float)((n.x_ + game.map.Map.STEP_X) * MINI_SCALE + c) - 8f, (float)((n.y_ + game.map.Map.STEP_Y) * MINI_SCALE + d) - 16f, 3, true);
			}
			g.SetColor(0, 0, 0);
			for (int o = 0; o < MyFormBase.apdat_.humans_.Length; o++)
			{
				for (int p = 0; p < MyFormBase.apdat_.humans_[o].Size(); p++)
				{
					game.HumanBase q = MyFormBase.apdat_.humans_[o].ElementAt(p);
					float r = q.x_ * MINI_SCALE + c - 1f;
					float s = q.y_ * MINI_SCALE + d - 1f;
					g.FillRect(r, s, 2f, 2f);
					// A marker is added for customers who have fallen down and for anyone walking
					// slowly.
					bool t = false;
					if (q is game.HumanCustomer && ((game.HumanCustomer)q).IsFallDown())
					{
						t = true;
					}
					if (q.IsSlowWalk())
					{
						t = true;
					}
					if (t)
					{
						MyFormBase.apdat_.resWindow_.DrawSeb(g, r - 4f, s - 14f, 52, 2);
					}
				}
			}
			for (int u = 0; u < a.buildAll_.Count; u++)
			{
				game.map.Building v = a.buildAll_[u];
				float w = (v.x_ + game.map.Map.STEP_X) * MINI_SCALE + c;
				float x = (v.y_ + game.map.Map.STEP_Y) * MINI_SCALE + d;
				// A harvest icon takes priority over the warning shown for missing stock or
				// noWay_.
				if (v.GetFirstHarvest() != null)
				{
					MyFormBase.apdat_.resCom_.DrawSeb(g, w, x - 2f, 89);
				}
				else if (!v.IsShopStockOk() || v.noWay_)
				{
					MyFormBase.apdat_.resWindow_.DrawSeb(g, w - 4f, x - 14f, 52, 2);
				}
			}
			for (int y = 0; y < a.liftSet_.Count; y++)
			{
				// Only lifts flagged noWay_ get a marker, at their first node's first area chip.
				if (!a.liftSet_[y].noWay_)
				{
					continue;
				}
				game.map.LiftSet.Node z = a.liftSet_[y].node_[0];
				game.map.MapChip ad = z.areaChips_[0][0];
				float ar = (ad.x_ + game.map.Map.STEP_X) * MINI_SCALE + c;
				float @as = (ad.y_ + game.map.Map.STEP_Y) * MINI_SCALE + d;
				MyFormBase.apdat_.resWindow_.DrawSeb(g, ar - 4f, @as - 14f, 52, 2);
			}
			return true;
		}

		/// <summary>
		/// Finds where the minimap's top-left sits on screen. x centres the scaled view rectangle
		/// horizontally. y follows the camera but is clamped to the centred position plus or minus
		/// j, half the amount the map is taller than the space below VIEW_Y. Example: map height
		/// 600 and space 500 give j 50 and a range of k-50..k+50; if it fits, j is 0 and y is
		/// fixed. Returns the shared GetTouchOffTmp_ array.
		/// </summary>
		private int[] GetTouchOff()
		{
			int a = (int)((MapFormBase.VIEW_X - camX_) * MINI_SCALE);
			int b = (int)((MapFormBase.VIEW_Y - camY_) * MINI_SCALE);
			game.map.Map c = (game.map.Map)MyFormBase.apdat_.player_.GetCurrentMap();
			int d = (int)(c.viewX_ * MINI_SCALE);
			int e = (int)(c.viewY_ * MINI_SCALE);
			int f = (int)(c.viewW_ * MINI_SCALE);
			int g = (int)(c.viewH_ * MINI_SCALE);
			a -= d;
			b += e;
			int h = (MyFormBase.view_.GetGameWidth() - f) / 2;
			int i = (MyFormBase.view_.GetGameHeight() - g) / 2 + MapFormBase.VIEW_Y;
			// This replaces the camera-based x computed above, so only y follows the camera.
			a = -(d - h);
			int j = 0;
			if (MyFormBase.view_.GetGameHeight() - MapFormBase.VIEW_Y < g)
			{
				j = (g - (MyFormBase.view_.GetGameHeight() - MapFormBase.VIEW_Y)) / 2;
			}
			int k = -(e - i);
			if (k + j < b)
			{
				b = k + j;
			}
			if (b < k - j)
			{
				b = k - j;
			}
			GetTouchOffTmp_[0] = a;
			GetTouchOffTmp_[1] = b;
			return GetTouchOffTmp_;
		}

		/// <summary>
		/// Returns null when the touch is outside the scaled view rectangle; otherwise it converts
		/// the touch to map pixels with SCALE, in the shared touchPoint_ array.
		/// </summary>
		private int[] GetTouchPoint(bririlin.unity.surface.TouchEvent e)
		{
			game.map.Map a = (game.map.Map)MyFormBase.apdat_.player_.GetCurrentMap();
			int[] b = GetTouchOff();
			int c = b[0];
			int d = b[1];
			int f = (int)(a.viewX_ * MINI_SCALE);
			int g = (int)(a.viewY_ * MINI_SCALE);
			int h = (int)(a.viewW_ * MINI_SCALE);
			int i = (int)(a.viewH_ * MINI_SCALE);
			if (bririlin.unity.math.BririlinMath.CheckHitPointRect(e.x, e.y, f + c, g + d, h, i))
			{
				int j = e.x - c;
				int k = e.y - d;
				touchPoint_[0] = (int)(j * SCALE);
				touchPoint_[1] = (int)(k * SCALE);
				return touchPoint_;
			}
			return null;
		}

		private void DrawMiniMapInfoBar(bririlin.unity.ui.Graphics g)
		{
			if (miniMapInfo_ == null)
			{
				return;
			}
			// The bar spans the screen minus both side margins; the 240 px text column is centred
			// in it and rows are 13 px apart.
			int a = MyFormBase.view_.GetGameWidth() - MyFormBase.view_.GetSideSoftWidth(false) * 2;
			g.PushOrigin(MyFormBase.view_.GetSideSoftWidth(false), MyFormBase.view_.GetGameHeight() - 44, false);
			ext.util.Lib.DrawWide(g, MyFormBase.apdat_.resWindow_, 42, 0, 0, a);
			int b = (a - 240) / 2;
			g.SetColor(main.AppData.COLOR_FONT_BLACK);
			for (int c = 0; c < miniMapInfo_.Length; c++)
			{
				int[] d = miniMapInfo_[c];
				int e = 4 + c * 13 - 1;
				string f = string.Empty;
				int h = d[0];
				int i = 0;
				// j picks the number style: 14 by default, 13 for a negative profit and for row 2;
				// i picks the layout and unit icon (0 uses icon 10, 1 uses icon 21).
				int j = 14;
				if (c == 1)
				{
					f = MyFormBase.LT("全体来客数");
					i = 1;
				}
				else if (c == 0)
				{
					f = (!MyFormBase.apdat_.IsSkiSeason()) ? MyFormBase.LT("全体利益") : MyFormBase.LT("ｼｰｽﾞﾝ売上(予想:<0>)", GetRankingRank());
					i = 0;
					if (h < 0)
					{
						j = 13;
					}
				}
				else if (c == 2)
				{
					f = MyFormBase.LT("転んだ回数");
					i = 1;
					j = 13;
				}
				g.SetColor(255, 255, 255);
				g.DrawString(f, b + 16, e);
				int k = b;
				int l = 240;
				if (i == 1)
				{
					// d[1], the frames since the value changed, drives the number animation.
					int[] m = ext.util.Lib.DrawNumAnime(g, h, k + l - 4 - 20 + 4, e + 1, 4, j, -1, game.BuildCommand.NUM_ANIME_TABLE, d[1], 1);
					MyFormBase.apdat_.resCom_.DrawSeb(g, m[0] + m[2] + 2, m[1] + 1, j, 21);
				}
				else if (i == 0)
				{
					int[] n = ext.util.Lib.DrawNumAnime(g, h, k + l - 4 - 20 + 2 + 4 - 2, e + 1, 4, j, -1, game.BuildCommand.NUM_ANIME_TABLE, d[1], 1);
					MyFormBase.apdat_.resCom_.DrawSeb(g, n[0] + n[2] + 2, n[1], j, 10);
				}
			}
			g.PopOrigin();
		}

		/// <summary>
		/// Adds the player's season value as a one-element long[] to the ranking entries, sorts
		/// them by GetRankingValue and reads off the player's place. The long[] is found by
		/// reference, so a tie cannot be confused with another entry. Example: five rankings with
		/// the player at index 2 give "3"; if it ends up last, the out-of-rank label is returned.
		/// </summary>
		private string GetRankingRank()
		{
			System.Collections.Generic.List<object> a = new System.Collections.Generic.List<object>();
			for (int b = 0; b < MyFormBase.apdat_.rankingList_.Length; b++)
			{
				a.Add(MyFormBase.apdat_.rankingList_[b]);
			}
			long[] c = new long[1]
			{
				MyFormBase.apdat_.player_.seasonInfo.GetValue(0)
			};
			a.Add(c);
			bool d = true;
			System.Collections.Generic.List<object> e = a;
			if (tt == null)
			{
				// The sort delegate is created once and cached in tt.
				tt = new ext.util.Lib.SortJudge(GetRankingValue);
			}
			ext.util.Lib.Sort(d, e, tt);
			if (a[a.Count - 1] == c)
			{
				return MyFormBase.LT("圏外");
			}
			return MyFormBase.LT("<0>位", a.IndexOf(c) + 1);
		}

		private void CreateMiniMapInfo()
		{
			// Three rows of [value, counter]: profit, count_[1] and count_[6], with every counter
			// starting at 0.
			miniMapInfo_ = java.util.JTool.MakeArray<int[][]>(3, 2);
			miniMapInfo_[0][0] = (int)MyFormBase.apdat_.player_.GetMonthProfit();
			miniMapInfo_[1][0] = MyFormBase.apdat_.player_.count_[1];
			miniMapInfo_[2][0] = MyFormBase.apdat_.player_.count_[6];
		}

		/// <summary>
		/// Call once per frame: a changed value is stored and its counter reset to 0; otherwise the
		/// counter grows. In ski season row 0 tracks the season value instead of monthly profit.
		/// </summary>
		private void UpdateMiniMapInfo()
		{
			if (miniMapInfo_ == null)
			{
				return;
			}
			for (int a = 0; a < miniMapInfo_.Length; a++)
			{
				int[] b = miniMapInfo_[a];
				int c = 0;
				if (a == 0)
				{
					c = ((!MyFormBase.apdat_.IsSkiSeason()) ? ((int)MyFormBase.apdat_.player_.GetMonthProfit()) : ((int)MyFormBase.apdat_.player_.seasonInfo.GetValue(0)));
				}
				if (a == 1)
				{
					c = MyFormBase.apdat_.player_.count_[1];
				}
				if (a == 2)
				{
					c = MyFormBase.apdat_.player_.count_[6];
				}
				if (c != b[0])
				{
					b[0] = c;
					b[1] = 0;
				}
				else
				{
					b[1]++;
				}
			}
		}

		private void MiniMapOnTouchCamera(int type, int v, bririlin.unity.surface.TouchEvent e)
		{
		}

		/// <summary>
		/// long[] gives its first element, a Ranking gives GetValue(0), and anything else ranks as
		/// 0.
		/// </summary>
		private static double GetRankingValue(object o)
		{
			if (o is long[])
			{
				return ((long[])o)[0];
			}
			if (o is data.Ranking)
			{
				data.Ranking a = (data.Ranking)o;
				return a.GetValue(0);
			}
			return (double)0f;
		}

		/// <summary>
		/// Copies a building's shop figures into fresh arrays so later changes to the building
		/// don't alter the copy; null nested arrays stay null.
		/// </summary>
		public class SaveShopInfo
		{
			public int[][] guestNum_;
			public long monthlyProfit_;
			public long monthlyCost_;
			public int[] foodProfit_;
			public int[] foodCost_;
			public int[] foodStock_;
			public int[][] harvestTime_;

			public SaveShopInfo(game.map.Building build)
			{
				if (build.guestNum_ != null)
				{
					guestNum_ = new int[build.guestNum_.Length][];
					for (int a = 0; a < build.guestNum_.Length; a++)
					{
						guestNum_[a] = CopyAry(build.guestNum_[a]);
					}
				}
				monthlyProfit_ = build.monthlyProfit_;
				monthlyCost_ = build.monthlyCost_;
				foodProfit_ = CopyAry(build.foodProfit_);
				foodCost_ = CopyAry(build.foodCost_);
				foodStock_ = CopyAry(build.foodStock_);
				if (build.harvestTime_ != null)
				{
					harvestTime_ = new int[build.harvestTime_.Length][];
					for (int b = 0; b < build.harvestTime_.Length; b++)
					{
						harvestTime_[b] = CopyAry(build.harvestTime_[b]);
					}
				}
			}

			/// <summary>
			/// Null stays null; the copy is one level deep, so jagged arrays are copied row by row
			/// by the caller.
			/// </summary>
			private static T[] CopyAry<T>(T[] src)
			{
				if (src == null)
				{
					return null;
				}
				T[] a = new T[src.Length];
				System.Array.Copy(src, a, src.Length);
				return a;
			}
		}
	}
}
