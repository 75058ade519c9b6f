/*
 * Runs the development of map areas with a pool of workers. The manager keeps a queue of area
 * anchor cells in reserve_ and, for the area at its front, places workers on cells that hold a
 * develop chip, up to player_.state_[1] of them. Update advances every worker, and each finished
 * worker is replaced by a new one on a free cell. When no worker remains, the area's harvest is
 * granted, its develop data is removed and the next queued area starts. Save and Load write and
 * read the queue, the item totals and the workers in one fixed order.
 */
using bririlin.unity.ui;
using java.io;
using game.map;
using data;
using main;
using bririlin.unity.graph;
using ext.util;
using java.io;
using bririlin.unity.util;
using ext.util;
using System.Collections.Generic;

namespace game
{
	public class WorkerManager {
		/// <summary>
		/// Static and shared by every manager and by the nested Worker, which reads it directly;
		/// each constructor and Init set it before any map access.
		/// </summary>
		private static AppData apdat_;
		/// <summary>
		/// Pairs of {item id, amount}, with at most one entry per id, summed from workers as they
		/// finish.
		/// </summary>
		public List<int[]> totalGets_ = new List<int[]>();
		public List<Worker> workers_ = new List<Worker>();
		/// <summary>
		/// Queue of {ax, ay} anchor cells of the areas still to develop; the front entry is the
		/// area being worked, so it must be non-empty whenever ax_, ay_ or AddWorker are used.
		/// </summary>
		public List<int[]> reserve_ = new List<int[]>();

		public WorkerManager() {
			apdat_ = AppData.GetInstance();
		}
		public WorkerManager(MapChip chip) {
			List<MapChip> list = new List<MapChip>();
			list.Add(chip);
			Init(list);
		}
		public WorkerManager(List<MapChip> list) {
			Init(list);
		}

		public int ax_ {
			get {
				return reserve_[0][0];
			}
		}
		public int ay_ {
			get {
				return reserve_[0][1];
			}
		}

		/// <summary>
		/// Rounds the anchor down to a multiple of 3, e.g. ax_ 7 gives 6.
		/// </summary>
		public int developAx {
			get {
				return ax_ / 3 * 3;
			}
		}
		public int developAy {
			get {
				return ay_ / 3 * 3;
			}
		}

		public MapChip GetChip() {
			return (MapChip)apdat_.player_.GetCurrentMap ().GetAryBaseChip (ax_, ay_);
		}
		/// <summary>
		/// Fills the queue in list order, then places up to state_[1] workers on the first area;
		/// each AddWorker call adds at most one.
		/// </summary>
		private void Init(List<MapChip> list) { //一連の拡張地域
			apdat_ = AppData.GetInstance();
			
				reserve_ = new List<int[]>();
				for(int i=0; i<list.Count; i++){
					reserve_.Add(new int[]{list[i].ax_, list[i].ay_});
				}
			for(int j=0; j<apdat_.player_.state_[1]; j++) {
				AddWorker();
			}
		}

		/// <summary>
		/// Walks every cell of the area's chipSet_ grid, offset from the chip's develop origin, and
		/// counts the cells that currently hold a develop chip.
		/// </summary>
		public int GetDevChipNum() { //拡張エリアのうち、埋まったエリア数
			Map map = (Map)apdat_.player_.GetCurrentMap ();
			MapChip chip = map.mapchips_ [ay_] [ax_];
			DevelopArea area = chip.GetDevelopArea ();
			int count = 0;
			for (int j = area.chipSet_.Length - 1; 0 <= j; j--) {
				for (int i = area.chipSet_ [j].Length - 1; 0 <= i; i--) {
					int ax = chip.GetDevelopAx () + i;
					int ay = chip.GetDevelopAy () + j;
					if (chip.map_.mapchips_ [ay] [ax].GetDevelopChip () != null) {
						count++;
					}
				}
			}
			return count;
		}
		/// <summary>
		/// Reads the area's own chip count rather than counting cells, so it can differ from
		/// GetDevChipNum while work is in progress.
		/// </summary>
		public int GetDevChipMaxNum() {
			Map map = (Map)apdat_.player_.GetCurrentMap ();
			MapChip chip = map.mapchips_ [ay_] [ax_];
			DevelopArea area = chip.GetDevelopArea ();
			return area.chipNum_;
		}

		/// <summary>
		/// Scans the area from its last row and column backward, takes the first develop chip that
		/// has no worker on its cell, and adds one worker there. If every such cell is taken or
		/// none exist, nothing is added.
		/// </summary>
		private void AddWorker() {
			Map map = (Map)apdat_.player_.GetCurrentMap ();
			MapChip mapChip = map.mapchips_ [ay_] [ax_];
			DevelopArea area = mapChip.GetDevelopArea ();
			Worker worker = null;
			for (int j = area.chipSet_.Length - 1; 0 <= j; j--) {
				for (int i = area.chipSet_ [j].Length - 1; 0 <= i; i--) {
					int ax = mapChip.GetDevelopAx () + i;
					int ay = mapChip.GetDevelopAy () + j;
					DevelopChip chip = mapChip.map_.mapchips_ [ay] [ax].GetDevelopChip ();
					if (chip != null) {
						bool isExistWorker = false;
						for (int k = 0; k < workers_.Count; k++) {
							if (workers_ [k].ax_ == ax && workers_ [k].ay_ == ay) {
								isExistWorker = true;
								break;
							}
						}
						if (isExistWorker) {
							continue;
						}
						worker = new Worker(this);
						worker.ax_ = ax;
						worker.ay_ = ay;
						worker.developChipID_ = chip.id_;
						worker.type_ = chip.type_;
						// Type 0 and type 1 each get work level 1 only when event flag 0 or 1
						// respectively is set; other types keep level 0.
						if (worker.type_ == 0) {
							if (apdat_.player_.CheckEventFlag(0)){
								worker.workLv_ = 1;
							}else{
								worker.workLv_ = 0;
							}
						}else if(worker.type_ == 1){
							if (apdat_.player_.CheckEventFlag(1)){
								worker.workLv_ = 1;
							}else{
								worker.workLv_ = 0;
							}
						}
						// Must run after type_ and workLv_ are set, because the sprite sequence is
						// chosen from both.
						worker.ResetSeb();		
						worker.life_ = chip.GetLife();
						workers_.Add (worker);
						break;
					}
				}
				if (worker != null) {
					break;
				}
			}
		}

		/// <returns>workersの実行中ステータス</returns>
		public bool Update() {
			Map map;

			// Iterates backward so that RemoveAt does not shift workers that have not yet been
			// visited. Each removed worker is replaced at once if a free cell remains.
			for (int i = workers_.Count-1; 0<=i; i--) {
				if (!workers_ [i].Update ()) {
					workers_.RemoveAt(i);
					AddWorker ();
				}
			}
			// Reached only on the frame the last worker finishes; it grants the area's rewards
			// once.
			if (workers_.Count == 0) {
				apdat_.player_.count_[0]++;//ゲレンデ作成回数UP
				MapChip chip = GetChip();
				DevelopArea area = chip.GetDevelopArea();
				//開発時返却するアイテム
				List<int[]> gets = new List<int[]>();
				int i = 0;
				int[] get;
				// Copies each harvest pair so that the popup and harvestList_ do not hold the
				// area's own arrays.
				for(i=0; i<area.GetHarvestList().Length; i++) {
					get = area.GetHarvestList()[i];
					gets.Add(new int[]{get[0], get[1]});
				}
				apdat_.AddDevelopEndPopup(gets);
				int id;
				int num;
				for(i=0; i<gets.Count; i++){
					id = gets[i][0];
					num = gets[i][1];
					apdat_.harvestList_[id].Add(num);
				}
				if(Lib.CheckLength(apdat_.eventList_, area.event_)) {
					apdat_.StartEvent(area.event_);	
				}
				map = chip.map_;
				// Develop data is removed before the map info refresh, so the refreshed map no
				// longer sees this area as under development.
				map.RemoveDevelopData(chip);
				int ax = developAx;
				int ay = developAy;
				if(chip.baseType_ == 3){
					apdat_.AddPopup(Language.LT("ゲレンデの拡張が完了しました", ""), null);
				}
				chip.map_.UpdataMapInfo();
				
				// A single area is left in the queue; for a chain, the finished front is dropped
				// and the workers fill the next area, which the anchor properties now point to.
				if(1 < reserve_.Count) { //複数拡張時
					reserve_.RemoveAt(0);
					for(i=0; i<apdat_.player_.state_[1]; i++) {
						AddWorker();
					}
				}
			}
			return 0 < workers_.Count;
		}
		/// <summary>
		/// Queues each worker for depth-sorted drawing at 2 above the map depth of its pixel
		/// position.
		/// </summary>
		public void RegistZSort(int ofsX, int ofsY) {
			Map map = GetChip().map_;
			Worker worker;
			int depth;
			MapChip chip;
			for(int i=0; i<workers_.Count; i++) {
				worker = workers_[i];
				depth = map.GetDepth(worker.x_, worker.y_);
				chip = map.mapchips_[worker.ay_][worker.ax_];
				apdat_.InsertGameObject(0, 16, depth+2, ofsX, ofsY, worker, chip);
			}
		}
		/// <summary>
		/// The order reserve, totals, workers must match Load exactly; each list is written as a
		/// count followed by its entries.
		/// </summary>
		public void Save(OutputStream os) {
			StreamUtil.WriteInt(os, reserve_.Count);
			for(int i=0; i<reserve_.Count; i++){
				Lib.WriteIntArray(os, reserve_[i]);
			}
			StreamUtil.WriteInt(os, totalGets_.Count);
			for(int i=0; i<totalGets_.Count; i++){
				Lib.WriteIntArray(os, totalGets_[i]);
			}
			StreamUtil.WriteInt (os, workers_.Count);
			for (int i = 0; i < workers_.Count; i++) {
				workers_ [i].Save (os);
			}
		}
		/// <summary>
		/// Restores the workers as saved instead of calling AddWorker, so that work in progress
		/// resumes in its saved step.
		/// </summary>
		public void Load(InputStream ism) {
			reserve_ = new List<int[]>();
			int num = StreamUtil.ReadInt(ism);
			for(int i=0; i<num; i++){
				reserve_.Add(Lib.ReadIntArray(ism));
			}
			num = StreamUtil.ReadInt(ism);
			totalGets_ = new List<int[]>();
			for(int i=0; i<num; i++){
				totalGets_.Add(Lib.ReadIntArray(ism));
			}
			num = StreamUtil.ReadInt (ism);
			workers_ = new List<Worker>();
			for (int i = 0; i < num; i++) {
				Worker worker = new Worker(this);
				worker.Load (ism);
				workers_.Add (worker);
			}
		}

		public class Worker {
			private WorkerManager parent_;

			/// <summary>
			/// Map cell of the develop chip this worker clears.
			/// </summary>
			public int ax_;
			public int ay_;

			public int developChipID_;
			/// <summary>
			/// Phase: 0 is working, 1 is the finishing animation, and 2 is the item display before
			/// removal.
			/// </summary>
			public int workStep_;

			public int type_;
			public int workLv_;
			/// <summary>
			/// Starts at the chip's life and drops by GetWorkPow per working tick; the phase ends
			/// once it goes below zero.
			/// </summary>
			public int life_;

			public int frame_; //シーケンス終了判定用カウント
			public int count_; //点灯点滅等のためのカウント
			public int seb_;
			public List<int[]> gets_ = new List<int[]>();

			public Worker(WorkerManager parent) {
				parent_ = parent;
			}
			/// <summary>
			/// Isometric projection: (ax_ - ay_) * STEP_X, e.g. ax_ 3 and ay_ 1 give 2 * STEP_X,
			/// plus a per-type and per-level sprite offset.
			/// </summary>
			public int x_ {
				get {
					int x = ax_*Map.STEP_X - ay_*Map.STEP_X;
					if(type_ == DevelopChip.TYPE_LIFT) {
						x += (Map.STEP_X - 16);
					}else if(type_ == DevelopChip.TYPE_FISH) {
						if(workLv_ == 0) {
							x += (Map.STEP_X - 16);
						}else if(workLv_ == 1){
							x += (9);
						}
					}
					return x;
				}
			}
			public int y_ {
				get {
					int y = ay_*Map.STEP_Y + ax_*Map.STEP_Y;
					if(type_ == DevelopChip.TYPE_LIFT) {
						y += (Map.STEP_Y*2 - 12);
					}else if(type_ == DevelopChip.TYPE_FISH) {
						if(workLv_ == 0) {
							y += (Map.STEP_Y*2 - 6);
						}else if(workLv_ == 1){
							y += (7);
						}
					}
					return y;
				}
			}

			/// <summary>
			/// Picks the starting sprite sequence from the type and level; any other combination
			/// leaves seb_ unchanged.
			/// </summary>
			public void ResetSeb() {
				if(type_ == DevelopChip.TYPE_LIFT) {
					if(workLv_ == 0) {
						seb_ = 33;
					}else if(workLv_ == 1) {
						seb_ = 35;
					}
				}else if(type_ == DevelopChip.TYPE_FISH) {
					if(workLv_ == 0) {
						seb_ = 20;
					}else if(workLv_ == 1) {
						seb_ = 39;
					}
				}
			}

			/// <summary>
			/// With life 100 at level 0, 51 ticks bring it to -2 and end the work.
			/// </summary>
			public int GetWorkPow() {
				return (workLv_ == 0 ? 2 : 4);
			}
			public DevelopChip GetChipModel() {
				return (DevelopChip)apdat_.developChip_[developChipID_];
			}
			public MapChip GetChip() {
				return (MapChip)apdat_.player_.GetCurrentMap().GetAryBaseChip(ax_, ay_);
			}

			/// <summary>
			/// 更新
			/// </summary>
			public bool Update() {
				if(workStep_ == 0) {
					if(type_ == DevelopChip.TYPE_LIFT) {
						if(workLv_ == 0) {
							frame_ = (frame_+1)%apdat_.resGame_.seb[seb_].GetMaxFrame();
							life_ -= GetWorkPow();
						}else if(workLv_ == 1) {
							// Level 1 first plays the intro sequence until the frame wraps to 0,
							// then switches to the working loop, which is the only sequence that
							// drains life.
							if(seb_ == 35) {
								frame_ = (frame_+1)%apdat_.resGame_.seb[seb_].GetMaxFrame();
								if(frame_ == 0) {
									seb_ = 36;
								}
							}else if(seb_ == 36) {
								life_ -= GetWorkPow();
								frame_ = (frame_+1)%apdat_.resGame_.seb[seb_].GetMaxFrame();
							}
						}
					}else if(type_ == DevelopChip.TYPE_FISH) {
						if(workLv_ == 0) {
							frame_ = (frame_+1)%apdat_.resGame_.seb[seb_].GetMaxFrame();
							life_ -= GetWorkPow();
						}else if(workLv_ == 1) {
							if(seb_ == 39) {
								frame_ = (frame_+1)%apdat_.resGame_.seb[seb_].GetMaxFrame();
								if(frame_ == 0) {
									seb_ = 40;
								}
							}else if(seb_ == 40) {
								life_ -= GetWorkPow();
								frame_ = (frame_+1)%apdat_.resGame_.seb[seb_].GetMaxFrame();
							}
						}
					}
					// Marks the map cell's develop slot and enters phase 1, and at level 1 it
					// switches to the finishing sequence.
					if(life_ < 0) {
						GetChip().develop_[1] = -1;
						count_=0;
						workStep_ = 1;
						frame_ = 0;
						if(type_ == DevelopChip.TYPE_LIFT && workLv_ == 1) {
							seb_ = 37;
						}else if(type_ == DevelopChip.TYPE_FISH && workLv_ == 1) {
							seb_ = 41;
						}
					}
				}else if(workStep_ == 1) {
					this.count_++;
					// Phase 1 lasts 10 ticks: a count of 9 gives 81, which is below 90, and 10
					// gives 100.
					if(90 <= count_*count_) {
						count_ = 0;
						workStep_ = 2;
					}
				}else if(workStep_ == 2) {
					count_++;
					// Phase 2 lasts 11 ticks. After that the gathered items are merged into the
					// parent totals by id, and returning false tells the manager to drop this
					// worker.
					if(10 < count_) {
						for(int i=0; i<gets_.Count; i++) {
							int id = gets_[i][0];
							int num = gets_[i][1];
							bool isNew = true;
							for(int j=0; j<parent_.totalGets_.Count; j++) {
								if(parent_.totalGets_[j][0] == id) {
									parent_.totalGets_[j][1] += num;
									isNew = false;
									break;
								}
							}
							if(isNew) {
								parent_.totalGets_.Add(new int[]{ id, num });
							}
						}
						//worker除外指示
						return false;
					}
				}
				return true;
			}


			/// <summary>
			/// 描画
			/// </summary>
			public void Draw(Graphics g, int ofsX, int ofsY) {
				int x = x_ + ofsX;
				int y = y_ + ofsY;
				apdat_.resGame_.DrawSeb(g, x, y, seb_, frame_);
				if(workStep_ == 0) {
					// The meter shows progress as 100 minus Lib.GetRatio of the remaining life to
					// the chip model's full life.
					int ratio = 100 - Lib.GetRatio(life_, GetChipModel().GetLife());
					Lib.DrawMater(g, 46, x-12, y-30, ratio, null);
				}else if(workStep_ == 1) {
					MapChip mChip = GetChip();
					DevelopChip dChip = GetChipModel();
					Seb seb = dChip.GetSeb();
					ResourceManager resSeb = seb.GetManager();
					if(type_ == DevelopChip.TYPE_FISH) {
						int px = mChip.x_+ofsX;
						int py = mChip.y_+ofsY;
						int opacFrame = 0;
						if(1 <= seb.GetMaxFrame()) {
							opacFrame = 1;
						}
						// Fades the chip sprite from 255 to 0 as count_ squared grows toward 90.
						int opac = Graph.Easing(255, 0, 90, count_*count_, 80);
						Lib.SetAlpha(g, opac);
						seb.DrawFrame(g, px, py, resSeb.img, opacFrame, -1);
						Lib.ClearAlpha(g);
					}else if(type_ == DevelopChip.TYPE_LIFT) {
						// Draws the chip sprites twice around a pivot at the bottom centre of
						// their bounding box. The first pass is the bottom 20 pixels, unrotated;
						// the second is the rest, rotated by count_ squared, capped at 90.
						int[][] ss = seb.GetSprites(dChip.frame_);
						int[] s = ss[0];
						int[] optimize = resSeb.img[s[1]].GetOptimize(s[2]/s[4], s[3]/s[5], 0);
						short[] rect = seb.GetBoundingRect(dChip.frame_);
						int dtx = rect[0];
						int dty = rect[1];
						int dw = rect[2];
						int dh = rect[3];
						// When the image has optimize data, the height used for the pivot and the
						// clips comes from it instead of the bounding box.
						if(optimize != null) {
							int otx = optimize[2];
							int oth = optimize[6];
							dh = otx+oth;
						}
						int tx = mChip.x_ + ofsX + dtx+dw/2;
						int ty = mChip.y_ + ofsY + dty+dh;
						for(int j=0; j<2; j++) {
							g.PushMatrix(Matrix.Translate(tx, ty));
							if(j==1) {
								int rot = count_*count_;
								if(90 < rot) {
									rot = 90;
								}
								g.PushMatrix(Matrix.Rotate(rot, 0, 0));
							}
							for(int i=0; i<ss.Length; i++) {
								s = ss[i];
								if(s[1] < 0) {
									continue;
								}
								g.PushMatrix(Matrix.Translate(s[6]-dw/2, s[7]-dty-dh));
								int offset = 20;
								if(j == 0) {
									g.SetImageClip(0, dh-offset, dw, offset);
								}else{
									g.SetImageClip(0, 0, dw, dh-offset);
								}
								g.DrawImage(resSeb.img[s[1]], 0, 0, s[2], s[3], s[4], s[5]);
								g.ClearImageClip();
								g.PopMatrix();
							}
							g.PopMatrix();
							if(j==1) {
								g.PopMatrix();
							}
						}
					}
				}else if(workStep_ == 2) {
					MapChip mChip = GetChip();
					int[] origin = mChip.GetCellCenter();
					origin[0] += ofsX;
					origin[1] += ofsY;
					// The rise offset reaches its cap of 4096 at count_ 21, since 204 * 21 = 4284.
					int ofy = 204*count_;
					if(4096 < ofy) {
						ofy = 4096;
					}
					for(int i=0; i<gets_.Count; i++) {
						// Items are stacked 16 pixels apart upward from the cell centre.
						Get.Draw(g, origin[0], origin[1]-i*16+Lib.Bezier(0, -60, 0, ofy)-16, 2, Get.Harvest(gets_[i][0], gets_[i][1]), false, false, true, 1);
					}
					apdat_.DrawEffect(g, origin[0], origin[1], 6, count_);
				}
			}
			/// <summary>
			/// Writes ten ints, then the item list; Load reads them back in the same order.
			/// </summary>
			public void Save(OutputStream os) {
				StreamUtil.WriteInt(os, ax_);
				StreamUtil.WriteInt(os, ay_);
				StreamUtil.WriteInt(os, developChipID_);
				StreamUtil.WriteInt(os, workStep_);
				StreamUtil.WriteInt(os, type_);
				StreamUtil.WriteInt(os, workLv_);
				StreamUtil.WriteInt(os, life_);
				StreamUtil.WriteInt(os, frame_);
				StreamUtil.WriteInt(os, count_);
				StreamUtil.WriteInt(os, seb_);
				StreamUtil.WriteInt(os, gets_.Count);
				for(int i=0; i<gets_.Count; i++){
					Lib.WriteIntArray(os, gets_[i]);
				}
			}
			public void Load(InputStream ism) {
				ax_ = StreamUtil.ReadInt(ism);
				ay_ = StreamUtil.ReadInt(ism);
				developChipID_ = StreamUtil.ReadInt(ism);
				workStep_ = StreamUtil.ReadInt(ism);
				type_ = StreamUtil.ReadInt(ism);
				workLv_ = StreamUtil.ReadInt(ism);
				life_ = StreamUtil.ReadInt(ism);
				frame_ = StreamUtil.ReadInt(ism);
				count_ = StreamUtil.ReadInt(ism);
				seb_ = StreamUtil.ReadInt(ism);
				int num = StreamUtil.ReadInt(ism);
				gets_ = new List<int[]>();
				for(int i=0; i<num; i++){
					gets_.Add(Lib.ReadIntArray(ism));
				}
			}
		}
	}
}
