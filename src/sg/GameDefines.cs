using System;

namespace sg
{
	public static class GameDefines
	{
		public const string GAME_ID = "10001";
		public const string CHANNEL = "android";
		public const string VERSION = "1.0.0";
		// The login server, "host:port"; the packet server stand-in reads the same setting.
		public static string LOGIN_SERVER = Environment.GetEnvironmentVariable("PROGRAM_PACKET_SERVER") ?? "127.0.0.1:9100";
		public static bool USE_Http_Download_Store = false;
		public static string Setting_LoginName = string.Empty;
		public static string Setting_LoginPass = string.Empty;
		public static bool loginFinish = false;
		public static bool isBeBanedLogin = false;
		public static bool isMultiPlayerLogin = false;
	}
}
