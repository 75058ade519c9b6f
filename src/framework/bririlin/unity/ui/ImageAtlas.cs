using System;
using System.Collections.Generic;

namespace bririlin.unity.ui
{
	// One texture that images are packed into, row by row (shelf packing).
	public class ImageAtlas
	{
		static readonly Dictionary<int, ImageAtlas> atlases_ = new Dictionary<int, ImageAtlas>();

		internal readonly int id_, width_, height_;
		internal readonly Image.Format format_;
		internal readonly Image.Filter filter_;
		internal readonly List<Image> images_ = new List<Image>();
		int x_, y_, rowHeight_;
		string hint_;

		public ImageAtlas(int id, int width, int height, Image.Format format, Image.Filter filter)
		{
			id_ = id;
			width_ = width;
			height_ = height;
			format_ = format;
			filter_ = filter;
			atlases_[id] = this;
		}

		internal static ImageAtlas Get(int id)
		{
			ImageAtlas a;
			return atlases_.TryGetValue(id, out a) ? a : null;
		}

		internal bool Add(Image img)
		{
			int w = img.GetWidth(), h = img.GetHeight();
			if (w > width_) return false;
			if (x_ + w > width_) { x_ = 0; y_ += rowHeight_; rowHeight_ = 0; }
			if (y_ + h > height_) return false;
			x_ += w;
			rowHeight_ = Math.Max(rowHeight_, h);
			images_.Add(img);
			return true;
		}

		public void SetHint(string hint) { hint_ = hint; }

		public string GetHint() { return hint_; }
	}
}
