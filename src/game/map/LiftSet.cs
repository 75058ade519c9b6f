/*
 * Models a lift line on the map as an ordered list of nodes (a start, shaft nodes and an end) and
 * turns those nodes into a looping list of route points that carriages follow while picking up,
 * carrying and dropping off queued customers. UpdateLiftRoot must run after the nodes are placed,
 * because Lift objects hold only an index into their owner's liftRoot_. Links between lift sets
 * (liftLink_) are walked recursively to test reachable elevation ranks and to find the lowest set
 * that chains up to this one. Save and Load write and read the same field order, and LoadFinal
 * then resolves stored customer indexes against the global customer list.
 */
using System;
using bririlin.unity.ui;
using bririlin.unity.math;
using bririlin.unity.util;
using ext.util;
using System.Collections.Generic;
using bririlin.unity.m3d4.util3d;
using main;
using data;
using cfg;

namespace game.map
{
	public class LiftSet
	{
		/// <summary>
		/// Indexed by speedLevel_, so speedLevel_ is expected to stay in 0..4; the same level also
		/// scales cost, travel speed and animation frame division.
		/// </summary>
		public static string[] SPEED_LIST = {
			"ゆっくり",
			"普通",
			"やや速い",
			"速い",
			"とても速い"
		};
		/// <summary>
		/// Offsets used by ColRank, so a target counts as matched when it is within one of a rank
		/// (rank 3 matches 2, 3 and 4).
		/// </summary>
		private static int[] RANK_AREA = {
			-1,
			0,
			1
		};

		public bool noWay_;

		/// <summary>
		/// Ordered boarding node first and get-off node last; ax_, ay_ and parent_ read node_[0],
		/// so they throw on an empty list.
		/// </summary>
		public List<Node> node_ = new List<Node>();

		/// <summary>
		/// Carriages, rebuilt by UpdateLiftRoot or Load.
		/// </summary>
		public List<Lift> lift_ = new List<Lift>();

		/// <summary>
		/// Each entry is {x, y, state, timing, node type} as written by AddLiftRoot; carriages walk
		/// it in order and wrap from the last entry to the first.
		/// </summary>
		public List<int[]> liftRoot_ = new List<int[]>();

		/// <summary>
		/// Unique among the map's lift sets at construction time, taken from the save counter
		/// ints[12].
		/// </summary>
		public int id_;

		/// <summary>
		/// Shared by every instance and reassigned on each construction.
		/// </summary>
		private static AppData apdat_;

		public int modelID_;

		public int speedLevel_;

		/// <summary>
		/// Filled from the running counter testIndex_, which wraps before reaching int.MaxValue.
		/// </summary>
		public string testName_;

		private static int testIndex_;

		/// <summary>
		/// Two lists: index 0 holds rise links and index 1 down links, read through riseLink_ and
		/// downLink_.
		/// </summary>
		public List<LiftSet>[] liftLink_;

		/// <summary>
		/// These three are scratch marks shared by all lift sets of a map during GetLink, which
		/// resets them before each use.
		/// </summary>
		public int linkCost_;

		public bool linkFlag_;

		public bool linkSearch_;

		/// <summary>
		/// Cost is count × base × (1 + 5 × speed) / 4, rounded down to a multiple of 5. Example:
		/// base 7, 3 nodes, speed 1 gives 21 + 105 = 126, then 126 / 4 = 31, then 30.
		/// </summary>
		public int GetRunningCost()
		{
			int num = this.GetModel().buildRunningCost_;
			int num2 = this.node_.Count * num;
			num2 += this.node_.Count * (num * this.speedLevel_ * 5);
			num2 /= 4;
			return num2 / 5 * 5;
		}

		public int GetMood()
		{
			return this.GetModel().mood_ * this.node_.Count;
		}

		public string GetSpeedStr()
		{
			return LiftSet.SPEED_LIST[this.speedLevel_];
		}

		/// <summary>
		/// Per-update step length for MoveBase; level 0 gives 2.7875 and level 4 gives 5.575,
		/// exactly twice the base.
		/// </summary>
		public float GetSpeed()
		{
			return 2.7875f + this.speedLevel_ * 0.696875f;
		}

		public int ax_
		{
			get
			{
				return this.node_[0].ax_;
			}
		}

		public int ay_
		{
			get
			{
				return this.node_[0].ay_;
			}
		}

		public MapChip parent_
		{
			get
			{
				return this.node_[0].parent_;
			}
		}

		public List<LiftSet> riseLink_
		{
			get
			{
				return this.liftLink_[0];
			}
		}

		public List<LiftSet> downLink_
		{
			get
			{
				return this.liftLink_[1];
			}
		}

		/// <summary>
		/// Without a map no id is assigned, which is the path Load uses before reading id_. With a
		/// map the current counter value becomes the id, then the counter advances, wrapping via
		/// modulo, until it matches no id in map.liftSet_, so the next constructed set starts from
		/// a free value.
		/// </summary>
		public LiftSet(Map map = null)
		{
			this.testName_ = string.Empty + LiftSet.testIndex_;
			LiftSet.testIndex_ = (LiftSet.testIndex_ + 1) % int.MaxValue;
			LiftSet.apdat_ = AppData.GetInstance();
			if (map != null)
			{
				this.id_ = LiftSet.apdat_.save_.ints[12];
				while (true)
				{
					LiftSet.apdat_.save_.ints[12] = (LiftSet.apdat_.save_.ints[12] + 1) % int.MaxValue;
					bool flag = true;
					int num = 0;
					while (num < map.liftSet_.Count && flag)
					{
						if (map.liftSet_[num].id_ == LiftSet.apdat_.save_.ints[12])
						{
							flag = false;
						}
						num++;
					}
					if (flag)
					{
						break;
					}
				}
			}
		}

		/// <summary>
		/// True when the rank of the get-off node's chip, or of the top of any set reachable
		/// through rise links, lies within one of rank. Direct rise links are tested here first;
		/// deeper levels go through _CheckRank.
		/// </summary>
		public bool CheckRank(int rank)
		{
			Node node = this.node_[this.node_.Count - 1];
			MapChip parent_ = node.parent_;
			if (LiftSet.ColRank(parent_.GetElevationRank(), rank))
			{
				return true;
			}
			bool check = false;
			for (int num = 0; num < this.riseLink_.Count; num++)
			{
				LiftSet liftSet = this.riseLink_[num];
				if (LiftSet.ColRank(liftSet.node_[liftSet.node_.Count - 1].parent_.GetElevationRank(), rank))
				{
					return true;
				}
				LiftSet._CheckRank(ref check, liftSet, rank);
			}
			return check;
		}

		/// <summary>
		/// Depth-first over rise links; once check is set, every pending call returns at once.
		/// There are no visited marks, so it terminates only while the rise links contain no cycle.
		/// </summary>
		private static void _CheckRank(ref bool check, LiftSet set, int rank)
		{
			if (check)
			{
				return;
			}
			for (int num = 0; num < set.riseLink_.Count; num++)
			{
				LiftSet liftSet = set.riseLink_[num];
				Node node = liftSet.node_[liftSet.node_.Count - 1];
				MapChip parent_ = node.parent_;
				if (LiftSet.ColRank(parent_.GetElevationRank(), rank))
				{
					check = true;
					return;
				}
				LiftSet._CheckRank(ref check, liftSet, rank);
			}
		}

		/// <summary>
		/// Example: rank 5 against target 4 matches through the offset -1; against target 7 nothing
		/// matches and the result is false.
		/// </summary>
		private static bool ColRank(int rank, int target)
		{
			for (int num = 0; num < LiftSet.RANK_AREA.Length; num++)
			{
				if (rank + LiftSet.RANK_AREA[num] == target)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Returns the chain from the lowest set reachable through down links (judged by start-chip
		/// elevation) up to this set, lowest first. Example: if A's down link is B and B's is C,
		/// with C lowest, the result is [C, B, A]. If nothing lower exists the list is just [this].
		/// </summary>
		public List<LiftSet> GetLink()
		{
			List<LiftSet> list = new List<LiftSet>();
			LiftSet.MinLinkSearch minLinkSearch = new LiftSet.MinLinkSearch();
			minLinkSearch.min_ = this.node_[0].parent_.GetElevation();
			minLinkSearch.link_ = this;
			// Clearing linkSearch_ on every set first is required; GetMinLink skips any set still
			// marked from an earlier search.
			foreach (LiftSet liftSet in this.node_[0].parent_.map_.liftSet_)
			{
				liftSet.linkSearch_ = false;
			}
			this.GetMinLink(this, minLinkSearch);
			LiftSet link_ = minLinkSearch.link_;
			List<LiftSet> list2 = this.node_[0].parent_.map_.liftSet_;
			for (int num2 = 0; num2 < list2.Count; num2++)
			{
				list2[num2].linkCost_ = 2147483647;
				list2[num2].linkFlag_ = false;
			}
			list.Add(link_);
			if (link_ == this)
			{
				return list;
			}
			// Flags one rise path from the lowest set to this set, so the walk below only needs to
			// follow flagged entries.
			this.SetLinkFlag(link_, this);
			List<LiftSet> riseLink_ = link_.riseLink_;
			// Each flagged set is appended and the walk continues from its rise links until this
			// set is reached, so it depends on SetLinkFlag having marked a path that ends here.
			while (true)
			{
				for (int num3 = 0; num3 < riseLink_.Count; num3++)
				{
					if (riseLink_[num3].linkFlag_)
					{
						list.Add(riseLink_[num3]);
						if (riseLink_[num3] == this)
						{
							return list;
						}
						riseLink_ = riseLink_[num3].riseLink_;
					}
				}
			}
		}

		/// <summary>
		/// From start's rise links, picks the first entry from which goal is reachable, flags it
		/// and descends into it, stopping after goal itself is flagged.
		/// </summary>
		private void SetLinkFlag(LiftSet start, LiftSet goal)
		{
			List<LiftSet> list = start.riseLink_;
			while (true)
			{
				for (int num = 0; num < list.Count; num++)
				{
					if (this.IsConnectLink(list[num], goal))
					{
						list[num].linkFlag_ = true;
						if (list[num] == goal)
						{
							return;
						}
						list = list[num].riseLink_;
						break;
					}
				}
			}
		}

		/// <summary>
		/// Plain depth-first reachability over rise links; start equal to goal counts as connected.
		/// </summary>
		private bool IsConnectLink(LiftSet start, LiftSet goal)
		{
			if (start == goal)
			{
				return true;
			}
			for (int num = 0; num < start.riseLink_.Count; num++)
			{
				LiftSet liftSet = start.riseLink_[num];
				if (liftSet == goal)
				{
					return true;
				}
				if (this.IsConnectLink(liftSet, goal))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Depth-first over down links, marking linkSearch_ so each set is visited once; keeps the
		/// set whose start chip has the lowest elevation, and on a tie the one found first stays,
		/// because the comparison is strict.
		/// </summary>
		private void GetMinLink(LiftSet set, LiftSet.MinLinkSearch search)
		{
			for (int num = 0; num < set.downLink_.Count; num++)
			{
				LiftSet liftSet = set.downLink_[num];
				if (!liftSet.linkSearch_)
				{
					liftSet.linkSearch_ = true;
					if (liftSet.node_[0].parent_.GetElevation() < search.min_)
					{
						search.min_ = liftSet.node_[0].parent_.GetElevation();
						search.link_ = liftSet;
					}
					this.GetMinLink(liftSet, search);
				}
			}
		}

		public Node GetGetOffNode()
		{
			return this.node_[this.node_.Count - 1];
		}

		public Node GetGetOnNode()
		{
			return this.node_[0];
		}

		/// <summary>
		/// Decided by the first node's standDir_; it flips the direction carriages step through
		/// liftRoot_ and selects the reversed sprite sets.
		/// </summary>
		public bool Reverse()
		{
			return this.node_[0].standDir_ != 1;
		}

		/// <summary>
		/// All carriages must pass UpdateCheck first; if any one is holding at a ride point, the
		/// whole set, node animation included, skips this tick, so carriages keep their spacing.
		/// </summary>
		public void Update()
		{
			for (int num = 0; num < this.lift_.Count; num++)
			{
				if (!this.lift_[num].UpdateCheck())
				{
					return;
				}
			}
			for (int num2 = 0; num2 < this.node_.Count; num2++)
			{
				this.node_[num2].Update();
			}
			for (int num3 = 0; num3 < this.lift_.Count; num3++)
			{
				this.lift_[num3].Update();
			}
		}

		/// <summary>
		/// Adds the cost divided by 24, rounded half up. Example: cost 30 gives 1.25 + 0.5, which
		/// truncates to 1; cost 36 gives exactly 2.
		/// </summary>
		public void UpdateRunningCost(Map map)
		{
			float num = this.GetRunningCost() / 24f + 0.5f;
			map.liftRunningCost_ += (int)num;
		}

		public LiftModel GetModel()
		{
			return LiftSet.apdat_.liftModelList_[this.modelID_];
		}

		/// <summary>
		/// Rebuilds the route and carriages. A forward pass over the nodes adds one side's points
		/// and a backward pass adds the other side's, so wrapping from the last point to the first
		/// closes the loop. On a reversed set the state tags swap between the passes.
		/// </summary>
		public void UpdateLiftRoot()
		{
			this.liftRoot_ = new List<int[]>();
			this.lift_ = new List<Lift>();
			bool flag = this.node_[0].standDir_ != 1;
			for (int num = 0; num < this.node_.Count; num++)
			{
				Node node = this.node_[num];
				// GetWirePos returns a buffer owned by the node, so the coordinates are copied
				// into locals before the node is queried again.
				int[][] wirePos = node.GetWirePos(false, 0, 0);
				int num2 = wirePos[0][0];
				int num3 = wirePos[0][1];
				if (flag)
				{
					this.AddLiftRoot(this.node_[num], num2, num3, 1, 0);
				}
				else
				{
					// Only the last node on a non-reversed forward pass gets timing 4; the
					// reversed set applies it in the backward pass instead.
					this.AddLiftRoot(this.node_[num], num2, num3, 0, (num != this.node_.Count - 1) ? 0 : 4);
				}
				// For end nodes, sprite offsets from index 6 onward become route points with their
				// timing taken from array[2]. On a horizontally flipped sprite set they are read
				// from the end backwards and shifted 60 to the right. A carriage sits at sprite 8.
				if (this.node_[num].type_ == 2 || this.node_[num].type_ == 3)
				{
					Node n = this.node_[num];
					int num4 = (n.standDir_ != 1) ? 10 : 9;
					if (n.type_ == 3)
					{
						num4 = ((n.standDir_ != 1) ? 20 : 22);
					}
					int[][] sprites = LiftSet.apdat_.resLift_.seb[num4].GetSprites(0);
					int num5 = (!LiftSet.apdat_.resLift_.seb[num4].IsFlipHorizontal()) ? 0 : 60;
					for (int i = 6; i < sprites.Length; i++)
					{
						int[] array = sprites[i];
						if (0 < num5)
						{
							array = sprites[sprites.Length - 1 - (i - 6)];
						}
						int num6 = n.x_ + array[6] + num5;
						int num7 = n.y_ + array[7];
						if (flag)
						{
							this.AddLiftRoot(this.node_[num], num6, num7, (i >= 10) ? 0 : 1, array[2]);
						}
						else
						{
							this.AddLiftRoot(this.node_[num], num6, num7, (i < 10) ? 0 : 1, array[2]);
						}
						if (i == 8)
						{
							// The carriage's index is the route point just added, so it starts
							// exactly on that point.
							this.lift_.Add(new Lift(this, num6, num7, this.liftRoot_.Count - 1));
						}
					}
					// End nodes skip the carriage and front-wire step below.
					continue;
				}
				// Shaft nodes place a carriage at their back wire point and then add their front
				// wire point. The start node adds only its back point in this pass.
				if (this.node_[num].type_ != 0)
				{
					this.lift_.Add(new Lift(this, num2, num3, this.liftRoot_.Count - 1));
					wirePos = node.GetWirePos(true, 0, 0);
					int num8 = wirePos[0][0];
					int num9 = wirePos[0][1];
					if (flag)
					{
						this.AddLiftRoot(this.node_[num], num8, num9, 1, 0);
					}
					else
					{
						this.AddLiftRoot(this.node_[num], num8, num9, 0, 0);
					}
				}
			}
			// The backward pass adds point 3 of each node's front wires from last to first; on a
			// reversed set the last node gets timing 4 here.
			for (int j = this.node_.Count - 1; j >= 0; j--)
			{
				bool flag2 = this.node_[j].type_ == 1;
				int[][] wirePos2 = this.node_[j].GetWirePos(true, 0, 0);
				int num10 = wirePos2[3][0];
				int num11 = wirePos2[3][1];
				if (flag)
				{
					this.AddLiftRoot(this.node_[j], num10, num11, 0, (j != this.node_.Count - 1) ? 0 : 4);
				}
				else
				{
					this.AddLiftRoot(this.node_[j], num10, num11, 1, 0);
				}
				// Type 2 nodes add nothing more on this side; their points came from the sprite
				// loop in the forward pass.
				if (this.node_[j].type_ != 2)
				{
					// The start node's sprite points are added from the last sprite down to index
					// 6, mirroring the forward order of the end node; a carriage is placed at
					// sprite 8.
					if (this.node_[j].type_ == 0)
					{
						Node n2 = this.node_[j];
						int num12 = (n2.standDir_ != 1) ? 14 : 13;
						int[][] sprites2 = LiftSet.apdat_.resLift_.seb[num12].GetSprites(0);
						int num13 = (!LiftSet.apdat_.resLift_.seb[num12].IsFlipHorizontal()) ? 0 : 60;
						for (int k = sprites2.Length - 1; k >= 6; k--)
						{
							int[] array2 = sprites2[k];
							if (0 < num13)
							{
								array2 = sprites2[sprites2.Length - 1 - k + 6];
							}
							int num14 = n2.x_ + array2[6] + num13;
							int num15 = n2.y_ + array2[7];
							if (flag)
							{
								this.AddLiftRoot(this.node_[j], num14, num15, (k < 6) ? 0 : 1, array2[2]);
							}
							else
							{
								this.AddLiftRoot(this.node_[j], num14, num15, (6 >= k) ? 0 : 1, array2[2]);
							}
							if (k == 8)
							{
								this.lift_.Add(new Lift(this, num14, num15, this.liftRoot_.Count - 1));
							}
						}
					}
					else
					{
						wirePos2 = this.node_[j].GetWirePos(false, 0, 0);
						int num16 = wirePos2[3][0];
						int num17 = wirePos2[3][1];
						if (flag)
						{
							this.AddLiftRoot(this.node_[j], num16, num17, 0, 0);
						}
						else
						{
							this.AddLiftRoot(this.node_[j], num16, num17, 1, 0);
						}
					}
					// Shaft nodes also get a carriage on the back-side point just added.
					if (flag2)
					{
						wirePos2 = this.node_[j].GetWirePos(false, 0, 0);
						int num18 = wirePos2[3][0];
						int num19 = wirePos2[3][1];
						this.lift_.Add(new Lift(this, num18, num19, this.liftRoot_.Count - 1));
					}
				}
			}
			// Must run after the route is complete, because SetDir reads the next route point.
			for (int l = 0; l < this.lift_.Count; l++)
			{
				this.lift_[l].SetDir();
			}
		}

		/// <summary>
		/// Index 4 (node type) is read by GetHeightRatio, GetDepthY and Lift.Draw to tell where a
		/// carriage is travelling.
		/// </summary>
		private void AddLiftRoot(Node node, int x, int y, int state, int timing = 0)
		{
			this.liftRoot_.Add(new int[]
			{
				x,
				y,
				state,
				timing,
				node.type_
			});
		}

		/// <summary>
		/// Joins each node's front wire points to the next node's back wire points. Pairs (0,1) and
		/// (2,3) each draw a black line and a grey line, and a pair is drawn only when one of its
		/// endpoints lies inside the given rectangle.
		/// </summary>
		public void DrawWire(Graphics g, int ofsX, int ofsY, int bx, int by, int bw, int bh)
		{
			for (int num = 0; num < this.node_.Count - 1; num++)
			{
				int[][] wirePos = this.node_[num].GetWirePos(true, ofsX, ofsY);
				// The two arrays belong to different nodes, so both stay valid at the same time
				// despite the per-node buffer.
				int[][] wirePos2 = this.node_[num + 1].GetWirePos(false, ofsX, ofsY);
				for (int num2 = 0; num2 < wirePos.Length; num2 += 2)
				{
					int[] array = wirePos[num2];
					int[] array2 = wirePos2[num2];
					bool flag = BririlinMath.CheckHitPointRect(array[0], array[1], bx, by, bw, bh);
					bool flag2 = BririlinMath.CheckHitPointRect(array2[0], array2[1], bx, by, bw, bh);
					if (flag || flag2)
					{
						g.SetColor(0, 0, 0);
						g.DrawLine(array[0], array[1], array2[0], array2[1], 1f);
						array = wirePos[num2 + 1];
						array2 = wirePos2[num2 + 1];
						g.SetColor(162, 162, 162);
						g.DrawLine(array[0], array[1], array2[0], array2[1], 1f);
					}
				}
			}
		}

		/// <summary>
		/// Draws covers for start and end nodes only; a model value below 0 means no cover. Skipped
		/// entirely when MyConfig.GONDOLACHECK is set.
		/// </summary>
		public void DrawCover(Graphics g, int ofsX, int ofsY)
		{
			if (MyConfig.GONDOLACHECK)
			{
				return;
			}
			for (int num = 0; num < this.node_.Count; num++)
			{
				Node node = this.node_[num];
				if (node.type_ != 1)
				{
					LiftModel model = this.GetModel();
					int num2 = -1;
					if (node.type_ == 0)
					{
						num2 = ((node.standDir_ != 1) ? model.landingCoverSebU_ : model.landingCoverSeb_);
					}
					else if (node.IsTypeEnd())
					{
						num2 = ((node.standDir_ != 1) ? model.getOffCoverSebU_ : model.getOffCoverSeb_);
					}
					if (num2 >= 0)
					{
						bool flag = false;
						int num3 = 0;
						// When the build command targets this chip, frames 0 to 4 lift the cover
						// by 1, 5, 6, 5 and 1 pixels, and the brightness follows Lib.Sin of the
						// frame. Otherwise the cover is tinted by the light map at the chip.
						if (LiftSet.apdat_.frmGame_.buildCommand_ != null && LiftSet.apdat_.frmGame_.buildCommand_.CheckObject(node.parent_))
						{
							if (LiftSet.apdat_.frmGame_.buildCommand_.frame_ == 0)
							{
								num3--;
							}
							if (LiftSet.apdat_.frmGame_.buildCommand_.frame_ == 1)
							{
								num3 -= 5;
							}
							if (LiftSet.apdat_.frmGame_.buildCommand_.frame_ == 2)
							{
								num3 -= 6;
							}
							if (LiftSet.apdat_.frmGame_.buildCommand_.frame_ == 3)
							{
								num3 -= 5;
							}
							if (LiftSet.apdat_.frmGame_.buildCommand_.frame_ == 4)
							{
								num3--;
							}
							int num4 = 127 + (int)(64f * (ext.util.Lib.Sin(15 * LiftSet.apdat_.frmGame_.buildCommand_.frame_) + 1f));
							g.PushBlendMode(2, num4, num4, num4, 255);
							flag = true;
						}
						else if (node.parent_ != null)
						{
							UnityEngine.Color color = node.parent_.map_.lightMap_[node.parent_.ay_][node.parent_.ax_];
							g.PushBlendMode(2, (int)(color.r * 255f), (int)(color.g * 255f), (int)(color.b * 255f), 255);
							flag = true;
						}
						int num5 = (!LiftSet.apdat_.resLift_.seb[num2].IsFlipHorizontal()) ? 0 : 60;
						LiftSet.apdat_.resLift_.DrawSeb(g, node.x_ + ofsX + num5, node.y_ + ofsY + num3, num2, 0, LiftSet.apdat_.resLift_.seb[num2].GetLayersNum() - 2);
						// Pops only when a blend mode was pushed, keeping the push and pop calls
						// balanced.
						if (flag)
						{
							g.PopBlendMode();
						}
					}
				}
			}
		}

		/// <summary>
		/// Sets each shaft node's head tilt from the slope of the wires around it. With both
		/// neighbours, the two powers are signed by direction and averaged with integer division.
		/// Example: -2 and +1 give 0, so there is no tilt; -2 and -2 give direction 3 with power 2.
		/// The result is clamped to 2. A shaft with no next node uses only the previous one.
		/// </summary>
		public void AdjustShaftHead()
		{
			List<Node> list = this.node_;
			for (int num = 0; num < this.node_.Count; num++)
			{
				Node node = list[num];
				if (node.type_ == 1)
				{
					Node target = (num + 1 >= list.Count) ? null : list[num + 1];
					Node target2 = list[num - 1];
					if (target != null && target2 != null)
					{
						int[] shaftHeadPow = LiftSet.GetShaftHeadPow(node, target2);
						int[] shaftHeadPow2 = LiftSet.GetShaftHeadPow(target, node);
						int num2 = shaftHeadPow[0];
						int num3 = shaftHeadPow[1];
						int num4 = shaftHeadPow2[0];
						int num5 = shaftHeadPow2[1];
						int num6 = 0;
						int num7 = 1;
						if (num3 != 0 || num5 != 0)
						{
							if (num2 == 3)
							{
								num3 = -num3;
							}
							if (num4 == 3)
							{
								num5 = -num5;
							}
							num6 = (num3 + num5) / 2;
							if (num6 < 0)
							{
								num7 = 3;
							}
							num6 = Math.Abs(num6);
							if (2 < num6)
							{
								num6 = 2;
							}
						}
						LiftSet.SetShaftHeadDir(node, new int[]
						{
							num7,
							Math.Abs(num6)
						});
					}
					else if (target2 != null)
					{
						int[] shaftHeadPow3 = LiftSet.GetShaftHeadPow(node, target2);
						LiftSet.SetShaftHeadDir(node, shaftHeadPow3);
					}
				}
			}
		}

		/// <summary>
		/// Uses the x part of the unit vector ×100, truncated: 70 or more gives power 2, 37 or more
		/// gives 1, anything less gives 0. The direction is 3 for negative x, otherwise 1. Example:
		/// dx -3, dy 4 gives -0.6, so 60, power 1, direction 3.
		/// </summary>
		private static int[] GetShaftHeadPow(Node node, Node target)
		{
			float num = node.x_ - target.x_;
			float num2 = node.y_ - target.y_;
			float num3 = (float)Math.Sqrt((double)(num * num + num2 * num2));
			num /= num3;
			num2 /= num3;
			int num4 = (int)Math.Abs(num * 100f);
			int num5 = 0;
			if (70 <= num4)
			{
				num5 = 2;
			}
			else if (37 <= num4)
			{
				num5 = 1;
			}
			return new int[]
			{
				!(num < 0f) ? 1 : 3,
				num5
			};
		}

		/// <summary>
		/// Maps power 0 to 0, direction 3 to 1 or 2, and direction 1 to 3 or 4. That value selects
		/// the sprite frame in GetWirePos and the source column in DrawShaftHead.
		/// </summary>
		private static void SetShaftHeadDir(Node node, int[] info)
		{
			int num = info[0];
			int num2 = info[1];
			if (num2 == 0)
			{
				node.shaftDir_ = 0;
			}
			else if (num == 3)
			{
				if (num2 == 1)
				{
					node.shaftDir_ = 1;
				}
				if (num2 == 2)
				{
					node.shaftDir_ = 2;
				}
			}
			else
			{
				if (num2 == 1)
				{
					node.shaftDir_ = 3;
				}
				if (num2 == 2)
				{
					node.shaftDir_ = 4;
				}
			}
		}

		/// <summary>
		/// Each row is [ax, ay, standDir]. The first row becomes the start, the last the end and
		/// the rest shafts. Every node is installed as its chip's building_ with its area set. The
		/// route is not built here, so UpdateLiftRoot is still needed.
		/// </summary>
		public static LiftSet UnPack(Map map, string str)
		{
			StringArrayStream stringArrayStream = new StringArrayStream(str);
			int[][] doubleArray = stringArrayStream.GetDoubleArray();
			LiftSet liftSet = new LiftSet(map);
			for (int i = 0; i < doubleArray.Length; i++)
			{
				MapChip mapChip = map.mapchips_[doubleArray[i][1]][doubleArray[i][0]];
				Node node = new Node(mapChip, liftSet);
				node.standDir_ = (sbyte)doubleArray[i][2];
				if (i == 0)
				{
					node.type_ = 0;
				}
				else if (i == doubleArray.Length - 1)
				{
					node.type_ = 2;
				}
				else
				{
					node.type_ = 1;
				}
				mapChip.building_ = node;
				mapChip.building_.SetArea(map);
				liftSet.node_.Add(node);
			}
			return liftSet;
		}

		/// <summary>
		/// Field order must match Load exactly.
		/// </summary>
		public void Save(java.io.OutputStream os)
		{
			StreamUtil.WriteInt(os, this.id_);
			StreamUtil.WriteInt(os, this.modelID_);
			StreamUtil.WriteInt(os, this.node_.Count);
			for (int num = 0; num < this.node_.Count; num++)
			{
				Node node = this.node_[num];
				StreamUtil.WriteInt(os, node.parent_.ax_);
				StreamUtil.WriteInt(os, node.parent_.ay_);
				StreamUtil.WriteInt(os, node.type_);
				StreamUtil.WriteByte(os, node.standDir_);
			}
			StreamUtil.WriteInt(os, this.lift_.Count);
			for (int num2 = 0; num2 < this.lift_.Count; num2++)
			{
				this.lift_[num2].Save(os);
			}
			StreamUtil.WriteInt(os, this.liftRoot_.Count);
			for (int num3 = 0; num3 < this.liftRoot_.Count; num3++)
			{
				Lib.WriteIntArray(os, this.liftRoot_[num3]);
			}
			StreamUtil.WriteInt(os, this.speedLevel_);
		}

		/// <summary>
		/// Reads the same order Save writes. Carriages are created with a placeholder position and
		/// then loaded, and their customers stay as indexes until LoadFinal.
		/// </summary>
		public void Load(java.io.InputStream ism, Map map)
		{
			this.id_ = StreamUtil.ReadInt(ism);
			this.modelID_ = StreamUtil.ReadInt(ism);
			this.node_ = new List<Node>();
			int num = StreamUtil.ReadInt(ism);
			for (int num2 = 0; num2 < num; num2++)
			{
				int ax = StreamUtil.ReadInt(ism);
				int ay = StreamUtil.ReadInt(ism);
				MapChip mapChip = map.mapchips_[ay][ax];
				Node node = new Node(mapChip, this);
				node.type_ = StreamUtil.ReadInt(ism);
				node.standDir_ = StreamUtil.ReadByte(ism);
				mapChip.building_ = node;
				mapChip.building_.SetArea(map);
				this.node_.Add(node);
			}
			this.lift_ = new List<Lift>();
			num = StreamUtil.ReadInt(ism);
			for (int num3 = 0; num3 < num; num3++)
			{
				Lift lift = new Lift(this, 0f, 0f, 0);
				lift.Load(ism);
				this.lift_.Add(lift);
			}
			this.liftRoot_ = new List<int[]>();
			num = StreamUtil.ReadInt(ism);
			for (int num4 = 0; num4 < num; num4++)
			{
				this.liftRoot_.Add(Lib.ReadIntArray(ism));
			}
			this.speedLevel_ = StreamUtil.ReadInt(ism);
		}

		/// <summary>
		/// Must run only after the global customer list is loaded, because each carriage resolves
		/// stored indexes into it.
		/// </summary>
		public void LoadFinal()
		{
			for (int i = 0; i < this.lift_.Count; i++)
			{
				this.lift_[i].LoadFinal();
			}
		}

		/// <summary>
		/// Running minimum elevation and its set, shared across the recursive GetMinLink calls.
		/// </summary>
		private class MinLinkSearch
		{
			public int min_;

			public LiftSet link_;
		}

		/// <summary>
		/// A carriage. The HumanBase overrides below do nothing; its movement goes through
		/// UpdateCheck and Update, both called from LiftSet.Update.
		/// </summary>
		public class Lift : HumanBase
		{
			/// <summary>
			/// STATE values match route-point state, and TIMING values match route-point timing as
			/// read by ArriveScript.
			/// </summary>
			public const int STATE_RISE = 0;

			public const int STATE_DOWN = 1;

			public const int TIMING_NONE = 0;

			public const int TIMING_MOVE = 1;

			public const int TIMING_RIDE = 2;

			public const int TIMING_GET_OFF = 3;

			public const int TIMING_GET_OFF_SOON = 4;

			private static AppData apdat_;

			/// <summary>
			/// The owning set; index_ is the route point last reached in parent_.liftRoot_.
			/// </summary>
			private LiftSet parent_;

			/// <summary>
			/// Customers assigned to this carriage; liftState_ 2 marks a customer ready to be
			/// seated and 3 a seated one.
			/// </summary>
			public List<HumanCustomer> humans_ = new List<HumanCustomer>();

			/// <summary>
			/// Only saved and loaded in the shown code.
			/// </summary>
			public bool rise_;

			public float x_;

			public float y_;

			/// <summary>
			/// This tick's step as set by MoveBase; Update adds it to the position.
			/// </summary>
			public float vx_;

			public float vy_;

			public int index_;

			public int dir_;

			/// <summary>
			/// Cached by MoveBase so the velocity is reused while the goal and speed stay the same.
			/// </summary>
			private float oldRapid_;

			private float oldVx_;

			private float oldVy_;

			private float oldGoalX_;

			private float oldGoalY_;

			/// <summary>
			/// Indexes into the global customer list, held between Load and LoadFinal.
			/// </summary>
			private List<int> loadFinalHumanIndex_;

			/// <summary>
			/// int.MaxValue means not yet read; the first constructor call fills it from sprite
			/// field 5 of sprite set 0.
			/// </summary>
			public static int HEIGHT = int.MaxValue;

			public static int DEF_HEIGHT = int.MaxValue;

			public Lift(LiftSet parent, float x = 0f, float y = 0f, int index = 0)
			{
				this.parent_ = parent;
				this.x_ = x;
				this.y_ = y;
				this.index_ = index;
				Lift.apdat_ = AppData.GetInstance();
				if (Lift.HEIGHT == 2147483647)
				{
					int[] sprite = Lift.apdat_.resLift_.seb[0].GetSprite(0, 0);
					Lift.HEIGHT = sprite[5];
				}
			}

			public override void Control(int index)
			{
			}

			internal override bool Script(int index)
			{
				return true;
			}

			public override bool Update(int index)
			{
				return true;
			}

			public override void Draw(Graphics g, float px, float py)
			{
			}

			public override void DrawOpt(Graphics g, float ofX, float ofY)
			{
			}

			public override void RegistZSort(MapBase map, int index, int ofX, int ofY)
			{
			}

			internal override int[] GetDrawInfo()
			{
				return this.drawInfoTmp_;
			}

			internal override int ConvMoveType()
			{
				return this.moveState_;
			}

			public override void DeserializeFinal()
			{
			}

			public int GetSebID()
			{
				LiftModel model = this.parent_.GetModel();
				int result;
				if (this.parent_.Reverse())
				{
					result = model.sebU_;
				}
				else
				{
					result = model.seb_;
				}
				return result;
			}

			/// <summary>
			/// Offset is (HEIGHT + sprite y − model height) × height ratio. When not a shadow and
			/// heading into a shaft point from another node type, up to 30 more is added, shrinking
			/// with progress: +30 at the segment start, +15 halfway.
			/// </summary>
			public int GetDepthY(bool shadow)
			{
				LiftModel model = this.parent_.GetModel();
				int num = Lift.apdat_.resLift_.seb[this.GetSebID()].GetSprite(this.dir_, 0)[7] - model.height_;
				float heightRatio = this.GetHeightRatio(0.4f);
				int num2 = (int)((Lift.HEIGHT + num) * heightRatio);
				if (!shadow)
				{
					int[] array = this.parent_.liftRoot_[this.index_];
					int[] nextRoot = this.GetNextRoot();
					if (array[4] != nextRoot[4] && nextRoot[4] == 1)
					{
						float num3 = 1f - this.GetNextRootRatio();
						num2 += (int)(30f * num3);
					}
				}
				return (int)(this.y_ + num2);
			}

			/// <summary>
			/// MoveBase only sets the velocity here and does not move the carriage. The result is
			/// false only when the carriage is already at the next point, that point's timing is 2,
			/// and some assigned customer is not yet in liftState_ 2.
			/// </summary>
			public bool UpdateCheck()
			{
				int[] nextRoot = this.GetNextRoot();
				if (this.MoveBase(nextRoot[0], nextRoot[1], this.parent_.GetSpeed()))
				{
					if (nextRoot[3] != 2)
					{
						return true;
					}
					for (int i = 0; i < this.humans_.Count; i++)
					{
						HumanCustomer humanCustomer = this.humans_[i];
						if (humanCustomer.liftState_ != 2)
						{
							return false;
						}
					}
				}
				return true;
			}

			/// <summary>
			/// The loop consumes every route point reached this tick: it runs the arrival action,
			/// advances the index and turns. If the arrival action refuses, the carriage stays put.
			/// Seated customers move by the same step, and get a balloon on ticks when a point was
			/// reached.
			/// </summary>
			public void Update()
			{
				LiftModel model = this.parent_.GetModel();
				bool flag = false;
				for (;;)
				{
					this.vx_ = 0f;
					this.vy_ = 0f;
					int num = this.GetNextIndex();
					int[] nextRoot = this.GetNextRoot();
					if (!this.MoveBase(nextRoot[0], nextRoot[1], this.parent_.GetSpeed()))
					{
						break;
					}
					flag = true;
					if (!this.ArriveScript(nextRoot[3]))
					{
						return;
					}
					this.index_ = num;
					this.SetDir();
				}
				this.x_ += this.vx_;
				this.y_ += this.vy_;
				this.drawX_ = (int)this.x_;
				this.drawY_ = (int)this.y_ + model.height_ * 2 / 3;
				for (int i = 0; i < this.humans_.Count; i++)
				{
					HumanCustomer humanCustomer = this.humans_[i];
					if (humanCustomer.liftState_ == 3)
					{
						humanCustomer.x_ += this.vx_;
						humanCustomer.y_ += this.vy_;
						if (flag)
						{
							humanCustomer.SetFukidashiRnd(BalloonData.LIFT_RIDE_NOW, 5);
						}
					}
				}
			}

			public int GetRootTiming()
			{
				return this.parent_.liftRoot_[this.index_][3];
			}

			/// <summary>
			/// Wraps in both directions. Example: 10 points, index 0, reversed gives (0 − 1 + 10) %
			/// 10 = 9.
			/// </summary>
			public int[] GetNextRoot()
			{
				int num = 1;
				if (this.parent_.Reverse())
				{
					num = -1;
				}
				return this.parent_.liftRoot_[(this.index_ + num + this.parent_.liftRoot_.Count) % this.parent_.liftRoot_.Count];
			}

			public int GetNextIndex()
			{
				int num = 1;
				if (this.parent_.Reverse())
				{
					num = -1;
				}
				return (this.index_ + num + this.parent_.liftRoot_.Count) % this.parent_.liftRoot_.Count;
			}

			public int GetNextRootTiming()
			{
				return this.GetNextRoot()[3];
			}

			/// <summary>
			/// Distance travelled from the current point divided by the segment length: 0 at the
			/// current point and about 1 at the next.
			/// </summary>
			public float GetNextRootRatio()
			{
				int[] array = this.parent_.liftRoot_[this.index_];
				int[] nextRoot = this.GetNextRoot();
				float num = nextRoot[0] - array[0];
				float num2 = nextRoot[1] - array[1];
				float num3 = (float)Math.Sqrt((double)(num * num + num2 * num2));
				float num4 = this.x_ - array[0];
				float num5 = this.y_ - array[1];
				float num6 = (float)Math.Sqrt((double)(num4 * num4 + num5 * num5));
				return num6 / num3;
			}

			/// <summary>
			/// Timing 1 boards up to carryNum_ waiting customers in queue order and then repacks
			/// the rest of the queue. Timing 2 refuses until all assigned customers are in state 2,
			/// then seats them. Timing 3 lets everyone off and empties the list. Any other timing,
			/// 0 and 4 included, does nothing and returns true.
			/// </summary>
			private bool ArriveScript(int timing)
			{
				if (timing == 0)
				{
				}
				else if (timing == 1)
				{
					List<HumanCustomer> waitCustomer = this.GetWaitCustomer();
					LiftModel model = this.parent_.GetModel();
					HumanCustomer humanCustomer = null;
					for (int i = 0; i < waitCustomer.Count; i++)
					{
						if (i >= model.carryNum_)
						{
							break;
						}
						HumanCustomer humanCustomer2 = waitCustomer[i];
						humanCustomer = humanCustomer2;
						// This is the start node's chip, since LiftSet.parent_ reads node_[0].
						MapChip parent_ = this.parent_.parent_;
						int ax = parent_.ax_ - parent_.building_.width_ / 2;
						int ay = parent_.ay_ - parent_.building_.height_ / 2;
						int[] cellCenter = Lift.apdat_.player_.map_.GetCellCenter(ax, ay);
						humanCustomer2.liftQueueIndex_ = -1;
						humanCustomer2.script_.RemoveElementAt(0);
						humanCustomer2.AddCommandLiftRide(cellCenter[0] + 6 + 2, cellCenter[1] - 3 + 1);
						humanCustomer2.SetFukidashiRnd(BalloonData.LIFT_RIDE, 20);
						this.humans_.Add(humanCustomer2);
					}
					// Passes the last boarded customer, or null when nobody boarded, in which case
					// PackHuman returns at once.
					this.PackHuman(humanCustomer);
				}
				else if (timing == 2)
				{
					for (int j = 0; j < this.humans_.Count; j++)
					{
						HumanCustomer humanCustomer3 = this.humans_[j];
						if (humanCustomer3.liftState_ != 2)
						{
							return false;
						}
					}
					for (int k = 0; k < this.humans_.Count; k++)
					{
						HumanCustomer humanCustomer4 = this.humans_[k];
						humanCustomer4.hide_ = 0;
						humanCustomer4.liftState_ = 3;
						humanCustomer4.SetPosition(this.GetRidePos(k), humanCustomer4.dir_);
					}
				}
				else if (timing == 3)
				{
					for (int l = this.humans_.Count - 1; l >= 0; l--)
					{
						HumanCustomer humanCustomer5 = this.humans_[l];
						humanCustomer5.LiftGetOff();
					}
					this.humans_.Clear();
				}
				return true;
			}

			/// <summary>
			/// Gathers customers still queued for the same lift (same map, lift cell and id, first
			/// script 100), sorts them by queue index and renumbers them from 0, closing the gaps
			/// left by boarders. Example: indexes 2, 4, 5 become 0, 1, 2. Each moves to its new
			/// queue spot, or is sent home when there is no spot.
			/// </summary>
			private void PackHuman(HumanCustomer pack)
			{
				if (pack == null)
				{
					return;
				}
				List<HumanCustomer> list = new List<HumanCustomer>();
				java.util.Vector vector = (java.util.Vector)Lift.apdat_.humans_[0];
				for (int i = 0; i < vector.Size(); i++)
				{
					HumanCustomer humanCustomer = (HumanCustomer)vector.ElementAt(i);
					if (humanCustomer.map_ == pack.map_ && humanCustomer.liftAx_ == pack.liftAx_ && humanCustomer.liftAy_ == pack.liftAy_ && humanCustomer.liftID_ == pack.liftID_ && humanCustomer.GetFirstScriptID() == 100)
					{
						if (humanCustomer.liftQueueIndex_ != -1)
						{
							list.Add(humanCustomer);
						}
					}
				}
				for (int j = 0; j < list.Count - 1; j++)
				{
					for (int k = list.Count - 1; k > j; k--)
					{
						HumanCustomer humanCustomer2 = list[j];
						HumanCustomer humanCustomer3 = list[k];
						if (humanCustomer2.liftQueueIndex_ > humanCustomer3.liftQueueIndex_)
						{
							list[j] = humanCustomer3;
							list[k] = humanCustomer2;
						}
					}
				}
				for (int l = 0; l < list.Count; l++)
				{
					HumanCustomer humanCustomer4 = list[l];
					int[] firstScript = humanCustomer4.GetFirstScript();
					humanCustomer4.liftQueueIndex_ = l;
					int[] liftsQueuePosition = humanCustomer4.GetLiftsQueuePosition(humanCustomer4.liftQueueIndex_);
					if (liftsQueuePosition == null)
					{
						humanCustomer4.ForceGoHome(0);
					}
					else
					{
						// Step 1 keeps them out of GetWaitCustomer, which takes only step 2.
						firstScript[1] = 1;
						humanCustomer4.AddSubMove(liftsQueuePosition[0], liftsQueuePosition[1]);
					}
				}
			}

			/// <summary>
			/// Seats are the sprite entries marked -9 in the current direction frame, offset by the
			/// carriage position. The index wraps, so with 3 seats index 4 uses seat 1.
			/// </summary>
			public int[] GetRidePos(int index)
			{
				int[][] sprites = Lift.apdat_.resLift_.seb[this.GetSebID()].GetSprites(this.dir_);
				List<int[]> list = new List<int[]>();
				for (int i = 0; i < sprites.Length; i++)
				{
					int[] array = sprites[i];
					if (array[1] == -9)
					{
						list.Add(new int[]
						{
							array[6] + (int)this.x_,
							array[7] + (int)this.y_
						});
					}
				}
				return list[index % list.Count];
			}

			/// <summary>
			/// Customers queued on this set whose first script is 100 at step 2, sorted by
			/// ascending liftQueueIndex_ with an exchange sort.
			/// </summary>
			private List<HumanCustomer> GetWaitCustomer()
			{
				List<HumanCustomer> list = new List<HumanCustomer>();
				for (int i = 0; i < Lift.apdat_.humans_[0].Size(); i++)
				{
					HumanCustomer humanCustomer = (HumanCustomer)Lift.apdat_.humans_[0].ElementAt(i);
					if (humanCustomer.GetQueueLifts() == this.parent_)
					{
						if (humanCustomer.GetFirstScriptID() == 100)
						{
							int[] firstScript = humanCustomer.GetFirstScript();
							if (firstScript[1] == 2)
							{
								list.Add(humanCustomer);
							}
						}
					}
				}
				for (int j = 0; j < list.Count - 1; j++)
				{
					for (int k = list.Count - 1; k > j; k--)
					{
						HumanCustomer humanCustomer2 = list[j];
						HumanCustomer humanCustomer3 = list[k];
						if (humanCustomer2.liftQueueIndex_ > humanCustomer3.liftQueueIndex_)
						{
							list[j] = humanCustomer3;
							list[k] = humanCustomer2;
						}
					}
				}
				return list;
			}

			/// <summary>
			/// A direction counts as horizontal when |x| × 100 of the unit vector is 70 or more.
			/// State 0 uses 1 (left), 2 (right) or 0; other states use 5, 4 or 3. Example: dx 3, dy
			/// 4 gives 60, so dir 0 or 3.
			/// </summary>
			public void SetDir()
			{
				int[] nextRoot = this.GetNextRoot();
				float num = nextRoot[0] - this.x_;
				float num2 = nextRoot[1] - this.y_;
				float num3 = (float)Math.Sqrt((double)(num * num + num2 * num2));
				num /= num3;
				num2 /= num3;
				int num4 = (int)Math.Abs(num * 100f);
				if (nextRoot[2] == 0)
				{
					if (70 <= num4)
					{
						if (num < 0f)
						{
							this.dir_ = 1;
						}
						else
						{
							this.dir_ = 2;
						}
					}
					else
					{
						this.dir_ = 0;
					}
				}
				else if (70 <= num4)
				{
					if (num < 0f)
					{
						this.dir_ = 5;
					}
					else
					{
						this.dir_ = 4;
					}
				}
				else
				{
					this.dir_ = 3;
				}
			}

			/// <summary>
			/// Returns true once within 0.5 pixels (squared distance under 0.25) and false while
			/// still moving. Only a negative rapid moves the carriage directly. Far away, the
			/// velocity is rapid along the direction and is cached; within one step it is shortened
			/// to land exactly on the target.
			/// </summary>
			public bool MoveBase(float x, float y, float rapid)
			{
				// Goals are compared as ints, so a new goal clears the cached speed and forces the
				// velocity to be recomputed.
				if ((int)this.oldGoalX_ != (int)x || (int)this.oldGoalY_ != (int)y)
				{
					this.oldGoalX_ = x;
					this.oldGoalY_ = y;
					this.oldRapid_ = 0f;
				}
				float num = x - this.x_;
				float num2 = y - this.y_;
				if (rapid < 0f)
				{
					this.x_ = x;
					this.y_ = y;
					return true;
				}
				float num3 = num * num + num2 * num2;
				if (num3 < 0.25f)
				{
					this.oldRapid_ = 0f;
					return true;
				}
				if (rapid * rapid < num3)
				{
					if (this.oldRapid_ != rapid)
					{
						this.oldRapid_ = rapid;
						float num4 = (float)Math.Sqrt((double)num3);
						this.oldVx_ = num * rapid / num4;
						this.oldVy_ = num2 * rapid / num4;
					}
					this.vx_ = this.oldVx_;
					this.vy_ = this.oldVy_;
				}
				else
				{
					this.oldRapid_ = 0f;
					float num5 = (float)Math.Sqrt((double)num3);
					if (num5 < rapid && FastMath.FloatToInnerInt(num3) >= 0)
					{
						rapid = num5;
					}
					this.vx_ = num * rapid / num5;
					this.vy_ = num2 * rapid / num5;
				}
				return false;
			}

			/// <summary>
			/// For model type 1 the carriage is hidden unless its current or next point belongs to
			/// a shaft node. With customers, seat markers draw seated riders (model type 0), and
			/// other layers draw only until both a rider and a layer have been drawn. The shadow
			/// follows the height ratio.
			/// </summary>
			public void Draw(Graphics g, int ofx, int ofy)
			{
				int num = (int)(this.x_ + ofx);
				int num2 = (int)(this.y_ + ofy);
				int type_ = this.parent_.GetModel().type_;
				bool flag = this.parent_.liftRoot_[this.index_][4] != 1;
				if (this.GetNextRoot()[4] == 1)
				{
					flag = false;
				}
				flag = (type_ == 1 && flag);
				if (flag)
				{
					return;
				}
				if (0 < this.humans_.Count)
				{
					int[][] sprites = Lift.apdat_.resLift_.seb[this.GetSebID()].GetSprites(this.dir_);
					int num3 = 0;
					int num4 = 0;
					for (int i = 0; i < sprites.Length; i++)
					{
						int[] array = sprites[i];
						if (array[1] == -9 && type_ == 0)
						{
							if (array[2] < this.humans_.Count)
							{
								HumanCustomer humanCustomer = this.humans_[array[2]];
								if (humanCustomer.liftState_ == 3)
								{
									humanCustomer.DrawLiftRide(g, array[6] + this.x_ + ofx, array[7] + this.y_ + ofy, this);
									num3++;
								}
							}
						}
						else if (0 <= array[1])
						{
							if (0 >= num3 || 0 >= num4)
							{
								if (!flag)
								{
									Lib.DrawSprite(g, Lift.apdat_.resLift_, array, this.x_ + ofx, this.y_ + ofy, 1f);
								}
								num4++;
							}
						}
					}
				}
				else if (!flag)
				{
					Lift.apdat_.resLift_.DrawSeb(g, num, num2, this.GetSebID(), this.dir_);
				}
				float num6 = this.GetHeightRatio(0.4f);
				int num7 = Lift.apdat_.resLift_.seb[this.GetSebID()].GetBoundingRect()[2] / 2;
				num7 = (int)(num7 * num6);
				// Example: ratio 0.4 gives an offset of 24, raised to 40, and an alpha of 96.
				int num8 = (int)(60f * num6);
				if (num8 < 40)
				{
					num8 = 40;
				}
				int num9 = (int)(160f * (1f - num6));
				if (num9 < 32)
				{
					num9 = 32;
				}
				int[] seasonShadowColor = Lift.apdat_.GetSeasonShadowColor();
				g.SetColor(seasonShadowColor[0], seasonShadowColor[1], seasonShadowColor[2], num9);
				g.FillArc(num - num7 / 2, num2 + num8, num7, num7 / 2, 0f, 360f);
			}

			/// <summary>
			/// Between different node types, the ratio rises with progress toward a shaft, falls
			/// from 1 toward an end with a floor of 0.7, and otherwise falls. Within one type it is
			/// 0.6 for ends, min for starts and 1 for shafts. Example: 0.2 of the way toward a
			/// shaft gives 0.2, clamped to 0.4.
			/// </summary>
			private float GetHeightRatio(float min = 0.4f)
			{
				int[] array = this.parent_.liftRoot_[this.index_];
				int[] nextRoot = this.GetNextRoot();
				float num = 1f;
				if (array[4] != nextRoot[4])
				{
					if (nextRoot[4] == 1)
					{
						num = this.GetNextRootRatio();
					}
					else if (nextRoot[4] == 2)
					{
						num = 1f - this.GetNextRootRatio();
						if (num < 0.7f)
						{
							num = 0.7f;
						}
					}
					else
					{
						num = 1f - this.GetNextRootRatio();
					}
				}
				else if (array[4] == 2)
				{
					num = 0.6f;
				}
				else if (array[4] == 0)
				{
					num = min;
				}
				if (num < min)
				{
					num = min;
				}
				return num;
			}

			/// <summary>
			/// Customers are stored as indexes into the global list; LoadFinal skips negative ones.
			/// </summary>
			public override void Save(java.io.OutputStream os)
			{
				StreamUtil.WriteBoolean(os, this.rise_);
				StreamUtil.WriteFloat(os, this.x_);
				StreamUtil.WriteFloat(os, this.y_);
				StreamUtil.WriteFloat(os, this.vx_);
				StreamUtil.WriteFloat(os, this.vy_);
				StreamUtil.WriteInt(os, this.index_);
				StreamUtil.WriteInt(os, this.dir_);
				StreamUtil.WriteInt(os, this.humans_.Count);
				for (int i = 0; i < this.humans_.Count; i++)
				{
					StreamUtil.WriteInt(os, Lift.apdat_.humans_[0].IndexOf(this.humans_[i]));
				}
			}

			public override void Load(java.io.InputStream ism)
			{
				this.rise_ = StreamUtil.ReadBoolean(ism);
				this.x_ = StreamUtil.ReadFloat(ism);
				this.y_ = StreamUtil.ReadFloat(ism);
				this.vx_ = StreamUtil.ReadFloat(ism);
				this.vy_ = StreamUtil.ReadFloat(ism);
				this.index_ = StreamUtil.ReadInt(ism);
				this.dir_ = StreamUtil.ReadInt(ism);
				int num = StreamUtil.ReadInt(ism);
				this.loadFinalHumanIndex_ = new List<int>();
				for (int i = 0; i < num; i++)
				{
					this.loadFinalHumanIndex_.Add(StreamUtil.ReadInt(ism));
				}
			}

			public void LoadFinal()
			{
				this.humans_ = new List<HumanCustomer>();
				for (int i = 0; i < this.loadFinalHumanIndex_.Count; i++)
				{
					int num = this.loadFinalHumanIndex_[i];
					if (num >= 0)
					{
						this.humans_.Add((HumanCustomer)Lift.apdat_.humans_[0].ElementAt(num));
					}
				}
			}
		}

		/// <summary>
		/// A map building piece of a lift line; type_ decides its chip model, sprite set, footprint
		/// and wire points.
		/// </summary>
		public class Node : BuildBase
		{
			public const int TYPE_START = 0;

			public const int TYPE_SHAFT = 1;

			public const int TYPE_END = 2;

			public const int TYPE_END_2 = 3;

			public const int SHAFT_POW_NONE = 0;

			public const int SHAFT_POW_LOW = 1;

			public const int SHAFT_POW_HIGH = 2;

			public const int SHAFT_HEAD_LAYER = 2;

			// 支柱どうしの最小間隔（マス）
			public const int MARGIN = 3;

			// リフトの経路点のタイミング (Lift.TIMING_*): 乗り場で歩く, 降り場へつながる
			public enum RootType { NONE = Lift.TIMING_NONE, MOVE = Lift.TIMING_MOVE, WALK = Lift.TIMING_RIDE, GET_OFF = Lift.TIMING_GET_OFF, CONNECT = Lift.TIMING_GET_OFF_SOON }

			public int type_;

			/// <summary>
			/// 1 is the normal facing; any other value is treated as reversed.
			/// </summary>
			public sbyte standDir_ = 1;

			/// <summary>
			/// Animation counter that wraps at GetMaxFrame.
			/// </summary>
			public int frame_;

			public LiftSet liftSet_;

			public int shaftDir_;

			/// <summary>
			/// Buffer returned by GetWirePos and overwritten on each call on the same node.
			/// </summary>
			private int[][] GetWirePosTmp_;

			public Node(MapChip chip, LiftSet liftSet) : base(chip)
			{
				this.liftSet_ = liftSet;
			}

			public bool IsReverse()
			{
				return this.standDir_ != 1;
			}

			public bool IsTypeEnd()
			{
				return this.type_ == 2 || this.type_ == 3;
			}

			/// <summary>
			/// The copy shares the chip but belongs to newSet; the wire buffer is not copied and is
			/// created on first use.
			/// </summary>
			public LiftSet.Node GetCopy(LiftSet newSet)
			{
				LiftSet.Node node = new LiftSet.Node(this.parent_, newSet);
				node.type_ = this.type_;
				node.standDir_ = this.standDir_;
				node.frame_ = this.frame_;
				node.shaftDir_ = this.shaftDir_;
				return node;
			}

			public bool IsDestruct()
			{
				return this.type_ != 1;
			}

			public override ChipModel GetModel()
			{
				ChipModel result;
				if (this.type_ == 0)
				{
					result = LiftSet.Node.apdat_.chipModelList_[4];
				}
				else if (this.type_ == 2 || this.type_ == 3)
				{
					result = LiftSet.Node.apdat_.chipModelList_[5];
				}
				else
				{
					result = LiftSet.Node.apdat_.chipModelList_[3];
				}
				return result;
			}

			public override Seb GetSeb()
			{
				ChipModel model = this.GetModel();
				ResourceManager resource = model.GetResource();
				Seb result = null;
				if (this.type_ == 0)
				{
					int num = (this.standDir_ != 1) ? 4 : 3;
					result = resource.seb[num];
				}
				else if (this.type_ == 2)
				{
					result = resource.seb[model.GetSebID(this.standDir_)];
				}
				else if (this.type_ == 1)
				{
					result = resource.seb[model.GetSebID(1)];
				}
				else if (this.type_ == 3)
				{
					int num2 = (this.standDir_ != 1) ? 19 : 21;
					result = LiftSet.Node.apdat_.resLift_.seb[num2];
				}
				return result;
			}

			/// <summary>
			/// Example: speed 0 gives a divisor of 5, so frame_ 12 shows frame 2.
			/// </summary>
			public override int GetFrame()
			{
				return this.frame_ / this.GetFrameDiv() % this.GetSeb().GetMaxFrame();
			}

			public void Update()
			{
				this.frame_ = (this.frame_ + 1) % this.GetMaxFrame();
			}

			public int GetMaxFrame()
			{
				return this.GetSeb().GetMaxFrame() * this.GetFrameDiv();
			}

			/// <summary>
			/// Speed 0 gives 5 ticks per frame and speed 4 gives 1, so faster lifts animate faster.
			/// </summary>
			public int GetFrameDiv()
			{
				return 4 - this.liftSet_.speedLevel_ + 1;
			}

			/// <summary>
			/// Returns four points starting from the chip position. Shafts add the sprite 2 offset
			/// of set 0, then sprites 1–4 (front) or 5–8 (back) of set 2 at frame shaftDir_. Start
			/// and end nodes ignore front: point i adds sprite i+2, in reverse order and shifted 60
			/// when flipped. Copy the values before the next call on this node.
			/// </summary>
			public int[][] GetWirePos(bool front, int ofx = 0, int ofy = 0)
			{
				int num = 0;
				int num2 = 0;
				if (this.type_ != 0 && this.type_ != 2 && this.type_ == 1)
				{
					int[] sprite = LiftSet.Node.apdat_.resLift_.seb[0].GetSprite(0, 2);
					num = sprite[6];
					num2 = sprite[7];
				}
				int num3 = this.parent_.x_ + ofx + num;
				int num4 = this.parent_.y_ + ofy + num2;
				if (this.GetWirePosTmp_ == null)
				{
					this.GetWirePosTmp_ = new int[4][];
					for (int i = 0; i < this.GetWirePosTmp_.Length; i++)
					{
						this.GetWirePosTmp_[i] = new int[2];
					}
				}
				for (int i = 0; i < this.GetWirePosTmp_.Length; i++)
				{
					this.GetWirePosTmp_[i][0] = num3;
					this.GetWirePosTmp_[i][1] = num4;
				}
				int[][] array = this.GetWirePosTmp_;
				if (this.type_ == 0 || this.type_ == 2 || this.type_ == 3)
				{
					int num5 = -1;
					if (this.type_ == 0)
					{
						num5 = ((this.standDir_ != 1) ? 14 : 13);
					}
					else if (this.type_ == 2)
					{
						num5 = ((this.standDir_ != 1) ? 10 : 9);
					}
					else if (this.type_ == 3)
					{
						num5 = ((this.standDir_ != 1) ? 20 : 22);
					}
					int[][] sprites = LiftSet.Node.apdat_.resLift_.seb[num5].GetSprites(0);
					int num7 = (!LiftSet.Node.apdat_.resLift_.seb[num5].IsFlipHorizontal()) ? 0 : 60;
					if (0 < num7)
					{
						int num8 = 0;
						for (int i = array.Length - 1; i >= 0; i--)
						{
							int[] array2 = array[i];
							int[] array3 = sprites[num8 + 2];
							array2[0] += array3[6] + num7;
							array2[1] += array3[7];
							num8++;
						}
					}
					else
					{
						for (int j = 0; j < array.Length; j++)
						{
							int[] array4 = array[j];
							int[] array5 = sprites[j + 2];
							array4[0] += array5[6];
							array4[1] += array5[7];
						}
					}
				}
				else if (this.type_ == 1)
				{
					int[][] sprites2 = LiftSet.Node.apdat_.resLift_.seb[2].GetSprites(this.shaftDir_);
					for (int k = 0; k < array.Length; k++)
					{
						int[] array6 = array[k];
						int[] array7 = sprites2[k + 1 + ((!front) ? 4 : 0)];
						array6[0] += array7[6];
						array6[1] += array7[7];
					}
				}
				return array;
			}

			/// <summary>
			/// Only shaft nodes draw a head; the source x moves by the sprite width × shaftDir_ to
			/// pick the tilt column, and the frame follows GetFrame.
			/// </summary>
			public void DrawShaftHead(Graphics g, int px, int py)
			{
				if (this.type_ != 1)
				{
					return;
				}
				int[] sprite = LiftSet.Node.apdat_.resLift_.seb[0].GetSprite(0, 2);
				px += sprite[6];
				py += sprite[7];
				int[][] sprites = LiftSet.Node.apdat_.resLift_.seb[1].GetSprites(this.GetFrame());
				Image[] img = LiftSet.Node.apdat_.resLift_.img;
				for (int i = 0; i < sprites.Length; i++)
				{
					int[] array = sprites[i];
					if (array[1] >= 0)
					{
						int sx = array[2] + array[4] * this.shaftDir_;
						int sy = array[3];
						int sw = array[4];
						int sh = array[5];
						Image image = img[array[1]];
						g.DrawImage(image, px + array[6], py + array[7], sx, sy, sw, sh);
					}
				}
			}

			/// <summary>
			/// Same drawing at frame 0 with a given direction, needing no node.
			/// </summary>
			public static void DrawShaftHead(Graphics g, int px, int py, int shaftDir)
			{
				int[] sprite = LiftSet.Node.apdat_.resLift_.seb[0].GetSprite(0, 2);
				px += sprite[6];
				py += sprite[7];
				int[][] sprites = LiftSet.Node.apdat_.resLift_.seb[1].GetSprites(0);
				Image[] img = LiftSet.Node.apdat_.resLift_.img;
				for (int i = 0; i < sprites.Length; i++)
				{
					int[] array = sprites[i];
					if (array[1] >= 0)
					{
						int sx = array[2] + array[4] * shaftDir;
						int sy = array[3];
						int sw = array[4];
						int sh = array[5];
						Image image = img[array[1]];
						g.DrawImage(image, px + array[6], py + array[7], sx, sy, sw, sh);
					}
				}
			}

			/// <summary>
			/// Start uses chip model 4's size and both end types use model 5's. Shafts are 1×1 and
			/// never reversed.
			/// </summary>
			public override void SetArea(Map map)
			{
				int width_ = 1;
				int height_ = 1;
				bool isReverse_ = false;
				if (this.type_ == 0 || this.type_ == 2 || this.type_ == 3)
				{
					ChipModel chipModel = LiftSet.Node.apdat_.chipModelList_[(this.type_ != 0) ? 5 : 4];
					if (this.type_ == 3)
					{
						chipModel = LiftSet.Node.apdat_.chipModelList_[5];
					}
					width_ = chipModel.width_;
					height_ = chipModel.height_;
					isReverse_ = (this.standDir_ != 1);
				}
				this.SetArea(map, width_, height_, isReverse_);
			}

			public override void Draw(Graphics g, int x, int y)
			{
			}

			public override void DrawOffScreen(Graphics g, int x, int y)
			{
			}
		}
	}
}
