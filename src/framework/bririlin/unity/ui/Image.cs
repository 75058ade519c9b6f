using System;
using System.Collections.Generic;

namespace bririlin.unity.ui
{
	// An image is its name and size; the pixels stay with the engine's renderer (a stand-in here).
	public class Image
	{
		public enum Format { Default, ARGB32 }
		public enum Filter { Default, Point }
		public enum Result { Success, Over }

		internal int width_, height_;
		internal string name_;
		internal Format format_;
		internal Filter filter_;
		internal int atlasId_ = -1;
		internal bool disposed_;
		// Text and number pictures drawn on the image (as an offscreen target) this frame, in its pixels.
		internal readonly List<UnityEngine.Frame.Text> texts_ = new List<UnityEngine.Frame.Text>(), pictures_ = new List<UnityEngine.Frame.Text>();

		Image(int width, int height, string name, Format format, Filter filter)
		{
			width_ = width;
			height_ = height;
			name_ = name;
			format_ = format;
			filter_ = filter;
		}

		public static Image CreateImage(int width, int height)
		{
			return new Image(width, height, null, Format.ARGB32, Filter.Default);
		}

		internal static Image CreateImage(int width, int height, Format format, Filter filter)
		{
			return new Image(width, height, null, format, filter);
		}

		public static Image Load(byte[] data)
		{
			return Load(data, Format.Default, Filter.Default);
		}

		// Reads the size from a PNG (IHDR) or JPEG (SOFn) header.
		public static Image Load(byte[] data, Format format, Filter filter)
		{
			if (data == null) return null;
			if (data.Length >= 24 && data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
				return new Image(BigEndian(data, 16, 4), BigEndian(data, 20, 4), null, format, filter);
			if (data.Length >= 4 && data[0] == 0xFF && data[1] == 0xD8)
			{
				int p = 2;
				while (p + 9 < data.Length && data[p] == 0xFF)
				{
					int marker = data[p + 1];
					if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
						return new Image(BigEndian(data, p + 7, 2), BigEndian(data, p + 5, 2), null, format, filter);
					p += 2 + BigEndian(data, p + 2, 2);
				}
			}
			return null;
		}

		static int BigEndian(byte[] d, int off, int len)
		{
			int v = 0;
			for (int i = 0; i < len; i++) v = (v << 8) | d[off + i];
			return v;
		}

		internal void SetName(string name) { name_ = name; }

		public string GetName() { return name_; }

		public int GetWidth() { return width_; }

		public int GetHeight() { return height_; }

		public Result SetImageAtlasId(int atlasId)
		{
			ImageAtlas atlas = bririlin.unity.util.ImageAtlasManager.GetInstance().GetAtlas(atlasId);
			if (atlas == null || !atlas.Add(this)) return Result.Over;
			atlasId_ = atlasId;
			return Result.Success;
		}

		// The trimmed rectangle of cell (u, v) of an image packed with its cells' empty edges cut away, or
		// null when the image is not packed so (this port's images never are).
		public int[] GetOptimize(int u, int v, int index) { return null; }

		public void Dispose() { disposed_ = true; }
	}
}
