// Stand-in behaviour for the maker's native device plugin: this device has no native plugin,
// so it answers as a device without one (no Tapjoy restriction, release number of the OS, toasts to the console, captures kept under the data path).
using System;

namespace bririlin.unity.native
{
	public static class BririlinPlugin
	{
		public static string GetReleaseNumber() { return Environment.OSVersion.Version.ToString(); }

		public static bool IsTapjoyRestriction() { return false; }

		// Removes the frames FormManagerBase.Capture wrote under the data path.
		public static void DeleteTmpCaptureDirectory()
		{
			string dir = System.IO.Path.Combine(UnityEngine.Application.persistentDataPath, "capture");
			if (System.IO.Directory.Exists(dir)) System.IO.Directory.Delete(dir, true);
		}

		public static void ShowToast(string text, int duration) { Console.WriteLine("[toast] " + text); }
	}
}
