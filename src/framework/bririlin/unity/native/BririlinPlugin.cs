// Stand-in behaviour for the maker's native device plugin: this device has no native plugin,
// so it answers as a device without one (no Tapjoy restriction, release number of the OS, toasts to the console, captures kept in the maker's folder on the device's storage).
using System;

namespace bririlin.unity.native
{
	public static class BririlinPlugin
	{
		public static string GetReleaseNumber() { return Environment.OSVersion.Version.ToString(); }

		public static bool IsTapjoyRestriction() { return false; }

		// The storage's welmelia folder, where SNSShareUtil reads the captures: the storage is what precedes /Android in the data path.
		public static string GetCaptureRoot()
		{
			string data = io.PathKit.GetDataPath();
			return System.IO.Path.Combine(data.Substring(0, data.IndexOf("/Android")), "welmelia");
		}

		// Removes the frames FormManagerBase.Capture wrote.
		public static void DeleteTmpCaptureDirectory()
		{
			string dir = System.IO.Path.Combine(GetCaptureRoot(), "capture");
			if (System.IO.Directory.Exists(dir)) System.IO.Directory.Delete(dir, true);
		}

		public static void ShowToast(string text, int duration) { Console.WriteLine("[toast] " + text); }
	}
}
