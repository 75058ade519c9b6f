using System;
using System.Collections.Generic;

namespace bririlin.unity.ui
{
	// One texture that images are packed into, row by row (shelf packing).
	public class ImageAtlas
	{
		internal readonly int id_, width_, height_;
		internal readonly Image.Format format_;
		internal readonly Image.Filter filter_;
		internal readonly List<Image> images_ = new List<Image>();
		int x_, y_, rowHeight_;
		string hint_;

		// Made by ImageAtlasManager.CreateImageAtlas.
		internal ImageAtlas(int id, int width, int height, Image.Format format, Image.Filter filter)
		{
			id_ = id;
			width_ = width;
			height_ = height;
			format_ = format;
			filter_ = filter;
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
