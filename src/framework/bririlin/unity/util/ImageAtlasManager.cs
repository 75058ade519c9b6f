using System.Collections.Generic;
using bririlin.unity.ui;

namespace bririlin.unity.util
{
	// The image atlases, by id.
	public class ImageAtlasManager
	{
		static readonly ImageAtlasManager instance_ = new ImageAtlasManager();

		readonly List<ImageAtlas> atlases_ = new List<ImageAtlas>();

		public static ImageAtlasManager GetInstance() { return instance_; }

		// Replaces the atlas of that id.
		public ImageAtlas CreateImageAtlas(int id, int width, int height, Image.Format format, Image.Filter filter)
		{
			while (atlases_.Count <= id) atlases_.Add(null);
			return atlases_[id] = new ImageAtlas(id, width, height, format, filter);
		}

		public ImageAtlas GetAtlas(int id) { return id < 0 || id >= atlases_.Count ? null : atlases_[id]; }

		// One more than the highest id made.
		public int GetAtlasCount() { return atlases_.Count; }
	}
}
