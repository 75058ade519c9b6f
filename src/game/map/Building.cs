/*
 * Models a placed map building together with the small animated objects that live inside it, such
 * as chairs, clerks, animals, running figures, shooting targets and beds. It also keeps the
 * building's own economy: food stock, fees, popularity, interest and harvest counters. The
 * constructor reads the shared chip model, and InitHotelBuildInfo scans the model's frame-0
 * sprites for marker entries whose ID field decides which children to create and where. Each tick,
 * Update drives the clerk and animal state machines, and RegistZSortObject pushes every child,
 * plus food slots, bags and lockers, into the depth-sorted queue through apdat_.InsertGameObject.
 * Save and Load use one fixed field order, store human references as indices, and need LoadFinal
 * afterwards to turn those indices back into objects.
 */
using System;
using System.Collections.Generic;
using bririlin.unity.ui;
using bririlin.unity.util;
using java.util;
using java.io;
using ext.util;
using data;

namespace game.map
{
	public class Building : BuildBase
	{
		/// <summary>
		/// Base of every per-building child object. It holds a position, an animation sequence
		/// (seb_), a frame and a mirror flag, and it persists those six fields first, so each
		/// subclass appends its own fields after calling base.Save or base.Load.
		/// </summary>
		public abstract class ObjectBase
		{
			/// <summary>
			/// Owning building; subclasses add its x_ and y_ to sprite offsets and reach the owning
			/// map chip through parent_.parent_.
			/// </summary>
			public Building parent_;
			public int modelID_;
			public float x_;
			public float y_;
			/// <summary>
			/// Index of the animation sequence; for Clerk and Animal, reverse_ bumps an even index
			/// to the next odd one when the object registers itself for drawing.
			/// </summary>
			public int seb_;
			public int frame_;
			public bool reverse_;

			public abstract void Update();
			public abstract void RegistZSort(Map map, int ofx, int ofy, int defDepth);
			
			public ObjectBase(Building build) {
				parent_ = build;
			}
			/// <summary>
			/// Casts each element through object, so T must be an ObjectBase subclass or the cast
			/// throws; a null or empty list registers nothing.
			/// </summary>
			public static void RegistZSort<T>(Map map, List<T> list, int ofsX, int ofsY, int depth)
			{
				if(list != null && 0 < list.Count) {
					for(int i = 0; i < list.Count; i++) {
						ObjectBase obj = (ObjectBase)(object)list[i];
						obj.RegistZSort(map, ofsX, ofsY, depth);
					}
				}
			}
			/// <summary>
			/// Ticks each object in list order; a null list, which a building has for any child
			/// kind its model never created, is skipped.
			/// </summary>
			public static void Update<T>(List<T> list) {
				if(list == null) {
					return;
				}
				for(int i = 0; i < list.Count; i++) {
					ObjectBase obj = (ObjectBase)(object)list[i];
					obj.Update();
				}
			}
			/// <summary>
			/// Shared fields in a fixed order that Load reads back identically; every override
			/// calls this first, so reordering here shifts every later field in the save stream.
			/// </summary>
			public virtual void Save(OutputStream os)
			{
				StreamUtil.WriteInt   (os, modelID_);
				StreamUtil.WriteFloat (os, x_);
				StreamUtil.WriteFloat (os, y_);
				StreamUtil.WriteInt   (os, seb_);
				StreamUtil.WriteInt   (os, frame_);
				StreamUtil.WriteBoolean(os, reverse_);
			}
			public virtual void Load(InputStream ism)
			{
				modelID_ = StreamUtil.ReadInt   (ism);
				x_       = StreamUtil.ReadFloat (ism);
				y_       = StreamUtil.ReadFloat (ism);
				seb_     = StreamUtil.ReadInt   (ism);
				frame_   = StreamUtil.ReadInt   (ism);
				reverse_ = StreamUtil.ReadBoolean(ism);
			}
		}
		/// <summary>
		/// Seat whose occupant, human_, is drawn inside the chair's own sprite layers; Process
		/// plays a short nudge that shifts the drawn position by addX_ and addY_.
		/// </summary>
		public class Chair : ObjectBase
		{
			public const int STATE_NONE = 0, STATE_HALF = 1, STATE_END = 2;
			public int id_;
			public int dir_;
			public int type_;
			public int addX_, addY_;
			public HumanCustomer human_;
			public int depth_;

			public Chair(Building build) : base(build) { }
			/// <summary>
			/// Placed at the building origin plus sprite fields 6 and 7; on a mirrored layout x
			/// moves by 60 and the facing is mirrored through ChipModel.GetFlipDir, and the
			/// sequence comes from the sprite's ID field.
			/// </summary>
			public Chair(Building build, int id, int[] sp, bool flip) : base(build) {
				id_    = id;
				x_     = parent_.x_ + sp[6];
				y_     = parent_.y_ + sp[7];
				if(flip) {
					x_ += 60;
				}
				dir_ = sp[2];
				if(flip) {
					dir_ = ChipModel.GetFlipDir(dir_);
				}
				seb_   = ChipModel.GetChairSebID(sp[1]);
			}

			/// <summary>
			/// Offset multiplier per Process frame: 0 at both ends and 1 in the four middle frames,
			/// so the nudge starts and ends at the rest position.
			/// </summary>
			private static int[] table = new int[]{ 0, 1, 1, 1, 1, 0 };

			public override void Update()
			{
			}
			/// <summary>
			/// Uses the current frame, then advances it. Returns 0 for frames 0-2, 1 for frames 3
			/// and 4, and 2 on frame 5, because that call wraps frame_ back to 0. The direction
			/// sets the sign factors: with dir_ 3, conX = conY = -1, so on frame 2 addX_ = 1*2*1 =
			/// 2 and addY_ = 1.
			/// </summary>
			public int Process()
			{
				int conX = 1, conY = 1;
				if(dir_ == 0) { conY = -1; }
				else if(dir_ == 2) { conX = -1; }
				else if(dir_ == 1) { }
				else if(dir_ == 3) { conX = -1; conY = -1; }
				// The horizontal shift is twice the vertical one, and both take the sign opposite
				// to the direction factor.
				addX_ = table[frame_] * 2 * -conX;
				addY_ = table[frame_] *   -conY;

				int ret = 0;
				// table.Length/2 is 3, so the second half of the six frames reports 1.
				if(table.Length/2 <= frame_) { ret = 1; }

				frame_ = (frame_ + 1)%table.Length;
				if(frame_ == 0) {
					return 2;
				}
				return ret;
			}
			/// <summary>
			/// Depth is the building's base depth plus depth_, which is fixed at construction,
			/// rather than the chair's y, so the seat keeps its place among the building's sprites.
			/// </summary>
			public override void RegistZSort(Map map, int ofx, int ofy, int defDepth)
			{
				int posX = (int)(x_ + ofx) + addX_;
				int posY = (int)(y_ + ofy) + addY_;
				int tmpy = defDepth + depth_;
				
				// Passes dir_ where the other object types pass frame_; Draw likewise selects its
				// sprites by dir_.
				apdat_.InsertGameObject(0, 22, tmpy, seb_, dir_, 0, posX, posY, this);
			}
			/// <summary>
			/// Draws every layer of the sequence for dir_. A layer with ID -99 takes the seated
			/// human's place, drawn at that layer's fields 6 and 7, and is skipped while the
			/// human's hide_ is 1. With no human, the -99 layer goes through the else branch to
			/// Lib.DrawSprite like any other layer.
			/// </summary>
			public void Draw(Graphics g, int x, int y)
			{
				Seb sb = apdat_.resChip_.seb[seb_];
				for(int layer = 0; layer < sb.GetLayersNum(); layer++) {
					int[] sp = sb.GetSprite(dir_, layer);
					if(sp[1] == -99 && human_ != null) {
						if(human_.hide_ == 1) {
							continue;
						}
						human_.Draw(g, (x + sp[6]),  (y + sp[7]));
					}
					else {
						Lib.DrawSprite(g, apdat_.resChip_, sp,  x, y);
					}
				}
			}
			/// <summary>
			/// The base fields come first, then id, direction, type, offsets and depth. human_ is
			/// not written, so after Load it is null.
			/// </summary>
			public override void Save(OutputStream os)
			{
				base.Save(os);
				StreamUtil.WriteInt(os, id_);
				StreamUtil.WriteInt(os, dir_);
				StreamUtil.WriteInt(os, type_);
				StreamUtil.WriteInt(os, addX_);
				StreamUtil.WriteInt(os, addY_);
				StreamUtil.WriteInt(os, depth_);
			}
			public override void Load(InputStream ism)
			{
				base.Load(ism);
				id_     = StreamUtil.ReadInt(ism);
				dir_    = StreamUtil.ReadInt(ism);
				type_   = StreamUtil.ReadInt(ism);
				addX_   = StreamUtil.ReadInt(ism);
				addY_   = StreamUtil.ReadInt(ism);
				depth_  = StreamUtil.ReadInt(ism);
			}
		}
		/// <summary>
		/// Staff figure. Only modelID_ 1 animates: step_ runs 0 (idle) to 1, 2, 3 and back to 0,
		/// and CallLobby is what moves an idle one from 0 to 1.
		/// </summary>
		public class Clerk : ObjectBase
		{
			public const int PASS_TYPE_NONE = 0;
			public const int PASS_TYPE_KEY = 1;
			public const int PASS_TYPE_BAG = 2;

			public int step_;
			/// <summary>
			/// Sub-frame counter; frame_ is count_/2, so each animation frame is shown for two
			/// ticks.
			/// </summary>
			public int count_;
			public int passType_;
			public int passIndex_;

			public Clerk(Building build) : base(build) { }
			public override void Update()
			{
				// Clerks of any other model keep the seb_ and frame_ they were given.
				if(modelID_ == 1) {
					if(step_ == 0) {
						seb_ = 6;
						frame_ = 0;
					}
					else if(step_ == 1 || step_ == 2) {
						seb_ = 8;
						// count_ wraps at twice the sequence length. For 4 frames, count_ runs
						// 1..7 then 0, and frame_ runs 0,1,1,2,2,3,3,0; count_ coming back to 0
						// marks one full play.
						count_ = (count_+1)%(apdat_.resClerk_.seb[seb_].GetMaxFrame()*2);
						frame_ = count_/2;
						// Each full play advances step_ and posts command 7 for this clerk to the
						// game frame, so steps 1 and 2 each play sequence 8 once.
						if(count_ == 0) {
							step_++;
							apdat_.frmGame_.AddCommandToObject(this, 7, "");
						}
					}
					else if(step_ == 3) {
						// Set on every tick of step 3, not just once.
						apdat_.player_.openReserve_ = true;
						seb_ = 10;
						count_ = (count_+1)%(apdat_.resClerk_.seb[seb_].GetMaxFrame()*2);
						frame_ = count_/2;
						if(count_ == 0) {
							// After one full play of sequence 10 the clerk goes idle again, ready
							// for the next CallLobby.
							step_ = 0;
						}
					}
				}
			}
			/// <summary>
			/// Every frame sprite with a non-negative ID is registered separately. Layers after the
			/// first get a depth 4 greater than the first. Depth uses the raw y_, while the
			/// position includes the screen offset.
			/// </summary>
			public override void RegistZSort(Map map, int ofx, int ofy, int defDepth)
			{
				int tmpeb = seb_;
				if(reverse_) {
					// (tmpeb+1)%2 is 1 for an even index and 0 for an odd one: 6 becomes 7, and 7
					// stays 7.
					tmpeb += (tmpeb+1)%2;
				}
				int posX = (int)x_ + ofx;
				int posY = (int)y_ + ofy;
				int tmpy = (int)y_;
				
				int[][] sprites = apdat_.resClerk_.seb[tmpeb].GetSprites(frame_);
				for(int i = 0; i < sprites.Length; i++) {
					int[] sprite = sprites[i];
					if(sprite[1] < 0) continue;
					
					int layer = 0 < i ? 4 : 0;
					int depth = (tmpy + layer) + defDepth;
					apdat_.InsertGameObject(0, 10, depth, tmpeb, frame_, i, posX, posY, this);
				}
			}
			public override void Save(OutputStream os)
			{
				base.Save(os);
				StreamUtil.WriteInt(os, step_);
				StreamUtil.WriteInt(os, count_);
				StreamUtil.WriteInt(os, passType_);
				StreamUtil.WriteInt(os, passIndex_);
			}
			public override void Load(InputStream ism)
			{
				base.Load(ism);
				step_		= StreamUtil.ReadInt(ism);
				count_		= StreamUtil.ReadInt(ism);
				passType_	= StreamUtil.ReadInt(ism);
				passIndex_	= StreamUtil.ReadInt(ism);
			}
		}
		/// <summary>
		/// Roaming animal driven by a queue of int-array commands. Field 0 is the command type and
		/// the rest are parameters; the head entry runs until it finishes and is removed.
		/// </summary>
		public class Animal : ObjectBase
		{
			private const int ACT_WAIT	= 0;
			private const int ACT_WALK	= 1;
			private const int ACT_EAT	= 2;
			private const int ACT_SLEEP	= 3;
			
			private const int SCR_ACT	= 0;
			private const int SCR_ANIME	= 1;
			private const int SCR_MOVE	= 2;

			private static int[] ACT_LIST = new int[]{ ACT_WAIT, ACT_WALK, ACT_EAT, ACT_SLEEP };
			/// <summary>
			/// SCR_ACT entries are {type, act}, SCR_ANIME entries are {type, sequence, started
			/// flag, remaining count}, and SCR_MOVE entries are {type, remaining steps}.
			/// </summary>
			public List<int[]> script_ = new List<int[]>();
			/// <summary>
			/// -1 makes AddCommand append. During Update it is 1, so commands expanded from the
			/// head act land directly behind it, in call order, ahead of older queued commands.
			/// </summary>
			private int insertScriptIndex_ = -1;

			public Animal(Building build) : base(build) { }

			public void Draw(Graphics g, int x, int y, int seb, int frame)
			{
				apdat_.animalList_[modelID_].Draw(g, x, y, seb, frame);
			}

			/// <summary>
			/// Uses the same even-to-odd bump as Clerk. Depth is the building depth plus y_ minus
			/// 4, and the owning chip is passed along.
			/// </summary>
			public override void RegistZSort(Map map, int ofx, int ofy, int defDepth)
			{
				int tmpeb = seb_;
				if(reverse_) {
					tmpeb += (tmpeb+1)%2;
				}
				int posX = (int)(x_ + ofx);
				int posY = (int)(y_ + ofy);
				int depth = defDepth + (int)y_ - 4;

				apdat_.InsertGameObject(0, 20, depth, tmpeb, frame_, 0, posX, posY, this, 1, (ChipBase)parent_.parent_);
			}
			/// <summary>
			/// An empty queue first gets a new act: sleep when the time zone is 3, otherwise a
			/// random pick. A sleep pick is kept only when ext.util.Lib.Random(101) is below 20 and
			/// is redrawn otherwise; any other pick is accepted at once. Then the head runs. An act
			/// expands into concrete commands inserted behind itself and is removed, and the loop
			/// goes on, so the first of them runs in the same tick.
			/// </summary>
			public override void Update()
			{
				if(script_.Count <= 0) {
					int act = 0;
					if(apdat_.GetTimeZone() == 3) {
						act = ACT_SLEEP;
					}
					else {
						while(true) {
							int[] actList = ACT_LIST;
							// Redrawing in this loop is what makes sleep rarer than the other
							// three acts, which are accepted on the first draw.
							act = ext.util.Lib.Random<int>(actList);
							if(act == ACT_SLEEP) {
								if(ext.util.Lib.Random(101) < 20) {
									break;
								}
							}
							else {
								break;
							}
						}
					}
					AddCommandAct(act);
				}
				try {
					while(0 < script_.Count) {
						// Reset on every pass, so each expansion lands directly behind the entry
						// at index 0.
						insertScriptIndex_ = 1;
						int[] script = script_[0];
						int type     = script[0];
						if(type == SCR_ACT) {
							int newact = script[1];
							if(newact == ACT_WAIT) {
								// Waiting is sequence 0 looped for a random count between 50 and
								// 100.
								AddCommandAnime(0, ext.util.Lib.GetRand(50, 100));
							}
							else if(newact == ACT_WALK) { 
								AddCommandMove(ext.util.Lib.GetRand(100, 400));
							}
							else if(newact == ACT_EAT) {
								// Eating and sleeping have three parts: an intro with count 0 that
								// plays once, a loop with a random count, and an outro played
								// once.
								AddCommandAnime(2,  0);
								AddCommandAnime(4,  ext.util.Lib.GetRand(200, 400));
								AddCommandAnime(6,  0);
							}
							else if(newact == ACT_SLEEP) {
								AddCommandAnime(10, 0);
								AddCommandAnime(12, ext.util.Lib.GetRand(400,800));
								AddCommandAnime(14, 0);
							}
							script_.RemoveAt(0);
						}
						else if(type == SCR_ANIME) {
							int maxFrame = apdat_.resAnimal_.seb[script[1]].GetMaxFrame();
							// The started flag, field 2, resets frame_ to 0 only on the first tick
							// of this command.
							if(script[2] == 0) {
								script[2] = 1;
								frame_ = 0;
							}
							seb_ = script[1];
							frame_ = (frame_ + 1)%maxFrame;
							// Field 3 counts down every tick, but the command ends only when the
							// frame also wraps to 0. A count of 0 plays the sequence once. A count
							// of 50 with 8 frames ends at tick 56, the first wrap at or after 50
							// ticks.
							script[3]--;
							if(frame_ == 0 && script[3] <= 0) {
								script_.RemoveAt(0);
								// continue starts the next command in the same tick, so there is
								// no idle frame between commands.
								continue;
							}
						}
						else if(type == SCR_MOVE) {
							// The animal moves half a unit per tick in its facing direction and
							// probes the cell 10 units ahead (0.5 times 20).
							script[1]--;
							float ofs = 0.5f;
							if(reverse_) {
								ofs *= -1;
							}
							int[] cell = parent_.parent_.map_.GetCellLocation(x_+ofs*20f, y_);
							MapChip chip = parent_.parent_.map_.GetMapChip(cell[0], cell[1]);
							// 建物境界
							if(chip == null || chip.building_ != parent_) {
								ofs *= -1;
								reverse_ = !reverse_;
							}
							// Walking always uses sequence 8, whatever sequence the previous
							// command left.
							seb_ = 8;
							int maxFrame = apdat_.resAnimal_.seb[8].GetMaxFrame();
							frame_ = (frame_ + 1)%maxFrame;
							x_ += ofs;
							
							if(script[1] <= 0) {
								script_.RemoveAt(0);
								continue;
							}
						}
						// Getting here means the head command is still running, so the next one
						// waits for a later tick.
						break;
					}
				}
				finally {
					// In finally, so any AddCommand call made outside Update appends again, even
					// when processing throws.
					insertScriptIndex_ = -1;
				}
			}
			private void AddCommandAct(int act)
			{
				AddCommand(new int[] { SCR_ACT, act});
			}
			private void AddCommandAnime(int seb, int time = 0)
			{
				AddCommand(new int[]{ SCR_ANIME, seb, 0, time});
			}
			private void AddCommandMove(int time)
			{
				AddCommand(new int[]{ SCR_MOVE, time});
			}
			
			/// <summary>
			/// Public entry point. Outside Update it appends to the tail; inside Update it inserts
			/// at insertScriptIndex_ and moves that index on, so three inserts keep their call
			/// order behind the head.
			/// </summary>
			public void AddCommand(int[] script)
			{
				if(insertScriptIndex_ == -1) {
					script_.Add(script);
				} else {
					script_.Insert(insertScriptIndex_, script);
					insertScriptIndex_ ++;
				}
			}
			
			/// <summary>
			/// Writes the command count, then each array. insertScriptIndex_ is not stored; after
			/// Load it is -1 unless Update is running.
			/// </summary>
			public override void Save(OutputStream os)
			{
				base.Save(os);
				StreamUtil.WriteInt(os, script_.Count);
				for(int i = 0; i < script_.Count; i++) {
					Lib.WriteIntArray(os, script_[i]);
				}
			}
			/// <summary>
			/// Replaces the queue instead of appending, so loading discards any commands that were
			/// queued before.
			/// </summary>
			public override void Load(InputStream ism)
			{
				base.Load(ism);
				script_  = new List<int[]>();
				int size = StreamUtil.ReadInt(ism);
				for(int i = 0; i < size; i++) {
					script_.Add(Lib.ReadIntArray(ism));
				}
			}
		}

		/// <summary>
		/// Figure on a running machine. modelID_ -1 means no customer: only layers 0 and 1 draw.
		/// </summary>
		public class Running : ObjectBase
		{
			public int depth_;
			public Running(Building build) : base(build) { }

			public int GetMaxFrame()
			{
				return apdat_.resGame_.seb[seb_].GetMaxFrame();
			}
			public override void RegistZSort(Map map, int ofx, int ofy, int defDepth)
			{
				int posX = (int)(x_ + ofx);
				int posY = (int)(y_ + ofy);

				int tmpy = defDepth + depth_;
				// Sorted by depth_, which is fixed at construction, not by y_.
				apdat_.InsertGameObject(0, 21, tmpy, seb_, frame_, 0, posX, posY, this, 1, (ChipBase)parent_.parent_);
			}
			/// <summary>
			/// Chooses layers by index. Layers 0 and 1 always draw. Layer 2 needs a customer with
			/// age_ != 0 and gender_ 0, layer 3 age_ != 0 and gender_ 1, and layer 4 age_ 0. Layer
			/// 5 is replaced by the customer's head image, shifted by Customer.GetHeadOffset.
			/// Layers past 5 never draw, because res stays null. Layers 0-4 with a negative
			/// resource ID are skipped.
			/// </summary>
			public void Draw(Graphics g, int x, int y, int seb, int frame)
			{
				int[][] sprites = apdat_.resGame_.seb[seb].GetSprites(frame);
				Customer cus = null;
				if(modelID_ != -1) {
					cus = apdat_.customerList_[modelID_];
				}
				for(int i = 0; i < sprites.Length; i++) {
					int[] sp = sprites[i];
					int resID = sp[1];
					Image res = null;
					int hx = 0, hy = 0;
					if(i == 0 || i == 1) {
						if(resID < 0) {
							continue;
						}
						res = apdat_.resGame_.img[resID];
					}
					else if(i == 2 && cus != null && cus.age_ != 0 && cus.gender_ == 0) {
						if(resID < 0) {
							continue;
						}
						res = apdat_.resGame_.img[resID];
					}
					else if(i == 3 && cus != null && cus.age_ != 0 && cus.gender_ == 1) {
						if(resID < 0) {
							continue;
						}
						res = apdat_.resGame_.img[resID];
					}
					else if(i == 4 && cus != null && cus.age_ == 0) {
						if(resID < 0) {
							continue;
						}
						res = apdat_.resGame_.img[resID];
					}
					else if(i == 5 && cus != null) {
						res = apdat_.resHead_.img[cus.imgHead_];
						Customer.GetHeadOffset(ref hx, ref hy, sp[2], sp[4], sp[8], cus.age_);
					}
					if(res == null) {
						continue;
					}
					Lib.DrawSprite(g, res, sp, (x+hx), (y+hy));
				}
			}
			public override void Update()
			{
			}
			public override void Save(OutputStream os)
			{
				base.Save(os);
				StreamUtil.WriteInt(os, depth_);
			}
			public override void Load(InputStream ism)
			{
				base.Load(ism);
				depth_  = StreamUtil.ReadInt(ism);
			}
		}
		/// <summary>
		/// Target figure in a shooting room. type_ chooses base sequence 300 or 306, and Draw adds
		/// 1 while reverse_ is set. balloon_ is drawn only while it is a valid index into
		/// apdat_.fukidashiList_.
		/// </summary>
		public class Shooting : ObjectBase
		{
			public const int TYPE_BEAR = 0, TYPE_MAN = 1;

			public int type_;
			public int step_;
			public int depth_;
			public int balloon_ = -1;

			public Shooting(Building build) : base(build) { }
			/// <summary>
			/// x is sprite field 6 plus half of field 4, depth is y plus field 5, and a mirrored
			/// layout shifts x by 60.
			/// </summary>
			public Shooting(Building build, int type, int[] sp, bool reverse) : base(build)
			{
				type_    = type;
				x_       = parent_.x_ + sp[6]+sp[4]/2;
				y_       = parent_.y_ + sp[7];
				depth_   = (int)(y_ + sp[5]);
				reverse_ = reverse;
				if(reverse) {
					x_ += 60;
				}
				seb_    = type_ != TYPE_BEAR ? 306 : 300;
			}
			/// <summary>
			/// Restores the initial sequence and frame and hides the balloon; step_ is left as it
			/// is.
			/// </summary>
			public void Reset()
			{
				seb_     = type_ != TYPE_BEAR ? 306 : 300;;
				frame_   = 0;
				balloon_ = -1;
			}
			public override void Update()
			{
			}
			public override void RegistZSort(Map map, int ofx, int ofy, int defDepth)
			{
				int posX = (int)(x_ + ofx);
				int posY = (int)(y_ + ofy);
				
				int tmpy = defDepth + depth_;
				apdat_.InsertGameObject(0, 24, tmpy, seb_, frame_, 0, posX, posY, this, 1, (ChipBase)parent_.parent_);
			}
			public void Draw(Graphics g, int x, int y, int seb, int frame)
			{
				apdat_.resChip_.DrawSeb(g, x, y, seb+(!reverse_?0:1), frame);
				if(Lib.CheckLength(apdat_.fukidashiList_, balloon_)) {
					BalloonData.DrawFukidashi(g, balloon_, x, y-28+32, false);
				}
			}
			/// <summary>
			/// balloon_ is not saved, so a loaded target shows no balloon.
			/// </summary>
			public override void Save(OutputStream os)
			{
				base.Save(os);
				StreamUtil.WriteInt(os, type_);
				StreamUtil.WriteInt(os, step_);
				StreamUtil.WriteInt(os, depth_);
			}
			public override void Load(InputStream ism)
			{
				base.Load(ism);
				type_ = StreamUtil.ReadInt(ism);
				step_ = StreamUtil.ReadInt(ism);
				depth_ = StreamUtil.ReadInt(ism);
			}
		}
		/// <summary>
		/// Bed slot; while customerID_ is negative the bed draws empty, otherwise it also draws
		/// that customer's head.
		/// </summary>
		public class EsteBed : ObjectBase
		{
			public int depth_;
			public int customerID_ = -1;

			public EsteBed(Building build) : base(build) { }
			/// <summary>
			/// Depth is y plus field 5, unless the next sprite entry has ID -100; then that entry's
			/// field 7 sets the depth. Running figures, chairs and food slots use the same
			/// next-entry rule. reverse chooses sequence 312 or 313.
			/// </summary>
			public EsteBed(Building build, int[] sp, bool reverse, int layer, int[][] sprite) : base(build)
			{
				customerID_ = -1;
				x_          = parent_.x_ + sp[6]+sp[4]/2;
				y_          = parent_.y_ + sp[7];
				depth_      = (int)(y_ + sp[5]);
				if(layer+1 < sprite.Length && sprite[layer+1][1] == -100) {
					depth_ = (int)(y_ + sprite[layer+1][7]);
				}
				seb_ = !reverse ? 312 : 313;
			}
			
			public override void Update()
			{
			}
			public override void RegistZSort(Map map, int ofx, int ofy, int defDepth)
			{
				int posX = (int)(x_ + ofx);
				int posY = (int)(y_ + ofy);
				
				int tmpy = defDepth + depth_;
				apdat_.InsertGameObject(0, 25, tmpy, seb_, frame_, 0, posX, posY, this, 1, (ChipBase)parent_.parent_);
			}
			/// <summary>
			/// An empty bed makes a single DrawSeb call with trailing 0, 0. An occupied bed walks
			/// the frame-0 sprites: entries 0 and 2 go to DrawSeb with their index, and every other
			/// entry is replaced by the customer's head image placed by that entry's sprite data.
			/// </summary>
			public void Draw(Graphics g, int x, int y, int seb, int frame)
			{
				if(customerID_ < 0) {
					apdat_.resChip_.DrawSeb(g, x, y, seb, 0, 0);
					return;
				}
				
				int[][] sprites = apdat_.resChip_.seb[seb].GetSprites(0);
				for(int i = 0; i < sprites.Length; i++) {
					int[] sp	= sprites[i];
					if(i == 0 || i == 2) {
						apdat_.resChip_.DrawSeb(g, x, y, seb, 0, i);
						continue;
					}
					int imgID   = apdat_.customerList_[customerID_].imgHead_;
					Image res   = apdat_.resHead_.img[imgID];
					Lib.DrawSprite(g, res, sp, x, y);
				}
			}
			public override void Save(OutputStream os)
			{
				base.Save(os);
				StreamUtil.WriteInt(os, customerID_);
				StreamUtil.WriteInt(os, depth_);
			}
			public override void Load(InputStream ism)
			{
				base.Load(ism);
				customerID_ 	= StreamUtil.ReadInt(ism);
				depth_			= StreamUtil.ReadInt(ism);
			}
		}
		
		/// <summary>
		/// Upper clamp for each group's interest in SetBuildCombo. It is also the fixed popularity
		/// of schools and waiting places, and the middle threshold in GetBuildFrame.
		/// </summary>
		public const    int INTEREST_MAX = 50;
		/// <summary>
		/// BAG_INDEX and BAG_RESERVE pick a bagPoint_ list by reverse_; BAG_FRAME is the index of
		/// the drawn frame inside each locker_ entry.
		/// </summary>
		public const    int BAG_INDEX = 0;
		public const    int BAG_RESERVE = 1;
		public const    int BAG_FRAME = 2;
		public const    int TYPE_WALL = ChipModel.TYPE_WALL;
		public const    int TYPE_HOTEL = ChipModel.TYPE_HOTEL_BUILD;
		public const    int TYPE_LAMP = ChipModel.TYPE_PISTE_BUILD;
		public const    int HOTEL_TYPE_JAPANESE = ChipModel.HOTEL_BUILD_TYPE_LOBBY;
		public const    int HOTEL_TYPE_BAR = ChipModel.HOTEL_BUILD_TYPE_TICKET;
		public const    int HOTEL_TYPE_EX_BAR = ChipModel.HOTEL_BUILD_TYPE_RENTAL;
		public const    int HOTEL_TYPE_GOLF = ChipModel.HOTEL_BUILD_TYPE_TUNEUP;
		public static int[] LAMP_COLOR = new int[]{
			Graphics.GetColorOfRGB(255, 230, 100),// Yellow
			Graphics.GetColorOfRGB(255, 100, 100),// Red
			Graphics.GetColorOfRGB(100, 255, 220),// Cyan
			Graphics.GetColorOfRGB( 70, 220,  30),// Green
			Graphics.GetColorOfRGB(250, 130, 230),// Purple
		};
		/// <summary>
		/// Static buffer returned by _GetVisitPos and shared by all buildings; every call
		/// overwrites it, so callers must copy both values before the next GetVisitPos or GetBedPos
		/// call.
		/// </summary>
		private static int[] posTmp_ = new int[2];
		
		public bool       noWayEntrance_; // 行き止まり（出入口）
		public bool       noWayPiste_;    // 行き止まり（リフト）
		public int        modelID_;
		public int        fixFrame_;
		public int        buildTime_;
		public int        frame_;
		public int        heatLv_;
		public int        lampColor_;
		public sbyte      reverse_ = 1;	// 表示反転フラグ
		public sbyte      dir_ = 1;
		/// <summary>
		/// When not -1, GetSeb uses the model's fixed seb_, and GetFrame returns exDir_ itself as
		/// the frame.
		/// </summary>
		public int        exDir_ = -1;
		/// <summary>
		/// 0 is the state IsBuild reports as true. In that state GetPopular, GetPisteMood and
		/// GetEnvironment return 0, and neighbour scans skip the building.
		/// </summary>
		public sbyte      build_ = 1;
		/// <summary>
		/// One slot per visit point, where null means free. Models without visit points get length
		/// 0, which IsFullHouse reports as full.
		/// </summary>
		public HumanCustomer[] visitHuman_;
		/// <summary>
		/// Indices into apdat_.humans_[0] read by Load and turned into objects by LoadFinal.
		/// </summary>
		private int[]     visitHumanFinal_;
		public List<int>  spotParent_ = new List<int>();
		/// <summary>
		/// One entry per bag point, -1 when empty; any other value is passed to InsertGameObject
		/// when drawing.
		/// </summary>
		public List<int>  bedRoomBag_;
		/// <summary>
		/// Entries are {value, flag, frame}, created as {-1, 1, 1}; GetLockerEmptyNum counts the
		/// flag and RegistZSortObject draws the frame.
		/// </summary>
		public List<int[]> locker_;
		public List<object[]> buildCombo_;
		/// <summary>
		/// [age][gender] interest, copied from the model and then shifted by combos, clamped to
		/// 1..INTEREST_MAX.
		/// </summary>
		public int[][]    interest_;
		/// <summary>
		/// Sum of GetEnvironment over neighbouring buildings with nonzero build_, accumulated by
		/// SetBuildCombo.
		/// </summary>
		private int       environment_;
		public List<Spot> buildSpot_;
		public int[][]    guestNum_;
		public long       monthlyProfit_;
		public long       monthlyCost_;
		/// <summary>
		/// Indexed by food id across the whole food list, not by position in the model's menu;
		/// allocated only when the model sells food.
		/// </summary>
		public int[]      foodProfit_;
		public int[]      foodCost_;
		public int[]      foodStock_;
		/// <summary>
		/// Recomputed only by SetFoodStockInfo. SetSaleInfo changes foodStock_ without touching
		/// these totals, so IsShopStockOk reflects the last SetFoodStockInfo call.
		/// </summary>
		public int        foodStockAllNum_;
		public int        foodStockAllMax_;
		
		public HumanCustomer instructor_;
		private int          instructorFinal_ = -1;
		/// <summary>
		/// Entries are {harvest id, hour counter, ready count}.
		/// </summary>
		public int[][]    harvestTime_;
		public List<Chair> chairs_;
		public List<Clerk> clerks_;
		public List<Animal> animals_;
		public List<Running> running_;
		public List<Shooting> shooting_;
		public List<EsteBed> esteBed_;

		public Building(MapChip chip) : base(chip)
		{
		}
		/// <summary>
		/// Changes the shared ChipModel too (find_ = 0, new_ = 1). When the model's build time is
		/// not positive, build_ becomes 1 whatever isBuild says, and the model's build-event fields
		/// are cleared.
		/// </summary>
		public Building(MapChip chip, int modelID, int frame, sbyte dir = 1, sbyte isBuild = 1, int entranceID = 0, int exDir = -1) : base(chip)
		{
			ChipModel cm = apdat_.chipModelList_[modelID];
			cm.find_ = 0;
			cm.new_  = 1;

			modelID_ = modelID;
			fixFrame_ = frame;
			dir_ = dir;
			exDir_ = exDir;

			build_ = isBuild;
			if(cm.buildTime_ <= 0) {
				build_ = 1;
				if(cm.buildBeforeAfter_ == 1) {
					cm.buildEventTime_ = 0;
				}
				cm.buildBeforeAfter_ = 0;
			}

			ResetShopInfo();

			// reverse_ is 1 only for dir 1; GetVisitSeb, bag drawing and GetVisitPointSize read
			// it.
			reverse_ = dir == 1 ? (sbyte)1 : (sbyte)0;

			if(cm.visitPoint_ != null) {
				// Sized by the model's first visit-point list, with at least one slot whenever
				// visitPoint_ exists.
				visitHuman_ = new HumanCustomer[cm.visitPoint_[0].Count];
				if(visitHuman_.Length == 0) {
					visitHuman_ = new HumanCustomer[1];
				}
			}
			else {// カンバン、立て札、自販機等。訪問先はx,yになる
				visitHuman_ = new HumanCustomer[0];
			}
			// Must come after dir_ is set, since several branches pick points through
			// ChipModel.ConvDir(dir_).
			InitHotelBuildInfo(chip, cm, dir);

			if(cm.IsPisteHarvestChip(true)) {
				harvestTime_ = new int[cm.productHarvest_.Count][];
				for(int i = 0; i < cm.productHarvest_.Count; i++) {
					Harvest h = cm.productHarvest_[i];
					harvestTime_[i] = new int[]{h.id_, 0, 0};
				}
			}

			// animals_ is non-null after this constructor even when the model has no animal.
			animals_ = new List<Animal>();
			if(cm.animal_ < 0) {
				return;
			}
			// Each frame-0 sprite with ID -107 spawns one animal at field 6 plus half of field 4,
			// and field 7 plus field 5. A nonzero field 8 mirrors it, and a horizontally flipped
			// sequence toggles the mirror and shifts x by 60.
			Seb sebStart = cm.GetSeb(dir);
			foreach(int[] sp in sebStart.GetSprites(0)) {
				if(sp[1] != -107) {
					continue;
				}
				int posX     = chip.x_ + sp[6] + sp[4]/2;
				int posY     = chip.y_ + sp[7] + sp[5];

				Animal anm      = new Animal(this);
				anm.modelID_    = cm.animal_;
				anm.x_          = posX;
				anm.y_          = posY;
				anm.seb_        = 0;
				anm.reverse_    = sp[8] != 0;
				if(sebStart.IsFlipHorizontal()) {
					anm.reverse_ = !anm.reverse_;
					anm.x_ += 60;
				}

				animals_.Add(anm);
			}
		}

		/// <summary>
		/// Maps dir_ 0-3 to sequences 73, 25, 24 and 72; any other value falls back to 25, the dir_
		/// 1 entry.
		/// </summary>
		public int GetFoodGetSeb()
		{
			if(dir_ == 1) {
				return 25;
			}
			if(dir_ == 2) {
				return 24;
			}
			if(dir_ == 3) {
				return 72;
			}
			if(dir_ == 0) {
				return 73;
			}
			return 25;
		}
		/// <summary>
		/// Maps dir_ 0-3 to sequences 84, 27, 26 and 83; any other value falls back to 27.
		/// </summary>
		public int GetStandupFoodSeb()
		{
			if(dir_ == 1) {
				return 27;
			}
			if(dir_ == 2) {
				return 26;
			}
			if(dir_ == 3) {
				return 83;
			}
			if(dir_ == 0) {
				return 84;
			}
			return 27;
		}
		/// <summary>
		/// Maps dir_ 0-3 to sequences 86, 29, 28 and 85.
		/// </summary>
		public int GetStandupDrinkSeb()
		{
			if(dir_ == 1) {
				return 29;
			}
			if(dir_ == 2) {
				return 28;
			}
			if(dir_ == 3) {
				return 85;
			}
			if(dir_ == 0) {
				return 86;
			}
			return 27;
		}
		
		/// <summary>
		/// True when either dead-end flag is set; GetAreaTable then leaves the building out.
		/// </summary>
		public bool noWay_ {
			get { return noWayEntrance_ || noWayPiste_; }
		}
		
		/// <summary>
		/// Returns {food id, stock} pairs for the model's foods that have positive stock, in menu
		/// order; the list is empty for a building without a food stock.
		/// </summary>
		public List<int[]> GetShopItem()
		{
			List<int[]> ret = new List<int[]>();
			if(foodStock_ == null)
			{
				return ret;
			}
			
			ChipModel cm = GetModel();
			for(int i = 0; i < cm.foodList_.Count; i++) {
				Food food = apdat_.foodList_[cm.foodList_[i]];
				if(foodStock_[food.id_] <= 0) continue;

				ret.Add(new int[]{ food.id_, foodStock_[food.id_] });
			}
			return ret;
		}
		public bool IsShopStockOk()
		{
			// A building without a food stock is never out of stock.
			if(foodStock_ == null) {
				return true;
			}
			return (0 < foodStockAllNum_);
		}
		/// <summary>
		/// Adds each menu food's current stock and its full stock (food.GetStock()) into the two
		/// totals.
		/// </summary>
		public void SetFoodStockInfo()
		{
			foodStockAllNum_   = 0;
			foodStockAllMax_   = 0;
			if(foodStock_ == null) {
				return;
			}
			ChipModel cm = GetModel();
			for(int i = 0; i < cm.foodList_.Count; i++)
			{
				Food food = apdat_.foodList_[cm.foodList_[i]];
				foodStockAllNum_ += foodStock_[food.id_];
				foodStockAllMax_ += food.GetStock();
			}
		}
		/// <summary>
		/// Refills every menu food to full stock and clears the monthly totals. The per-food arrays
		/// are rebuilt only when the model sells food; otherwise foodStock_ stays null, which the
		/// stock methods treat as no shop. The aggregate totals are not updated here.
		/// </summary>
		public void ResetShopInfo()
		{
			ChipModel cm = GetModel();
			foodStock_			= null;
			monthlyProfit_      = 0;
			monthlyCost_        = 0;
			if(0 < cm.foodList_.Count) {
				foodProfit_  		= new int[apdat_.foodList_.Length];
				foodCost_    		= new int[apdat_.foodList_.Length];
				foodStock_ 			= new int[apdat_.foodList_.Length];
				for(int i = 0; i < cm.foodList_.Count; i++) {
					Food food = apdat_.foodList_[cm.foodList_[i]];
					foodStock_[food.id_] = food.GetStock();
				}
			}
		}
		
		public bool IsFullHouse()
		{
			// A null visit array counts as full, so callers never try to place a visitor into it.
			if(visitHuman_ == null) {
				return true;
			}
			for(int i = 0; i < visitHuman_.Length; i++) {
				if(visitHuman_[i] == null) {
					return false;
				}
			}
			return true;
		}
		/// <summary>
		/// Returns the first entry whose ready count is positive, or null when nothing is ready or
		/// there are no harvests.
		/// </summary>
		public int[] GetFirstHarvest()
		{
			if(harvestTime_ == null) {
				return null;
			}
			for(int i = 0; i < harvestTime_.Length; i++)
			{
				int[] dat = harvestTime_[i];
				if(dat[2] <= 0) {
					continue;
				}
				return dat;
			}
			return null;
		}
		public Chair GetChair(int index)
		{
			// Returns null whenever Lib.CheckLength rejects the index.
			if (!Lib.CheckLength(chairs_, index)) {
				return null;
			}
			return chairs_[index];
		}

		/// <summary>
		/// Only type 7 models get this state, and the branch order decides what is built. Shooting
		/// rooms return first. Types 0, 2 and 4, or any type other than 9 with shopClerk_ set,
		/// create clerks and beds. Later branches handle 5 (bags), 3 (lockers), 14 (running), 9
		/// (instructor) and 16 (chairs), and each is reached only when the clerk condition fails.
		/// </summary>
		private void InitHotelBuildInfo(MapChip chip, ChipModel model, sbyte dir)
		{
			if(model.type_ != 7) {
				return;
			}
			InitHotelBuildParam();
			clerks_ = new List<Clerk>();
			
			bedRoomBag_ = new List<int>();
			locker_     = new List<int[]>();
			
			// guestNum_ is [age count][2] counters, summed by GetGuestNum.
			guestNum_   = java.util.JTool.MakeArray<int[][]>(new int[]{ Customer.AGE_LIST.Length, 2 });;

			if(model.IsShootingRoom()) {
				shooting_    = new List<Shooting>();
				Seb sebStart = model.GetSeb(dir);
				int[][] sbSp = sebStart.GetSprites(0);
				foreach(int[] sp in sbSp) {
					int startID = sp[1];
					int type    = -1;
					// Only markers -130 and -131 create targets; every other sprite is ignored.
					if(startID == -130) {
						type = Shooting.TYPE_BEAR;
					}
					else if(startID == -131) {
						type = Shooting.TYPE_MAN;
					}
					if(type == -1) {
						continue;
					}
					shooting_.Add(new Shooting(this, type, sp, sebStart.IsFlipHorizontal()));
				}
				return;
			}

			if(model.buildHotelType_ == 0 ||
			   model.buildHotelType_ == 2 ||
			   model.buildHotelType_ == 4 ||
			   (model.buildHotelType_ != 9 &&
				model.shopClerk_ != -1)
			  ) {
				Seb sebStart = model.GetSeb(dir);
				int[][] sbSp = sebStart.GetSprites(0);
				int index = 0;
				for(int i = 0; i < sbSp.Length; i++) {
					int[] sp = sbSp[i];
					// A -140 marker creates a bed in this branch whatever the hotel type, and it
					// is checked before the -101 clerk marker.
					if(sp[1] == -140) {
						if(esteBed_ == null) {
							esteBed_ = new List<EsteBed>();
						}
						esteBed_.Add(new EsteBed(this, sp, sebStart.IsFlipHorizontal(),  i,  sbSp));
						continue;
					}
					if(sp[1] != -101) {
						continue;
					}
					int posX     = chip.x_+sp[6] + sp[4]/2;
					int posY     = chip.y_+sp[7] + sp[5];

					Clerk clerk      = new Clerk(this);
					int   clerkType  = 0;
					
					// For type 0, clerk models follow the order of the -101 markers: the first
					// gets 0, the second gets 1 (the lobby clerk, which starts on sequence 6), and
					// so on.
					if(model.buildHotelType_ == 0) {
						clerkType    = index;
						if(clerkType == 1) {
							clerk.seb_ = 6;
						}
					}
					else if(model.buildHotelType_ == 2) {
						clerkType    = 3;
					}
					else if(model.buildHotelType_ == 4) {
						clerkType    = 4;
					}
					else {
						if(model.shopClerk_ == -1) {
							continue;
						}
						clerkType    = model.shopClerk_;
					}
					clerk.x_        = posX;
					clerk.y_        = posY;
					clerk.modelID_  = clerkType;
					clerk.reverse_  = sp[8] != 0;
					if(sebStart.IsFlipHorizontal()) {
						clerk.x_ += 60;
					}

					clerks_.Add(clerk);
					// index counts only clerks actually added, so a bed marker between clerk
					// markers does not skip a model number.
					index++;
				}
				return;
			}
			if(model.buildHotelType_ == 5) {
				// One empty (-1) bag slot per bag point of the current direction.
				for(int i = 0; i < model.bagPoint_[ChipModel.ConvDir(dir_)].Count; i++)	{
					bedRoomBag_.Add(-1);
				}
				return;
			}
			if(model.buildHotelType_ == 3) {
				for(int i = 0; i < model.lockerPoint_[ChipModel.ConvDir(dir_)].Count; i++) {
					locker_.Add(new int[]{ -1, 1, 1 });
				}
				return;
			}
			if(model.buildHotelType_ == 14) {
				running_ = new List<Running>();
				Seb sebStart = model.GetSeb(dir);
				int[][] sbSp = sebStart.GetSprites(0);
				for(int i = 0; i < sbSp.Length; i++)	{
					int[] sp = sbSp[i];
					if(sp[1] != -108) {
						continue;
					}
					// A running figure starts without a customer and uses sequence 43 or 44 by its
					// mirror flag.
					Running run   = new Running(this);
					run.modelID_  = -1;
					run.x_        = chip.x_ + sp[6];
					run.y_        = chip.y_ + sp[7];
					run.reverse_  = sp[8] != 0;
					run.depth_    = chip.y_+sp[7]+sp[5];
					if(i+1 < sbSp.Length) {
						int[] nextSP = sbSp[i+1];
						if(nextSP[1] == -100) {
							run.depth_ = chip.y_+nextSP[7];
						}
					}
					if(sebStart.IsFlipHorizontal()) {
						run.x_ += 60;
					}
					run.seb_      = !run.reverse_ ? 43 : 44;
					running_.Add(run);
				}
				return;
			}
			
			// 先生人員配置
			if(model.buildHotelType_ == 9) {
				// Builds the instructor from the clerk model's customer and places it at the first
				// instructor point. It is dressed by season (column 0 in winter, else 1) into
				// equipment slots 0 and 4-7 and added to humans_[0]; Dispose removes it again.
				ClerkModel cm   = apdat_.clerkList_[model.shopClerk_];
				Customer   cc   = apdat_.customerList_[cm.instructorCustomer_];
				HumanCustomer hc = instructor_ = new HumanCustomer(cc, 1);
				hc.map_ = parent_.map_;
				hc.school_ = this;
				int[] dirPos = model.instructorPoint_[ChipModel.ConvDir(dir_)][0];
				hc.SetPosition(dirPos[0]+chip.x_, dirPos[1]+chip.y_, dirPos[2]);
				hc.wearEquip_= 0;
				bool isWinter = apdat_.IsWinter();
				int  season   = isWinter ? 0 : 1;
				hc.equip_[0] = cm.instructorInfo_[0][season];
				hc.equip_[4] = cm.instructorInfo_[1][season];
				hc.equip_[5] = cm.instructorInfo_[2][season];
				hc.equip_[6] = cm.instructorInfo_[3][season];
				hc.equip_[7] = cm.instructorInfo_[4][season];
				apdat_.humans_[0].Add(hc);
				return;
			}
			//バイキング部分。チェアを追加
			if(model.buildHotelType_ == 16) {
				chairs_ = new List<Chair>();
				Seb sebStart = model.GetSeb(dir);
				int[][] sbSp = sebStart.GetSprites(0);
				for(int i = 0; i < sbSp.Length; i++)	{
					int[] sp = sbSp[i];
					// Any sprite whose ID maps to a chair sequence becomes a chair, and each
					// chair's id is its index in chairs_.
					int id = ChipModel.GetChairSebID(sp[1]);
					if(id < 0) {
						continue;
					}
					Chair c   = new Chair(this, chairs_.Count, sp, sebStart.IsFlipHorizontal());
					c.depth_  = y_+sp[7]+sp[5];
					if(i+1 < sbSp.Length) {
						int[] nextSP = sbSp[i+1];
						if(nextSP[1] == -100) {
							c.depth_ = y_+nextSP[7];
						}
					}
					chairs_.Add(c);
				}
				return;
			}
		}
		
		/// <summary>
		/// Only clerks and animals have per-tick logic; null lists are skipped.
		/// </summary>
		public void Update()
		{
			ObjectBase.Update(clerks_);
			ObjectBase.Update(animals_);
		}

		/// <summary>
		/// The offset (drawX - defPosX, drawY - defPosY) turns the children's map coordinates into
		/// screen positions. The base depth gains Map.GetBuildInDepth, so inner objects sort
		/// relative to the building. Food slots, bags and lockers follow.
		/// </summary>
		public void RegistZSortObject(Map map, int defPosX, int defPosY, int drawX, int drawY, int defDepth)
		{
			int ofsX = drawX - defPosX;
			int ofsY = drawY - defPosY;
			int chipX = ax_;
			int chipY = ay_;
			int tmpy = defDepth + Map.GetBuildInDepth(width_, height_);

			ObjectBase.RegistZSort(map, clerks_,   ofsX, ofsY, tmpy);
			ObjectBase.RegistZSort(map, animals_,  ofsX, ofsY, tmpy);
			
			ObjectBase.RegistZSort(map, running_,  ofsX, ofsY, tmpy);
			ObjectBase.RegistZSort(map, chairs_, ofsX, ofsY, tmpy);
			ObjectBase.RegistZSort(map, shooting_, ofsX, ofsY, tmpy);
			ObjectBase.RegistZSort(map, esteBed_, ofsX, ofsY, tmpy);
			
			ChipModel cm = GetModel();
			if(cm.IsViking()) {
				// フードコーナー
				int[][] sprites = cm.GetSeb(dir_).GetSprites(0);
				int ofs = cm.GetSeb(dir_).IsFlipHorizontal() ? 60 : 0;
				int count = 0;
				List<int> showMenu = cm.GetVikingShowMenu();
				for(int i = 0; i < sprites.Length; i++) {
					int[] sp    = sprites[i];
					int startID = sp[1];
					if(startID != -120) {
						continue;
					}
					// Food slots (-120 markers) are filled in menu order. With 3 slots and 2 menu
					// items only the first two show, and the rest stay empty.
					if(count < showMenu.Count) {
						int posX    = drawX + sp[6] + ofs;
						int posY    = drawY + sp[7];
						int depth   = sp[7] + defPosY + defDepth;
						if(i+1 < sprites.Length) {
							int[] nextSP = sprites[i+1];
							if(nextSP[1] == -100) {
								depth = (defPosY + defDepth + nextSP[7]);
							}
						}
						depth += Map.GetBuildInDepth(cm.width_, cm.height_);
						apdat_.InsertGameObject(0, 23, 0, depth, 0, 0, posX, posY, sp[8], 0, 0, apdat_.foodList_[showMenu[count]]);
						count++;
					}
				}
			}
			
			if(bedRoomBag_ != null && 0 < bedRoomBag_.Count) {
				// The bag list is chosen by reverse_, and the loop stops at the shorter of the two
				// lists; bags with negative values are skipped.
				List<int[]> bagPoint = cm.bagPoint_[reverse_ != 0 ? Building.BAG_INDEX : Building.BAG_RESERVE];
				for(int i = 0; i < bedRoomBag_.Count && i < bagPoint.Count; i++) {
					if(bedRoomBag_[i] < 0) continue;
					int posX  = bagPoint[i][0] + drawX;
					int posY  = bagPoint[i][1] + drawY;
					int depth = bagPoint[i][4] + defPosY + defDepth;
					int type  = bagPoint[i][3];
					apdat_.InsertGameObject(0, 18, bedRoomBag_[i], depth, 0, 0, posX, posY, type, 0, parent_);
				}
			}
			if(locker_ != null && 0 < locker_.Count) {
				List<int[]> lockerPoint = cm.lockerPoint_[ChipModel.ConvDir(dir_)];
				// Iterates over the lockers' point list and reads locker_[i], so locker_ needs at
				// least as many entries as there are points.
				for(int i = 0; i < lockerPoint.Count; i++) {
					int posX  = lockerPoint[i][0] + drawX;
					int posY  = lockerPoint[i][1] + drawY;
					int depth = lockerPoint[i][1] + lockerPoint[i][3] + defPosY + defDepth;
					int type  = lockerPoint[i][4];
					int frame = locker_[i][Building.BAG_FRAME];
					apdat_.InsertGameObject(0, 19, frame, depth, 0, 0, posX, posY, type, 0, parent_);
				}
			}
		}

		/// <summary>
		/// On each call, harvests in season (their season bits overlap the current flag) advance
		/// their hour counter modulo harvestHour_, and each wrap adds one ready unit. With
		/// harvestHour_ 3, one unit is added every third call.
		/// </summary>
		public void UpdateHarvest()
		{
			if(harvestTime_ == null) {
				return;
			}
			
			int seasonFlag = apdat_.GetSeasonFlag();
			for(int i = 0; i < harvestTime_.Length; i++)
			{
				int[] dat = harvestTime_[i];
				
				Harvest harvest = apdat_.harvestList_[dat[0]];
				if((harvest.harvestSeason_ & seasonFlag) == 0 ) {
					continue;
				}
				// 収穫時間を計算
				dat[1]			 = (dat[1] + 1) % harvest.harvestHour_;
				if(dat[1] == 0) {
					dat[2]++;
				}
			}
		}
		/// <summary>
		/// Moves all ready counts into the global Harvest totals and clears them; returns true if
		/// anything was moved.
		/// </summary>
		public bool MonthHarvest()
		{
			if(harvestTime_ == null) {
				return false;
				}
			
			bool ret = false;
			for(int i = 0; i < harvestTime_.Length; i++)
			{
				int[] dat = harvestTime_[i];
				if(0 < dat[2]) {
					Harvest harvest = apdat_.harvestList_[dat[0]];
					harvest.Add(dat[2]);
					dat[2] = 0;
					ret    = true;
				}
			}
			return ret;
		}

		/// <summary>
		/// Starts the first idle lobby clerk (model 1, step 0). Returns false when the building is
		/// not type 0 or no such clerk is idle.
		/// </summary>
		public bool CallLobby()       // ロビー案内係を呼び出す
		{
			if(GetModel().buildHotelType_ != 0) {
				return false;
			}
			for(int i = 0; i < clerks_.Count; i++)
			{
				Clerk clerk = clerks_[i];
				if(clerk.modelID_ == 1 && clerk.step_ == 0)
				{
					clerk.step_ = 1;
					return true;
				}
			}
			return false;
		}

		public bool IsBuild()
		{
			return build_ == 0;
		}
		public int GetBuildTimeMax()
		{
			return GetModel().buildTime_;
		}
		/// <summary>
		/// Maps the build ratio to construction frame 0-3 at thresholds 25, 50 (INTEREST_MAX) and
		/// 75; a ratio of 60 gives frame 2.
		/// </summary>
		public int GetBuildFrame()
		{
			int ratio = Lib.GetRatio(buildTime_, GetBuildTimeMax());
			if(75 <= ratio) {
				return 3;
			}
			if(Building.INTEREST_MAX <= ratio) {
				return 2;
			}
			if(25 <= ratio) {
				return 1;
			}
			return 0;
		}
		/// <summary>
		/// Returns how many entries have a nonzero flag (field 1): 5 lockers with 2 flags at 0 give
		/// 3.
		/// </summary>
		public int GetLockerEmptyNum()
		{
			if(locker_ == null || locker_.Count <= 0) {
				return 0;
			}
			int count = 0;
			for(int i = 0; i < locker_.Count; i++) {
				if(locker_[i][1] == 0) {
					count++;
				}
			}
			return locker_.Count - count;
		}
		/// <summary>
		/// Counts free (null) visit slots; visitHuman_ must be set, which after Load happens only
		/// in LoadFinal.
		/// </summary>
		public int GetVisitEmptyNum()
		{
			int count = 0;
			for(int i = 0; i < visitHuman_.Length; i++)
			{
				if(visitHuman_[i] != null) {
					count++;
				}
			}
			return visitHuman_.Length - count;
		}
		
		/// <summary>
		/// Falls back to the chip's cell centre when the model has no point for this index. A real
		/// point comes back in the shared posTmp_ buffer.
		/// </summary>
		public int[] GetVisitPos(int index)
		{
			int[] ret = _GetVisitPos(index, GetModel().visitPoint_);
			return (ret == null ? parent_.GetCellCenter() : ret);
		}
		/// <summary>
		/// Takes the point list for the current direction and adds the chip origin. Returns null
		/// for a missing list, an out-of-range index or an empty entry.
		/// </summary>
		private int[] _GetVisitPos(int index, List<int[]>[] point)
		{
			if(point == null || point.Length <= 0) {
				return null;
			}
			List<int[]> posList = point[ChipModel.ConvDir(dir_)];
			if(!Lib.CheckLength(posList, index)) {
				return null;
			}
			if(posList[index].Length <= 0) {
				return null;
			}
			int[] pos = posList[index];
			if(0 < pos.Length) {
				posTmp_[0] = pos[0]+parent_.x_;
				posTmp_[1] = pos[1]+parent_.y_;
				return posTmp_;
			}
			return null;
		}
		
		/// <summary>
		/// The null check looks at the ConvDir list, but the count comes from list 0 when reverse_
		/// is 1 and from list 1 otherwise.
		/// </summary>
		public int GetVisitPointSize()
		{
			List<int[]>[] visitPoint = GetModel().visitPoint_;
			if(visitPoint == null || visitPoint.Length <= 0 || visitPoint[ChipModel.ConvDir(dir_)] == null) return 0;
			return visitPoint[reverse_ == 1 ? 0 : 1].Count;
		}
		/// <summary>
		/// Returns field 2 of the visit point, or the converted building direction when the point
		/// is missing.
		/// </summary>
		public int GetVisitDir(int index)
		{
			List<int[]>[] visitPoint = GetModel().visitPoint_;
			int def = ChipModel.ConvDir(dir_);
			if(visitPoint == null || visitPoint.Length <= 0) {
				return def;//visitPointの長さがなければdefを返す
			}
			List<int[]> posList = visitPoint[ChipModel.ConvDir(dir_)];
			if(!Lib.CheckLength(posList, index)) {
				return def;
			}
			if(posList[index].Length <= 0) {
				return def;//posListが0ならdef
			}
			return GetModel().visitPoint_[ChipModel.ConvDir(dir_)][index][2];
		}
		/// <summary>
		/// Pools use sequence 12 or 13 by reverse_. Other models index their move-sequence list for
		/// dir_, and an out-of-range index gives -1.
		/// </summary>
		public int GetVisitSeb(int index) 
		{
			ChipModel cm = GetModel();

			if(cm.IsPool()) {//プール？
				return reverse_ != 0 ? 12 : 13;
			}
			int[] ret = cm.GetMoveSeb(dir_);
			if(!Lib.CheckLength(ret, index)) {
				return -1;
			}
			return ret[index];
		}
		/// <summary>
		/// The resource set follows the model: swim for pools, body for moveType_ 0, nude for 1.
		/// Any other type, or an invalid sequence, gives 1.
		/// </summary>
		public int GetVisitSebMaxFrame(int index)
		{
			int   seb       = GetVisitSeb(index);
			if(seb < 0) {
				return 1;
			}
			ChipModel  cm        = GetModel();
			int   swimming  = cm.moveType_;
			int   maxFrame  = 1;
			if(cm.IsPool()) {
				maxFrame = apdat_.resSwim_.seb[seb].GetMaxFrame();
			}
			else {
				if(swimming == 0) {
					maxFrame = apdat_.resBody_.seb[seb].GetMaxFrame();
				}
				else if(swimming == 1) {
					maxFrame = apdat_.resNude_.seb[seb].GetMaxFrame();
				}
			}
			return maxFrame;
		}
		public int[] GetBedPos(int index)
		{
			return _GetVisitPos(index, GetModel().bedPoint_);
		}

		/// <summary>
		/// Builds a walking route inside the building. It starts at the node nearest the human and
		/// repeatedly moves to whichever of the current node's two links (fields 2 and 3) lies
		/// nearest the node closest to the goal, never revisiting a node. The raw goal is always
		/// the last entry, and node entries carry field 4 as a flag. Without node data, or with no
		/// start node, the route is just the goal.
		/// </summary>
		public List<int[]> GetChipNode(int goalX, int goalY, float humanX, float humanY)
		{
			List<int[]> ret = new List<int[]>();

			List<int[]>[] point = GetModel().nodePoint_;
			if(point == null || point.Length <= 0) {
				ret.Add(new int[]{ goalX, goalY });
				return ret;
			}
			List<int[]> posList = point[ChipModel.ConvDir(dir_)];
			int nodeOffX        = parent_.x_;
			int nodeOffY        = parent_.y_;
			
			int    code         = GetNearNodeIndex((int)humanX, (int)humanY, posList, nodeOffX, nodeOffY);
			if(code == -1) {
				ret.Add(new int[]{ goalX, goalY });
				return ret;
			}
			int    target       = GetNearNodeIndex(goalX, goalY, posList, nodeOffX, nodeOffY);
			int    tagetX       = posList[target][0] + nodeOffX;
			int    tagetY       = posList[target][1] + nodeOffY;
			int    targetFlag   = posList[target][4];
			
			int[]  next         = new int[2];
			int    current      = code;
			ret.Add(new int[]{ posList[code][0] + nodeOffX, posList[code][1] + nodeOffY, posList[code][4] });
			
			// Visited flags; each step marks a new node, so the loop ends within posList.Count
			// steps.
			bool[] buf          = new bool[posList.Count];
			for(int j = 0; j < buf.Length; j++) {
				buf[j] = false;
			}
		
			while(target != current) {
				next[0]     = posList[current][2];
				next[1]     = posList[current][3];
				// A node with both links negative is a dead end: the route jumps straight to the
				// goal and skips the target node.
				if(next[0] < 0 && next[1] < 0) {
					ret.Add(new int[]{ goalX, goalY });
					return ret;
				}
				buf[current] = true;
				
				long minLen   = int.MaxValue;
				int  minIndex = -1;
				
				for(int i = 0; i < next.Length; i++) {
					if(!Lib.CheckLength(posList, next[i]) || current == next[i] || buf[next[i]]) {
						continue;
					}
					long len = Lib.Length(tagetX, tagetY, posList[next[i]][0] + nodeOffX, posList[next[i]][1] + nodeOffY);
					if(len < minLen) {
						minLen   = len;
						minIndex = next[i];
					}
				}
				
				// When every link is visited or invalid, the route jumps to the target node and
				// then the goal.
				if(minIndex == -1) {
					ret.Add(new int[]{ tagetX, tagetY, targetFlag });
					break;
				}
				ret.Add(new int[]{ posList[minIndex][0] + nodeOffX, posList[minIndex][1] + nodeOffY, posList[minIndex][4] });
				current = minIndex;
			}
			ret.Add(new int[]{ goalX, goalY });
			return ret;
		}

		/// <summary>
		/// Linear scan for the nearest node; the first minimum wins on ties, and -1 comes back only
		/// for an empty list.
		/// </summary>
		private int GetNearNodeIndex(int nowX, int nowY, List<int[]> nodePoint, int nodeOffX, int nodeOffY)
		{
			int index = -1;
			long min  = long.MaxValue;
			for(int i = 0; i < nodePoint.Count; i++) {
				long len = Lib.Length(nodeOffX + nodePoint[i][0], nodeOffY + nodePoint[i][1], nowX, nowY);
				//         basept              + nodept              , nowpos
				if(len < min) {
					min = len;
					index = i;
				}
			}
			return index;
		}
		
		/// <summary>
		/// Turns the route into sub-script entries {0, x, y}. A flagged node then gets {111, 0, 0}
		/// when BitUtil.Check(bit, 1) holds, or else {112} when BitUtil.Check(bit, 2) holds.
		/// Two-field entries, like the final goal, carry no flag.
		/// </summary>
		public void AddBuildInMove(HumanCustomer h, int startX, int startY, int goalX, int goalY)
		{
			List<int[]> route = GetChipNode(goalX, goalY, startX, startY);
			for(int i = 0; i < route.Count; i++) {
				h.subScript_.Add(new int[] { 0, route[i][0], route[i][1] });
				int bit    = route[i].Length <= 2 ? 0 : route[i][2];
				if(bit == 0) {
					continue;
				}
				if(BitUtil.Check(bit, 1)) {
					h.subScript_.Add(new int[] { 111, 0, 0 });
				}
				else if(BitUtil.Check(bit, 2)) {
					h.subScript_.Add(new int[] { 112 });
				}
			}
		}

		public int[][] GetArriveMap()
		{
			return GetModel().GetArriveMap(dir_);
		}
		
		/// <summary>
		/// Resets interest and environment through InitHotelBuildParam, then continues only for
		/// models that take combos. Each combo adds its interest to every group where the model's
		/// own interest is positive, clamped to 1..50: 45 + 10 gives 50, and 3 - 5 gives 1.
		/// Environment is then summed over the area.
		/// </summary>
		public void SetBuildCombo(List<object[]> list, List<MapChip> area)
		{
			InitHotelBuildParam();

			ChipModel cm = GetModel();
			if(!cm.ReceiveBuildComboChip()) {
				return;
			}
			buildCombo_ = list;
			for(int i = 0; i < list.Count; i++) {
				// コンボによる興味付き
				for(int j = 0; j < interest_.Length; j++) {
					for(int k = 0; k < interest_[j].Length; k++) {
						if(cm.interest_[j][k] <= 0) {
							continue;
						}
						interest_[j][k] += ((BuildCombo)list[i][0]).interest_[j][k];
						if(interest_[j][k] < 1) {
							interest_[j][k] = 1;
						}
						if(Building.INTEREST_MAX < interest_[j][k]) {
							interest_[j][k]  = Building.INTEREST_MAX;
						}
					}
				}
			}
			for(int i = 0; i < area.Count; i++) {
				if(!(area[i].building_ is Building)) {
					continue;
				}
				Building build = (Building)area[i].building_;
				if(build.build_ == 0) {
					continue;
				}
				environment_ += area[i].building_.GetModel().GetEnvironment();
			}
		}
		/// <summary>
		/// Only type 7 models get this. It clears combos and environment and copies the model's
		/// interest into a fresh [age][2] array; the model array must not be larger than that.
		/// </summary>
		public void InitHotelBuildParam()
		{
			ChipModel cm = GetModel();
			if(cm.type_ != 7) {
				return;
			}
			// 興味度
			buildCombo_  = new List<object[]>();

			interest_    = java.util.JTool.MakeArray<int[][]>(new int[]{ Customer.AGE_LIST.Length, 2 });;
			environment_ = 0;
			
			for(int i = 0; i < cm.interest_.Length; i++) {
				for(int j = 0; j < cm.interest_[i].Length; j++) {
					interest_[i][j] = cm.interest_[i][j];
				}
			}
		}

		/// <summary>
		/// Returns 0 while build_ is 0 and a flat 50 for schools and waiting places. Otherwise it
		/// is model popularity plus the sum of non-negative interests divided by the number of age
		/// rows: rows {10,20}, {5,5} and {0,30} add 70/3 = 23. Sponsor bonus and spot charm are
		/// added on top.
		/// </summary>
		public int GetPopular()
		{
			if(build_ == 0) {
				return 0;
			}
			ChipModel cm = GetModel();
			// 男女老若問わず
			if(cm.IsSchool() ||	cm.IsWaitingPlace()) {
				return Building.INTEREST_MAX;
			}
			if(interest_ == null) {
				return 0;
			}

			int cnt = 0;
			int i, j;
			for(i = 0; i < interest_.Length; i++) {
				for(j = 0; j < interest_[i].Length; j++) {
					if(interest_[i][j] < 0) continue;
					cnt += interest_[i][j];
				}
			}
			
			int ret = cm.GetPopular(true) + cnt/interest_.Length;
			// ボーナス倍率
			if(cm.type_ == 7) {
				ret += apdat_.player_.sponsorBonusPopular_[cm.buildHotelType_];
			}
			
			// スポット分の気づき度
			if(buildSpot_ != null) {
				for(i = 0; i < buildSpot_.Count; i++) {
					ret += buildSpot_[i].GetAddCharm();
				}
			}
			return ret;
		}
		/// <summary>
		/// Scans a band four cells wide around the footprint, which is found back from the anchor
		/// cell by width-1 and height-1, and skips cells inside it. It collects the root chips of
		/// type 7/16 buildings that are reachable, have nonzero build_ and are not full, each once.
		/// </summary>
		public List<MapChip> GetAreaTable()
		{
			int chipW = width_;
			int chipH = height_;
			int cx    = parent_.ax_ - (chipW-1);
			int cy    = parent_.ay_ - (chipH-1);
			
			List<MapChip> list = new List<MapChip>();
			int margin = 4;	// フードコーナーを探すだけなので、範囲はさほど広くなくてもよし
			for(int i = -margin; i < chipH+margin; i++) {
			for(int j = -margin; j < chipW+margin; j++) {
				int mx   = cx+j;
				int my   = cy+i;
				MapChip chip = parent_.map_.GetMapChip(mx, my);
				if(chip == null || parent_ == chip) {
					continue;
				}
				if(cx <= mx && mx <= cx+(chipW-1) &&
				   cy <= my && my <= cy+(chipH-1)) {
					continue;
				}
				if(chip.building_ != null && chip.building_ is Building) {
					Building build = (Building)chip.building_;
					if(build.build_ == 0) {
						continue;
					}
					// 行き止まりの施設は行けないので効果範囲外
					if(build.noWay_) {
						continue;
					}
					ChipModel cm = chip.building_.GetModel();
					if(cm.type_ != 7 || cm.buildHotelType_ != 16) {
						continue;
					}
					// バイキングが満席の場合、フードコーナーはここにはないものとみなす
					if(build.IsFullHouse()) {
						continue;
					}
					if(!list.Contains(chip.building_.parent_)) {
						list.Add(chip.building_.parent_);
					}
				}
			}
			}
			return list;
		}

		public int GetPisteMood()
		{
			if(build_ == 0) {
				return 0;
			}
			ChipModel cm = GetModel();
			return cm.pisteMood_;
		}
		public int GetEnvironment()
		{
			if(build_ == 0) {
				return 0;
			}
			int plus = 0;
			return environment_ + plus;
		}
		/// <summary>
		/// Base interest for the human's age and gender, raised by pop percent: interest 20 with
		/// pop 35 gives 20 + 700/100 = 27.
		/// </summary>
		public int GetInterest(HumanCustomer h)
		{
			int pop = GetPopular() + GetEnvironment();
			Customer c = h.GetModel();
			int ret  = interest_[c.age_][c.gender_];
			int plus = (ret * pop) / 100;
			return ret + plus;
		}

		/// <summary>
		/// Model charm exp plus half of popularity plus environment, scaled by the human's
		/// multiplier. Base 10 with 30 + 4 gives 27 before scaling; a non-positive base gives 0.
		/// </summary>
		public int GetCharmExp(HumanCustomer h)
		{
			int ret    = 0;
			ChipModel b = GetModel();
			if(b == null) {
				return 0;
			}
			ret = b.GetCharmExp();
			if(ret <= 0) {
				return 0;
			}
			ret += (GetPopular()+GetEnvironment())/2;
			return (int)(ret * h.GetCharmExpMul());
		}

		/// <summary>
		/// Ticket models return their ticket price. Otherwise the fee is the default fee plus the
		/// bonus, plus the cheapest menu food when no food is given, or that food's price when one
		/// is given: 100 + 20 + 50 = 170.
		/// </summary>
		public int GetVisitFee(int foodID = -1)
		{
			ChipModel b = GetModel();
			if(b.IsTicket()) {
				return b.GetTicketPrice();
			}
			int fare = b.GetDefFee() + GetVisitFeeBonus();
			if(foodID == -1 && 0 < b.foodList_.Count) {
				int minCost = int.MaxValue;
				Food feedCheap = null;
				for(int i = 0; i < b.foodList_.Count; i++)
				{
					Food food = apdat_.foodList_[b.foodList_[i]];
					if(food.GetPrice() < minCost) {
						minCost = food.GetPrice();
						feedCheap = food;
					}
				}
				fare += feedCheap.GetPrice();
			}
			
			if(foodID != -1) {
				fare += apdat_.foodList_[foodID].GetPrice();
			}
			return fare;
		}
		/// <summary>
		/// Same as GetVisitFee but without the bonus. Tickets use 500, which GetVisitFeeBonus
		/// subtracts from the ticket price.
		/// </summary>
		public int GetDefVisitFee()
		{
			ChipModel b = GetModel();
			if(b.IsTicket()) {
				return 500;
			}
			int fare = b.GetDefFee();
			if(0 < b.foodList_.Count) {
				int minCost = int.MaxValue;
				Food feedCheap = null;
				for(int i = 0; i < b.foodList_.Count; i++)
				{
					Food food = apdat_.foodList_[b.foodList_[i]];
					if(food.GetPrice() < minCost) {
						minCost = food.GetPrice();
						feedCheap = food;
					}
				}
				fare += feedCheap.GetPrice();
			}
			return fare;
		}
		/// <summary>
		/// Half the popularity, plus 5 times the environment, plus spot prices, plus the sponsor
		/// fee for the hotel type: 30, 2, 5 and 0 give 15 + 10 + 5 = 30. Tickets instead get the
		/// ticket price minus 500 plus sponsor slot 1.
		/// </summary>
		public int GetVisitFeeBonus()
		{
			ChipModel b = GetModel();
			if(b.IsTicket()) {
				return b.GetTicketPrice()-500+apdat_.player_.sponsorBonusFee_[1];
			}
			int popular = (GetPopular()/2);   // 		人気度の半分が価格に加算
			int envBonus   = GetEnvironment()*5;
			int bonus = 0;
			int i = 0;
			if(buildSpot_ != null) {
				for(i = 0; i < buildSpot_.Count; i++) {
					bonus += buildSpot_[i].GetAddPrice();
				}
			}
			int sponsor = 0;
			if(b.type_ == 7) {
				sponsor = apdat_.player_.sponsorBonusFee_[b.buildHotelType_];
			}
			return popular + envBonus + bonus + sponsor;
		}
		/// <summary>
		/// A nonzero sale is added as is, and nothing else happens. Otherwise a given food charges
		/// its cost to both the food and the building; for shops it also records profit and cost,
		/// lowers stock (floored at 0) and grants food exp with a popup on level-up. Finally the
		/// visit fee is added to the monthly profit.
		/// </summary>
		public void SetSaleInfo(int foodID = -1, int sale = 0)
		{
			if(sale != 0) {
				monthlyProfit_ += sale;
				return;
			}
			if(foodID != -1) {
				Food f = apdat_.foodList_[foodID];
				f.monthlyCost_ += f.GetCost();
				monthlyCost_ += f.GetCost();
				if(foodStock_ != null) {
					foodProfit_[f.id_] += GetVisitFee(foodID);
					foodCost_[f.id_]   += f.GetCost();
					foodStock_[f.id_]--;
					if(0 < f.lvo_.AddExp(1)) {
						apdat_.AddPopup(Language.LT("<0>がLvアップ!!", f.name_));
					}
					if(foodStock_[f.id_] < 0) {
						foodStock_[f.id_] = 0;// 在庫が０になる
					}
				}
			}
			monthlyProfit_ += GetVisitFee(foodID);	// 餌場じゃなくてもここを通って売上計算がされてる
		}
		
		/// <summary>
		/// Returns "--" without interest. Otherwise it labels the highest group (the first one on
		/// ties) with age and coloured gender. isFlag stays true only when every non-negative value
		/// is equal, or when none exists, and then the all-groups text is returned instead.
		/// </summary>
		public string GetMostPopular()
		{
			if(interest_ == null) {
				return "--";
			}
			int max = int.MinValue;
			string popular = string.Empty;

			int tmpMAX   = int.MinValue;
			bool isFlag = true;
			for(int i = 0; i < interest_.Length; i++) {
				for(int j = 0; j < interest_[i].Length; j++) {
					int val = interest_[i][j];
					if(val < 0) continue;
					if(max < val) {
						if(tmpMAX == int.MinValue) {
							tmpMAX = val;
						}
						else if(tmpMAX != val) {
							isFlag = false;
						}
						max     = val;
						popular = Customer.AGE_LIST[i];
						if(j == 0) {
							// 男性
							popular += "<co=20,20,255>" + Customer.GENDER_LIST[j] + "</co>";
						}
						if(j == 1) {
							// 女性
							popular += "<co=255,0,0>" + Customer.GENDER_LIST[j] + "</co>";
						}
					}
					else if(val < max) {
						isFlag = false;
					}
				}
			}
			return isFlag ? Language.LT("全ての層") : popular;
		}
		/// <summary>
		/// Returns -1 for buildings that have no guest counters.
		/// </summary>
		public int GetGuestNum()
		{
			if(guestNum_ == null) {
				return -1;
			}
			int num = 0;
			for(int i = 0; i < guestNum_.Length; i++) {
				for(int j = 0; j < guestNum_[i].Length; j++) {
					num += guestNum_[i][j];
				}
			}
			return num;
		}

		/// <summary>
		/// Sends each visitor home and frees its slot, and clears the bed and visit links of every
		/// human based in or visiting this chip. It then removes the instructor from humans_[0]
		/// before the base cleanup.
		/// </summary>
		public override void Dispose()
		{
			for(int i = 0; i < visitHuman_.Length; i++)	{
				if(visitHuman_[i] == null) continue;

				// 建物が無くなるので、移動途中であれば、始点に移動して消えることにする
				visitHuman_[i].ForceGoHome(0);
				visitHuman_[i] = null;
			}
			for(int i = 0; i < apdat_.humans_[0].Size(); i++)
			{
				HumanCustomer c = (HumanCustomer)apdat_.humans_[0].ElementAt(i);
				if(c.GetBaseChip() == parent_) {
					c.ClearBedRoom();
				}
				if(c.GetVisitBuildChip() == parent_) {
					c.ClearVisitBuild();
				}
			}
			apdat_.humans_[0].RemoveElement(instructor_);
			base.Dispose();
		}

		public override ChipModel GetModel()
		{
			return apdat_.chipModelList_[modelID_];
		}
		/// <summary>
		/// exDir_ selects the model's fixed sequence; otherwise the sequence follows dir_.
		/// </summary>
		public override Seb GetSeb()
		{
			ResourceManager rm = apdat_.chipModelList_[modelID_].GetResource();
			if(exDir_ != -1) {
				return rm.seb[apdat_.chipModelList_[modelID_].seb_];
			}
			return rm.seb[apdat_.chipModelList_[modelID_].GetSebID(dir_)];
		}
		/// <summary>
		/// Lighting models use lightFrame_ in time zone 3, ahead of exDir_. Otherwise the frame is
		/// the animated frame_ when frameOk_ is set, else the fixed frame.
		/// </summary>
		public override int GetFrame()
		{
			ChipModel cm = apdat_.chipModelList_[modelID_];
			if(cm.IsLighting() && apdat_.GetTimeZone() == 3) {
				return cm.lightFrame_;
			}
			if(exDir_ != -1) {
				return exDir_;
			}
			return cm.frameOk_ != 0 ? frame_ : fixFrame_;
		}
		/// <summary>
		/// Type 6 footprints are never flipped; all others flip when dir_ is not 1.
		/// </summary>
		public override void SetArea(Map map)
		{
			ChipModel cm = apdat_.chipModelList_[modelID_];
			if(cm.type_ == 6) {
				SetArea(map, cm.width_, cm.height_, false);
			}
			else {
				SetArea(map, cm.width_, cm.height_, dir_ != 1);
			}
		}
		public override void Draw(Graphics g, int x, int y)
		{
		}
		public override void DrawOffScreen(Graphics g, int x, int y)
		{
		}
		/// <summary>
		/// The first token packs the cell, x in the low byte and y in the next: 0x0A05 gives x 5, y
		/// 10. Model, frame and direction follow. Type 6 also stores the entrance in player state
		/// slot 5.
		/// </summary>
		public static void UnPack(Map map, string str, int entrance)
		{
			StringArrayStream tokn = new StringArrayStream(str);
			int packed = tokn.GetInt();
			int x      = (packed & 0x00FF);
			int y      = (packed & 0xFF00) >> 8;
			MapChip chip    = map.mapchips_[y][x];
			Building b = new Building(chip, tokn.GetInt(), tokn.GetInt(), tokn.GetByte());
			if(b.GetModel().type_ == 6) {
				apdat_.player_.state_[5] = (SecureInt)entrance;
			}
			chip.building_ = b;
			chip.building_.SetArea(map);
		}
		/// <summary>
		/// The order must match Load field for field. Humans are written as indices into
		/// humans_[0], and LoadFinal skips negative ones. visitHuman_ and locker_ use flag 1 for
		/// null, while SaveObject writes true for present.
		/// </summary>
		public void Save(OutputStream os)
		{
			StreamUtil.WriteInt(os, ax_);
			StreamUtil.WriteInt(os, ay_);
			StreamUtil.WriteInt(os, modelID_);
			StreamUtil.WriteByte(os, reverse_);
			StreamUtil.WriteInt(os, fixFrame_);
			StreamUtil.WriteByte(os, dir_);
			StreamUtil.WriteInt(os, exDir_);
			StreamUtil.WriteInt(os, frame_);
			StreamUtil.WriteByte(os, build_);
			StreamUtil.WriteInt(os, buildTime_);
			StreamUtil.WriteInt(os, lampColor_);

			StreamUtil.WriteByte(os, visitHuman_ == null ? (sbyte)1 : (sbyte)0);
			if(visitHuman_ != null) {
				StreamUtil.WriteInt(os, visitHuman_.Length);
				for(int i = 0; i < visitHuman_.Length; i++) {
					StreamUtil.WriteInt(os, apdat_.humans_[0].IndexOf(visitHuman_[i]));
				}
			}
			Lib.WriteIntList(os, bedRoomBag_);
			
			StreamUtil.WriteByte(os, locker_ == null ? (sbyte)1 : (sbyte)0);
			if(locker_ != null) {
				StreamUtil.WriteInt(os, locker_.Count);
				for(int i = 0; i < locker_.Count; i++) {
					Lib.WriteIntArray(os, locker_[i]);
				}
			}
			Lib.WriteIntDoubleArray(os, guestNum_);
			Lib.WriteIntDoubleArray(os, harvestTime_);
			
			SaveObject(os, clerks_);
			SaveObject(os, animals_);
			SaveObject(os, running_);
			
			StreamUtil.WriteInt(os, apdat_.humans_[0].IndexOf(instructor_));
			SaveObject(os, chairs_);
			
			StreamUtil.WriteLong(os, monthlyProfit_);
			StreamUtil.WriteLong(os, monthlyCost_);
			Lib.WriteIntArray(os, foodProfit_);
			Lib.WriteIntArray(os, foodCost_);
			Lib.WriteIntArray(os, foodStock_);
			
			SaveObject(os, shooting_);
			SaveObject(os, esteBed_);
		}
		/// <summary>
		/// Writes a presence flag, then the count, then each object's fields.
		/// </summary>
		private void SaveObject<T>(OutputStream os, List<T> list) {
			// データ無し
			StreamUtil.WriteBoolean(os, list != null);
			if(list == null) {
				return;
			}
			
			StreamUtil.WriteInt(os, list.Count);
			for(int i = 0; i < list.Count; i++) {
				ObjectBase obj = (ObjectBase)(object)list[i];
				obj.Save(os);
			}
		}
		
		/// <summary>
		/// Reads exactly what Save wrote. Human references are stored aside as indices until
		/// LoadFinal. Once everything is read, the building attaches to its chip and sets its area.
		/// </summary>
		public void Load(InputStream ism, Map map)
		{
			int     cellX     = StreamUtil.ReadInt   (ism);
			int     cellY     = StreamUtil.ReadInt   (ism);
			modelID_          = StreamUtil.ReadInt   (ism);
			reverse_          = StreamUtil.ReadByte  (ism);
			fixFrame_         = StreamUtil.ReadInt   (ism);
			dir_              = StreamUtil.ReadByte  (ism);
			exDir_            = StreamUtil.ReadInt   (ism);
			frame_            = StreamUtil.ReadInt   (ism);
			build_            = StreamUtil.ReadByte  (ism);
			buildTime_        = StreamUtil.ReadInt   (ism);
			lampColor_        = StreamUtil.ReadInt   (ism);

			visitHuman_       = null;
			// When the flag says the array was null, visitHuman_ stays null after LoadFinal too.
			if(StreamUtil.ReadByte(ism) == 0) {
				int lengthH 		  = StreamUtil.ReadInt(ism);
				visitHumanFinal_		  = new int[lengthH];
				for(int i = 0; i < visitHumanFinal_.Length; i++) {
					visitHumanFinal_[i] = StreamUtil.ReadInt(ism);
				}
			}
			bedRoomBag_       = Lib.ReadIntList(ism);
			
			locker_           = null;
			if(StreamUtil.ReadByte(ism) == 0) {
				int locLen	  = StreamUtil.ReadInt(ism);
				locker_    = new List<int[]>();
				for(int i = 0; i < locLen; i++) {
					locker_.Add(Lib.ReadIntArray(ism));
				}
			}
			guestNum_    = Lib.ReadIntDoubleArray(ism);
			harvestTime_ = Lib.ReadIntDoubleArray(ism);

			clerks_   = LoadObject<Clerk>(ism);
			animals_  = LoadObject<Animal>(ism);
			running_  = LoadObject<Running>(ism);
			
			instructorFinal_ = StreamUtil.ReadInt(ism);
			
			chairs_   = LoadObject<Chair>(ism);

			monthlyProfit_  = StreamUtil.ReadLong(ism);
			monthlyCost_    = StreamUtil.ReadLong(ism);
			foodProfit_     = Lib.ReadIntArray(ism);
			foodCost_       = Lib.ReadIntArray(ism);
			foodStock_      = Lib.ReadIntArray(ism);

			shooting_ = LoadObject<Shooting>(ism);
			esteBed_  = LoadObject<EsteBed>(ism);

			MapChip chip    = map.mapchips_[cellY][cellX];
			parent_         = chip;
			chip.building_  = this;
			chip.building_.SetArea(map);
		}
		/// <summary>
		/// The constructor is chosen by T, so every child gets this building as its parent. A false
		/// presence flag gives a null list, as in a freshly built building without that child kind.
		/// </summary>
		private List<T> LoadObject<T>(InputStream ism)
		{
			if(!StreamUtil.ReadBoolean(ism)) {
				return null;
			}
			List<T> list = new List<T>();
			int size  = StreamUtil.ReadInt(ism);
			for(int j = 0; j < size; j++) {
				object obj = null;
				if(typeof(Clerk) == typeof(T)) {
					obj = new Clerk(this);
				}
				else if(typeof(Animal) == typeof(T)) {
					obj = new Animal(this);
				}
				else if(typeof(Running) == typeof(T)) {
					obj = new Running(this);
				}
				else if(typeof(Chair) == typeof(T)) {
					obj = new Chair(this);
				}
				else if(typeof(Shooting) == typeof(T)) {
					obj = new Shooting(this);
				}
				else if(typeof(EsteBed) == typeof(T)) {
					obj = new EsteBed(this);
				}
				((ObjectBase)obj).Load(ism);
				list.Add((T)obj);
			}
			return list;
		}

		/// <summary>
		/// Must run after humans_[0] is rebuilt. It resolves visitor slots and then drops
		/// visitHumanFinal_, so a second call keeps them. The instructor is linked back through
		/// school_ on every call while instructorFinal_ is set.
		/// </summary>
		public void LoadFinal()
		{
			if(visitHumanFinal_ != null) {
				visitHuman_ = new HumanCustomer[visitHumanFinal_.Length];
				for(int k = 0; k < visitHumanFinal_.Length; k++) {
					int index = visitHumanFinal_[k];
					if(index < 0) {
						continue;
					}
					visitHuman_[k] = (HumanCustomer)apdat_.humans_[0].ElementAt(index);
				}
				visitHumanFinal_ = null;
			}
			if(instructorFinal_ != -1) {
				instructor_ = (HumanCustomer)apdat_.humans_[0].ElementAt(instructorFinal_);
				instructor_.school_ = this;
			}
		}
	}
}
