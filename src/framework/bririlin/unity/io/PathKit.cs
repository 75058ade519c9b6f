using System.IO;

namespace bririlin.unity.io
{
	public static class PathKit
	{
		// A file shipped with the game (StreamingAssets), name plus extension.
		public static string GetStreamingPathByExt(string name, string ext)
		{
			return Path.Combine(UnityEngine.Application.streamingAssetsPath, name + ext);
		}

		public static void CreateDirIfNotExists(string path)
		{
			if (!Directory.Exists(path)) Directory.CreateDirectory(path);
		}
	}
}
