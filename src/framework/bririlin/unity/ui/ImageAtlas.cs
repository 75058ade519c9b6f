using System;
using System.Collections.Generic;
using System.Text;

namespace bririlin.unity.ui
{
	// One texture that images are packed into, row by row (shelf packing).
	public class ImageAtlas
	{
		internal readonly int id_, width_, height_;
		internal readonly Image.Format format_;
		internal readonly Image.Filter filter_;
		internal readonly List<Image> images_ = new List<Image>();
		readonly List<int[]> places_ = new List<int[]>();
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

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]	// the loader packs from several threads
		internal bool Add(Image img)
		{
			int w = img.GetWidth(), h = img.GetHeight();
			if (w > width_) return false;
			if (x_ + w > width_) { x_ = 0; y_ += rowHeight_; rowHeight_ = 0; }
			if (y_ + h > height_) return false;
			places_.Add(new[] { x_, y_ });
			x_ += w;
			rowHeight_ = Math.Max(rowHeight_, h);
			images_.Add(img);
			return true;
		}

		public void SetHint(string hint) { hint_ = hint; }

		// The hint the game keeps to pack the same images again (ImageAtlasUtil.Hint): the filled height of each column
		// ("x,height", one line per pixel of the side), then each image as "name,x,y,width,height".
		public string GetHint()
		{
			if (hint_ != null) return hint_;
			int[] top = new int[width_];
			for (int i = 0; i < images_.Count; i++)
				for (int x = places_[i][0]; x < places_[i][0] + images_[i].GetWidth(); x++) top[x] = Math.Max(top[x], places_[i][1] + images_[i].GetHeight());
			StringBuilder sb = new StringBuilder().Append(width_).Append('\n');
			for (int x = 0; x < width_; x++) sb.Append(x).Append(',').Append(top[x]).Append('\n');
			sb.Append(images_.Count);
			for (int i = 0; i < images_.Count; i++)
				sb.Append('\n').Append(images_[i].GetName()).Append(',').Append(places_[i][0]).Append(',').Append(places_[i][1]).Append(',').Append(images_[i].GetWidth()).Append(',').Append(images_[i].GetHeight());
			return sb.ToString();
		}
	}
}
