using System;

namespace bririlin.unity.ui
{
	// A sprite: frames of layered parts. A part is
	// { layer, image, u, v, width, height, x, y, flipX, flipY, angle, reach, destColor, destBlend } (see ResourceManager.SEB_SPRITE_*);
	// image -1 is an empty part, below -1 a marker point. destBlend 1 draws the part with the alpha of destColor (ARGB).
	// The sprite keeps a current frame that Frame() steps on; drawing without a frame shows it.
	public class Seb
	{
		ResourceManager manager_;
		string name_;
		int[][][] frames_;
		bool flip_;
		int curFrame_;

		// Blank placeholder art: every frame is one part of the whole size on image (or -1), then layers - 1 empty parts of that size,
		// then a part for each of marks ({id, x, y, width, height[, flipX[, u[, angle]]]}; id is its image or kind, below -1 a marker).
		public Seb(ResourceManager manager, string name, int width, int height, int frames, int image, bool flip, int layers, int[][] marks, int[] at = null)
		{
			manager_ = manager;
			name_ = name;
			flip_ = flip;
			frames_ = new int[frames][][];
			int n = Math.Max(1, layers);
			for (int f = 0; f < frames; f++)
			{
				frames_[f] = new int[n + marks.Length][];
				for (int l = 0; l < n; l++) frames_[f][l] = new int[] { l, l == 0 ? image : -1, 0, 0, width, height, l == 0 && at != null ? at[0] : 0, l == 0 && at != null ? at[1] : 0, 0, 0, 0, 0, -1, 0 };
				for (int m = 0; m < marks.Length; m++)
				{
					int[] k = marks[m];
					frames_[f][n + m] = new int[] { n + m, k[0], k.Length > 6 ? k[6] : 0, 0, k[3], k[4], k[1], k[2], k.Length > 5 ? k[5] : 0, 0, k.Length > 7 ? k[7] : 0, 0, -1, 0 };
				}
			}
		}

		public ResourceManager GetManager() { return manager_; }

		public string GetName() { return name_; }

		public int GetMaxFrame() { return frames_.Length; }

		public int GetLayersNum()
		{
			int n = 0;
			foreach (int[][] f in frames_) n = Math.Max(n, f.Length);
			return n;
		}

		public int[][] GetSprites(int frame) { return frames_[frame]; }

		public int[] GetSprite() { return frames_[0][0]; }

		public int[] GetSprite(int frame, int layer) { return frames_[frame][layer]; }

		// Into ret when given.
		public int[] GetSprite(int frame, int layer, int[] ret)
		{
			int[] p = frames_[frame][layer];
			if (ret == null) return p;
			Array.Copy(p, ret, Math.Min(p.Length, ret.Length));
			return ret;
		}

		public void Frame() { curFrame_ = (curFrame_ + 1) % frames_.Length; }

		public int GetCurFrame() { return curFrame_; }

		public bool IsFlipHorizontal() { return flip_; }

		// { x, y, width, height } around every part of every frame.
		public int[] GetBoundingRect()
		{
			int[] r = null;
			for (int f = 0; f < frames_.Length; f++) r = Union(r, frames_[f]);
			return r ?? new int[4];
		}

		public short[] GetBoundingRect(int frame)
		{
			int[] r = Union(null, frames_[frame]) ?? new int[4];
			return new short[] { (short)r[0], (short)r[1], (short)r[2], (short)r[3] };
		}

		static int[] Union(int[] r, int[][] parts)
		{
			foreach (int[] p in parts)
			{
				int x = p[ResourceManager.SEB_SPRITE_SX], y = p[ResourceManager.SEB_SPRITE_SY];
				int w = p[ResourceManager.SEB_SPRITE_WIDTH], h = p[ResourceManager.SEB_SPRITE_HIGHT];
				if (r == null) { r = new int[] { x, y, w, h }; continue; }
				int x2 = Math.Max(r[0] + r[2], x + w), y2 = Math.Max(r[1] + r[3], y + h);
				r[0] = Math.Min(r[0], x);
				r[1] = Math.Min(r[1], y);
				r[2] = x2 - r[0];
				r[3] = y2 - r[1];
			}
			return r;
		}

		public void Draw(Graphics g, float x, float y, Image[] imgs)
		{
			DrawFrame(g, x, y, imgs, curFrame_, -1);
		}

		public void Draw(Graphics g, float x, float y, Image[] imgs, int layer)
		{
			DrawFrame(g, x, y, imgs, curFrame_, layer);
		}

		public void DrawFrame(Graphics g, float x, float y, Image[] imgs, int frame)
		{
			DrawFrame(g, x, y, imgs, frame, -1);
		}

		// layer -1 draws every part of the frame.
		public void DrawFrame(Graphics g, float x, float y, Image[] imgs, int frame, int layer)
		{
			int[][] parts = frames_[frame];
			for (int i = 0; i < parts.Length; i++)
			{
				int[] p = parts[i];
				int id = p[ResourceManager.SEB_SPRITE_ID];
				if ((layer != -1 && layer != i) || id < 0 || id >= imgs.Length || imgs[id] == null) continue;
				bool blend = p[ResourceManager.SEB_SPRITE_DEST_BLEND] == 1;
				int alpha = (p[ResourceManager.SEB_SPRITE_DEST_COLOR] >> 24) & 255;
				if (blend) g.PushRenderMode(Graphics.RENDER_MODE_NORMAL, alpha, 255 - alpha);
				g.DrawImage(imgs[id], x + p[ResourceManager.SEB_SPRITE_SX], y + p[ResourceManager.SEB_SPRITE_SY], p[2], p[3],
					p[ResourceManager.SEB_SPRITE_WIDTH], p[ResourceManager.SEB_SPRITE_HIGHT]);
				if (blend) g.PopRenderMode();
			}
		}
	}
}
