using System;
using System.Collections.Generic;
using System.Globalization;
using bririlin.unity.graphics;

namespace bririlin.unity.ui
{
	// Drawing state and layout are worked out here; each primitive that shows goes to the engine's renderer.
	public class Graphics
	{
		public const int LEFT = 1;
		public const int HCENTER = 2;
		public const int RIGHT = 4;
		public const int TOP = 16;
		public const int VCENTER = 32;
		internal const int BOTTOM = 64;
		public const int CENTER = HCENTER;	// centred across, the top at y: the map balloons' titles and footers sit in their rows

		public const int FONT_SMALL = 10;

		public const int RENDER_MODE_NORMAL = 1;
		public const int NORMAL = RENDER_MODE_NORMAL;
		public const int RENDER_ADD = 2;
		public const int MULTIPLY = 3;

		public const int BlendMode_Color = 2;

		internal const int LINE_SPACE = 6;

		static bool autoTextLayout_;

		int color_ = unchecked((int)0xFF000000);
		Font font_ = new Font();
		readonly List<Font> fonts_ = new List<Font>();
		float[] clip_;
		readonly List<float[]> clips_ = new List<float[]>();
		float[] imageClip_;
		readonly List<float[]> imageClips_ = new List<float[]>();
		float[] renderRect_;
		float ox_, oy_;
		readonly List<float[]> origins_ = new List<float[]>();
		Matrix matrix_ = new Matrix();
		readonly List<Matrix> matrices_ = new List<Matrix>();
		float scale_ = 1;
		int[] renderMode_ = { RENDER_MODE_NORMAL, 255, 0 };
		readonly List<int[]> renderModes_ = new List<int[]>();
		readonly List<int[]> blendModes_ = new List<int[]>();
		int flipMode_;
		readonly MeshManager mesh_ = new MeshManager();
		internal readonly Image target_;

		public Graphics() { }

		internal Graphics(Image target)
		{
			target_ = target;
			renderRect_ = new float[] { 0, 0, target.GetWidth(), target.GetHeight() };
		}

		// ---- colour
		public static int GetColorOfRGB(int r, int g, int b)
		{
			return unchecked((int)0xFF000000) | (r & 255) << 16 | (g & 255) << 8 | (b & 255);
		}

		public static int ColorToArgb(UnityEngine.Color c)
		{
			return (int)(c.a * 255 + 0.5f) << 24 | (int)(c.r * 255 + 0.5f) << 16 | (int)(c.g * 255 + 0.5f) << 8 | (int)(c.b * 255 + 0.5f);
		}

		public static bool CheckAlphaRectEnable() { return true; }

		public static void SetAutoTextLayout(bool enable) { autoTextLayout_ = enable; }

		public void SetColor(int color) { color_ = color; }

		public void SetColor(int r, int g, int b) { color_ = GetColorOfRGB(r, g, b); }

		public void SetColor(int r, int g, int b, int a) { color_ = (a & 255) << 24 | (GetColorOfRGB(r, g, b) & 0xFFFFFF); }

		public int GetColor() { return color_; }

		// ---- render and blend modes
		public void SetRenderMode() { SetRenderMode(RENDER_MODE_NORMAL, 255, 0); }

		public void SetRenderMode(int mode, int src) { SetRenderMode(mode, src, 255 - src); }

		public void SetRenderMode(int mode, int src, int dst) { renderMode_ = new int[] { mode, Math.Clamp(src, 0, 255), Math.Clamp(dst, 0, 255) }; }

		public void PushRenderMode(int mode, int src, int dst)
		{
			renderModes_.Add(renderMode_);
			SetRenderMode(mode, src, dst);
		}

		public void PopRenderMode() { renderMode_ = Pop(renderModes_, new int[] { RENDER_MODE_NORMAL, 255, 0 }); }

		public void PushBlendMode(int mode, int color) { blendModes_.Add(new int[] { mode, color }); }

		public void PushBlendMode(int mode, int r, int g, int b, int a) { PushBlendMode(mode, (a & 255) << 24 | (GetColorOfRGB(r, g, b) & 0xFFFFFF)); }

		public void PopBlendMode() { Pop(blendModes_, null); }

		public void SetFlipMode(int mode) { flipMode_ = mode; }

		public MeshManager GetMeshManager() { return mesh_; }

		// Whether what is drawn now can be seen at all.
		bool Visible()
		{
			return renderMode_[0] != RENDER_MODE_NORMAL || renderMode_[1] != 0;
		}

		// ---- fonts
		public Font GetFont() { return font_; }

		// A layout format ("size,dx,dy", blanks keep the value) gives its own font; null gives one like the current one
		// (GamePad sets its size for a label, pushes it and pops it).
		public Font GetFont(string lf)
		{
			int[] f = ParseLF(lf);
			return f == null || f[0] <= 0 ? new Font(font_.size_) { scaled_ = font_.scaled_ } : new Font(f[0]);
		}

		public void SetFont(Font font) { font_ = font; }

		public void PushFont(int size) { PushFont(new Font(size)); }

		public void PushFont(Font font)
		{
			fonts_.Add(font_);
			font_ = font;
		}

		public void PopFont() { font_ = Pop(fonts_, font_); }

		public int StringWidth(string text) { return font_.StringWidth(text); }

		static int[] ParseLF(string lf)
		{
			if (string.IsNullOrEmpty(lf)) return null;
			string[] p = lf.Split(',');
			int[] r = new int[3];
			for (int i = 0; i < 3 && i < p.Length; i++)
			{
				int v;
				if (int.TryParse(p[i].Trim().TrimStart('+'), NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out v)) r[i] = v;
			}
			return r;
		}

		// ---- origin, matrix, scale
		public void SetOrigin(float x, float y) { ox_ = x; oy_ = y; }

		public void PushOrigin(float x, float y) { PushOrigin(x, y, false); }

		public void PushOrigin(float x, float y, bool relative)
		{
			origins_.Add(new float[] { ox_, oy_ });
			if (relative) { x += ox_; y += oy_; }
			SetOrigin(x, y);
		}

		public void PopOrigin()
		{
			float[] o = Pop(origins_, new float[] { 0, 0 });
			SetOrigin(o[0], o[1]);
		}

		public int GetOriginX() { return (int)ox_; }

		public int GetOriginY() { return (int)oy_; }

		public void PushMatrix(Matrix m)
		{
			matrices_.Add(matrix_);
			matrix_ = matrix_.Multiply(m);
		}

		public void PopMatrix() { matrix_ = Pop(matrices_, new Matrix()); }

		// percent, 100 = as is
		public void Scale(float percent) { scale_ = percent / 100f; }

		public void SetRenderRect(float x, float y, float w, float h) { renderRect_ = new float[] { x, y, w, h }; }

		public void ClearRenderRect() { renderRect_ = null; }

		// A pushed matrix moves what is drawn by its translation and scales or turns it about the point it is drawn at (x, y):
		// (dx, dy) is a point of the drawing from there.
		float ScreenX(float x, float y, float dx = 0, float dy = 0) { return (renderRect_ == null ? 0 : renderRect_[0]) + scale_ * (x + matrix_.X(dx, dy) + ox_); }

		float ScreenY(float x, float y, float dx = 0, float dy = 0) { return (renderRect_ == null ? 0 : renderRect_[1]) + scale_ * (y + matrix_.Y(dx, dy) + oy_); }

		// Bounding box on the screen of a rectangle in drawing coordinates.
		float[] ScreenRect(float x, float y, float w, float h)
		{
			float x0 = float.MaxValue, y0 = float.MaxValue, x1 = float.MinValue, y1 = float.MinValue;
			for (int i = 0; i < 4; i++)
			{
				float sx = ScreenX(x, y, (i & 1) * w, (i >> 1) * h), sy = ScreenY(x, y, (i & 1) * w, (i >> 1) * h);
				x0 = Math.Min(x0, sx); y0 = Math.Min(y0, sy); x1 = Math.Max(x1, sx); y1 = Math.Max(y1, sy);
			}
			return new float[] { x0, y0, x1 - x0, y1 - y0 };
		}

		// ---- clipping (kept in screen coordinates)
		public void SetClip(float x, float y, float w, float h) { clip_ = ScreenRect(x, y, w, h); }

		// The clip back in the coordinates the origin moves (x, y, w, h); null when there is none.
		public float[] GetClip()
		{
			if (clip_ == null) return null;
			float rx = renderRect_ == null ? 0 : renderRect_[0], ry = renderRect_ == null ? 0 : renderRect_[1];
			return new float[] { (clip_[0] - rx) / scale_, (clip_[1] - ry) / scale_, clip_[2] / scale_, clip_[3] / scale_ };
		}

		// Pushes, as PushClip: the game pairs it with PopClip.
		public void ClipRect(float x, float y, float w, float h, bool intersect)
		{
			clips_.Add(clip_);
			float[] r = ScreenRect(x, y, w, h);
			clip_ = intersect && clip_ != null ? Intersect(clip_, r) : r;
		}

		public void PushClip(float x, float y, float w, float h) { PushClip(x, y, w, h, true); }

		public void PushClip(float x, float y, float w, float h, bool intersect)
		{
			ClipRect(x, y, w, h, intersect);
		}

		public void PopClip() { clip_ = Pop(clips_, null); }

		public void ClearClip() { clip_ = null; }

		public void SetImageClip(float x, float y, float w, float h) { imageClip_ = ScreenRect(x, y, w, h); }

		public void PushImageClip(float x, float y, float w, float h)
		{
			imageClips_.Add(imageClip_);
			SetImageClip(x, y, w, h);
		}

		public void PopImageClip() { imageClip_ = Pop(imageClips_, null); }

		public void ClearImageClip() { imageClip_ = null; }

		static float[] Intersect(float[] a, float[] b)
		{
			float x0 = Math.Max(a[0], b[0]), y0 = Math.Max(a[1], b[1]);
			float x1 = Math.Min(a[0] + a[2], b[0] + b[2]), y1 = Math.Min(a[1] + a[3], b[1] + b[3]);
			return new float[] { x0, y0, Math.Max(0, x1 - x0), Math.Max(0, y1 - y0) };
		}

		// The part of a screen rectangle left by the clip, render rect (and image clip); null when nothing is left.
		float[] Clipped(float[] r, bool image)
		{
			if (clip_ != null) r = Intersect(r, clip_);
			if (renderRect_ != null) r = Intersect(r, renderRect_);
			if (image && imageClip_ != null) r = Intersect(r, imageClip_);
			return r[2] > 0 && r[3] > 0 ? r : null;
		}

		// ---- text
		public static int[] GetAnchorPosition(float x, float y, float w, float h, int anchor)
		{
			if ((anchor & HCENTER) != 0) x -= w / 2;
			else if ((anchor & RIGHT) != 0) x -= w;
			if ((anchor & VCENTER) != 0) y -= h / 2;
			else if ((anchor & BOTTOM) != 0) y -= h;
			return new int[] { (int)Math.Floor(x), (int)Math.Floor(y) };
		}

		public void DrawString(string text, float x, float y) { DrawString(text, x, y, LEFT | TOP); }

		public void DrawString(string text, float x, float y, int anchor) { DrawTextLine(text, x, y, anchor, font_, color_); }

		public void DrawString(long value, float x, float y) { DrawString(value.ToString(), x, y, LEFT | TOP); }

		public void DrawString(long value, float x, float y, int anchor) { DrawString(value.ToString(), x, y, anchor); }

		public void DrawString(string lf, string text, float x, float y) { DrawString(lf, text, x, y, LEFT | TOP); }

		public void DrawString(string lf, string text, float x, float y, int anchor)
		{
			int[] f = ParseLF(lf);
			if (f == null) { DrawString(text, x, y, anchor); return; }
			DrawTextLine(text, x + f[1], y + f[2], anchor, GetFont(lf), color_);
		}

		// Several lines, broken at "<br>" or "\n".
		public void DrawString2(string text, float x, float y) { DrawString2(text, x, y, LEFT | TOP); }

		public void DrawString2(string text, float x, float y, int anchor)
		{
			if (text == null) return;
			string[] lines = text.Replace("<br>", "\n").Split('\n');
			float lh = font_.GetHeight() + LINE_SPACE, h = lines.Length * lh - LINE_SPACE;
			if ((anchor & VCENTER) != 0) y -= h / 2;
			else if ((anchor & BOTTOM) != 0) y -= h;
			anchor &= ~(VCENTER | BOTTOM);
			for (int i = 0; i < lines.Length; i++) DrawTextLine(lines[i], x, y + i * lh, anchor, font_, color_);
		}

		// The outline takes the current colour, the letters the given one.
		public void DrawStringBold(string text, float x, float y, int color) { DrawStringBold(null, text, x, y, color, LEFT | TOP); }

		public void DrawStringBold(string text, float x, float y, int color, int anchor) { DrawStringBold(null, text, x, y, color, anchor); }

		public void DrawStringBold(string lf, string text, float x, float y, int color, int anchor)
		{
			int[] f = ParseLF(lf);
			if (f != null) { x += f[1]; y += f[2]; }
			DrawTextLine(text, x, y, anchor, GetFont(lf), color);
		}

		// One line within a width: the font shrinks until the text fits.
		public void DrawText(string text, float x, float y, float width, int anchor)
		{
			if (text == null) return;
			Font f = font_;
			while (f.GetSize() > 1 && f.StringWidthF(text) > width) f = new Font(f.GetSize() - 1);
			if ((anchor & HCENTER) != 0) x += width / 2;
			else if ((anchor & RIGHT) != 0) x += width;
			DrawTextLine(text, x, y, anchor, f, color_);
		}

		void DrawTextLine(string text, float x, float y, int anchor, Font font, int color)
		{
			if (string.IsNullOrEmpty(text) || !Visible()) return;
			float w = font.StringWidthF(text), h = font.GetHeight();
			int[] p = GetAnchorPosition(x, y, w, h, anchor);
			if (Clipped(ScreenRect(p[0], p[1], w, h), false) == null) return;
			Record(Font.Plain(text), p[0], p[1], false);
		}

		// The renderer's record of a text or picture at (x, y): on the screen, or with the image drawn on.
		void Record(string text, float x, float y, bool picture)
		{
			UnityEngine.Frame.Text t = new UnityEngine.Frame.Text { text = text, x = (int)Math.Round(ScreenX(x, y)), y = (int)Math.Round(ScreenY(x, y)) };
			if (target_ != null) (picture ? target_.pictures_ : target_.texts_).Add(t);
			else if (picture) UnityEngine.Frame.DrawPicture(t.text, t.x, t.y);
			else UnityEngine.Frame.DrawString(t.text, t.x, t.y);
		}

		// What was written on an image shows where the part of it that holds it is drawn.
		void RecordImageMarks(Image img, float dx, float dy, float dw, float dh, float sx, float sy, float sw, float sh)
		{
			for (int i = 0; i < 2; i++)
				foreach (UnityEngine.Frame.Text t in (i == 0 ? img.texts_ : img.pictures_).ToArray())
				{
					if (t.x < sx || t.y < sy || sx + sw <= t.x || sy + sh <= t.y) continue;
					float x = dx + (t.x - sx) * dw / sw, y = dy + (t.y - sy) * dh / sh;
					if (Clipped(ScreenRect(x, y, 1, 1), true) != null) Record(t.text, x, y, i == 1);
				}
		}

		// Characters drawn as pictures at (x, y), w x h: the renderer records what they show.
		public void RecordPicture(string text, float x, float y, float w, float h)
		{
			if (!Visible() || Clipped(ScreenRect(x, y, w, h), true) == null) return;
			Record(text, x, y, true);
		}

		// ---- shapes
		public void FillRect(float x, float y, float w, float h) { Shape(x, y, w, h); }

		public void DrawRect(float x, float y, float w, float h) { Shape(x, y, w + 1, h + 1); }

		public void DrawLine(float x1, float y1, float x2, float y2, float width)
		{
			Shape(Math.Min(x1, x2), Math.Min(y1, y2), Math.Max(Math.Abs(x2 - x1), width), Math.Max(Math.Abs(y2 - y1), width));
		}

		public void FillArc(float x, float y, float w, float h, float start, float arc) { if (arc != 0) Shape(x, y, w, h); }

		void Shape(float x, float y, float w, float h)
		{
			if (w <= 0 || h <= 0 || !Visible() || Clipped(ScreenRect(x, y, w, h), false) == null) return;
			UnityEngine.Frame.DrawShape();
		}

		// ---- images
		public void DrawImage(Image img, float x, float y)
		{
			if (img != null) DrawScaledImage(img, x, y, img.GetWidth(), img.GetHeight(), 0, 0, img.GetWidth(), img.GetHeight());
		}

		public void DrawImage(Image img, float dx, float dy, float sx, float sy, float sw, float sh)
		{
			DrawScaledImage(img, dx, dy, sw, sh, sx, sy, sw, sh);
		}

		public void DrawScaledImage(Image img, float dx, float dy, float dw, float dh, float sx, float sy, float sw, float sh)
		{
			if (img == null || img.disposed_ || dw == 0 || dh == 0 || sw <= 0 || sh <= 0) return;
			if (!Visible()) return;
			if (Clipped(ScreenRect(Math.Min(dx, dx + dw), Math.Min(dy, dy + dh), Math.Abs(dw), Math.Abs(dh)), true) == null) return;
			UnityEngine.Frame.DrawImage();
			RecordImageMarks(img, dx, dy, dw, dh, sx, sy, sw, sh);
		}

		// vertices: x, y, z for each vertex; indices: triangles.
		public void DrawPolygons(Image img, float[] vertices, float[] texCoords, int[] colors, int[] indices, Matrix matrix)
		{
			if (img == null || indices == null || indices.Length < 3) return;
			if (matrix != null) PushMatrix(matrix);
			float x0 = float.MaxValue, y0 = float.MaxValue, x1 = float.MinValue, y1 = float.MinValue;
			foreach (int i in indices)
			{
				x0 = Math.Min(x0, vertices[i * 3]); x1 = Math.Max(x1, vertices[i * 3]);
				y0 = Math.Min(y0, vertices[i * 3 + 1]); y1 = Math.Max(y1, vertices[i * 3 + 1]);
			}
			bool shows = Clipped(ScreenRect(x0, y0, Math.Max(x1 - x0, 1), Math.Max(y1 - y0, 1)), true) != null;
			if (matrix != null) PopMatrix();
			if (shows) UnityEngine.Frame.DrawImage();
		}

		public void Dispose(bool disposeImage)
		{
			if (disposeImage && target_ != null) target_.Dispose();
		}

		static T Pop<T>(List<T> stack, T empty)
		{
			if (stack.Count == 0) return empty;
			T v = stack[stack.Count - 1];
			stack.RemoveAt(stack.Count - 1);
			return v;
		}
	}
}
