// Stand-in behaviour for the maker's native device plugin: this device has no native plugin,
// so it answers as a device without one (no Tapjoy restriction, release number of the OS, toasts to the console).
using System;

namespace bririlin.unity.native
{
	public static class BririlinPlugin
	{
		public static string GetReleaseNumber() { return Environment.OSVersion.Version.ToString(); }

		public static bool IsTapjoyRestriction() { return false; }

		public static void DeleteTmpCaptureDirectory() { }

		public static void ShowToast(string text, int duration) { Console.WriteLine("[toast] " + text); }
	}
}
