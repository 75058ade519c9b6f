/*
 * Represents a building that covers a rectangle of map chips, with the parent chip at the
 * rectangle's bottom-right corner and the rest spreading up and to the left. SetArea links each
 * covered chip back to this building and must run before width_, height_, GetAryArea or GetWayNum,
 * all of which read areaChips_. ClearArea undoes those links.
 */
using data;
using ext.util;
using main;
using java.io;
using bririlin.unity.graph;
using bririlin.unity.ui;
using bririlin.unity.util;

namespace game.map
{
	public abstract class BuildBase {
		/// <summary>
		/// Shared by all buildings, and every constructor reassigns it.
		/// </summary>
		public static AppData apdat_;


		public MapChip parent_;
		public MapChip[][] areaChips_;
		public bool reverse_;

		
		/// <summary>
		/// GetSize hands back this same array on every call, so a caller must copy the values
		/// before calling again.
		/// </summary>
		private static int[] GetSizeTmp_ = new int[2];

		public BuildBase(MapChip chip) {
			parent_ = chip;
			apdat_ = AppData.GetInstance();
		}
		public int x_ {
			get {
				return parent_.x_;
			}
		}
		public int y_ {
			get {
				return parent_.y_;
			}
		}
		public int ax_ {
			get {
				return parent_.ax_;
			}
		}
		public int ay_ {
			get {
				return parent_.ay_;
			}
		}
		public int width_ {
			get {
				return areaChips_[0].Length;
			}
		}
		public int height_ {
			get {
				return areaChips_.Length;
			}
		}
		/// <summary>
		/// With reverse set, w and h swap. Example: parent at ax_=10, ay_=8 with w=3, h=2 covers
		/// rows 7..8 and columns 8..10.
		/// </summary>
		public void SetArea(Map map, int w, int h, bool reverse) {
			reverse_ = reverse;
			if(reverse) {
				int swap = w;
				w = h;
				h = swap;
			}
			areaChips_ = new MapChip[h][];
			for(int i=0; i<areaChips_.Length; i++) {
				areaChips_[i] = new MapChip[w];
			}
			int ax = parent_.ax_;
			int ay = parent_.ay_;
			for(int y=0; y<areaChips_.Length; y++) {
				for(int x=0; x<areaChips_[y].Length; x++) {
					areaChips_[y][x] = map.mapchips_[ay-(h-1)+y][ax-(w-1)+x];
					areaChips_[y][x].building_ = this;
				}
			}

		}
		public void ClearArea() {
			for(int y=0; y<areaChips_.Length; y++) {
				for(int x=0; x<areaChips_[y].Length; x++) {
					areaChips_[y][x].building_ = null;
					areaChips_[y][x] = null;
				}
			}
			parent_.building_ = null;
		}
		public virtual void Dispose() {
			ClearArea();
		}
		public int[] GetAryArea() {
			int width = width_;
			int height = height_;
			int x = parent_.ax_-(width-1);
			int y = parent_.ay_-(height-1);
			return new int[]{
				x, y, width, height
			};
		}


		/// <summary>
		/// Counts the route directions (non-negative neighborRouteCost_[1]) leaving the area's
		/// chips for which Lib.CheckLength on the local neighbour is false and whose absolute
		/// target lies outside the inclusive box. The decrements make the box edges inclusive:
		/// boxX=5, boxW=3 covers 5..7.
		/// </summary>
		public int GetWayNum(int boxX, int boxY, int boxW, int boxH) {
			int ret = 0;
			boxW --;
			boxH --;
			for(int y=0; y<areaChips_.Length; y++) {
				for(int x=0; x<areaChips_[y].Length; x++) {
					MapChip chip = areaChips_[y][x];
					for(int i=0; i<chip.neighborRouteCost_[1].Length; i++) {
						//経路がない場合
						if(chip.neighborRouteCost_[1][i] < 0) {
							continue;
						}
						int gx = chip.ax_+Lib.DIR_LIST[i][0];
						int gy = chip.ay_+Lib.DIR_LIST[i][1];
						int alx = x+Lib.DIR_LIST[i][0];
						int aly = y+Lib.DIR_LIST[i][1];
						if(Lib.CheckLength(areaChips_, alx, aly)) {
							continue;
						}
						if(boxX <= gx && gx <= boxX+boxW
								&& boxY <= gy && gy <= boxY+boxH) {
							continue;
						}
						ret++;
					}
				}
			}
			return ret;
		}
		/// <summary>
		/// A horizontally flipped Seb swaps the model's width and height.
		/// </summary>
		public int[] GetSize () {
			ChipModel model = GetModel ();
			Seb seb = GetSeb ();
			int width = model.width_;
			int height = model.height_;
			if (seb.IsFlipHorizontal ()) {
				width = model.height_;
				height = model.width_ ;
			}
			GetSizeTmp_[0] = width;
			GetSizeTmp_[1] = height;
			return GetSizeTmp_;
		}
		// 抽象メソッド
		public abstract void SetArea(Map map);
		public abstract void Draw(Graphics g, int x, int y);
		public abstract void DrawOffScreen(Graphics g, int x, int y);
		public abstract ChipModel GetModel ();
		public abstract Seb GetSeb ();
		public abstract int GetFrame();
	}
}
