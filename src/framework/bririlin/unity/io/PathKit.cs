using System.IO;

namespace bririlin.unity.io
{
	public static class PathKit
	{
		// Unity answers its paths on its main thread only: what it answered there is kept for the game's other threads (the boot's loading).
		static volatile string dataPath_, streamingPath_;

		public static string GetDataPath()
		{
			try { dataPath_ = UnityEngine.Application.persistentDataPath; } catch (UnityEngine.UnityException) { }
			return dataPath_;
		}

		public static string GetStreamingPath()
		{
			try { streamingPath_ = UnityEngine.Application.streamingAssetsPath; } catch (UnityEngine.UnityException) { }
			return streamingPath_;
		}

		// A file shipped with the game (StreamingAssets), name plus extension.
		public static string GetStreamingPathByExt(string name, string ext)
		{
			return Path.Combine(GetStreamingPath(), name + ext);
		}

		public static void CreateDirIfNotExists(string path)
		{
			if (!Directory.Exists(path)) Directory.CreateDirectory(path);
		}
	}
}
