using System.IO;

namespace bririlin.unity.io
{
	// Named files: type 3 is what the game ships (StreamingAssets/<name>); other types are files
	// the game keeps under the data path (<data>/storage<type>/<name>).
	public static class Storage
	{
		public const int TYPE_ASSET = 3;

		public static byte[] Read(int type, bool cache, string name)
		{
			string path = type == TYPE_ASSET ? PathKit.GetStreamingPathByExt(name, string.Empty)
				: Path.Combine(PathKit.GetDataPath(), "storage" + type, name);
			return File.ReadAllBytes(path);
		}
	}
}
