using System;

namespace bririlin.common.cfg
{
	// Build settings, as in a release build.
	public static class Config
	{
		// A release build: the debug build's tools (the debug form and the like) only with PROGRAM_DEBUG=1 in the environment.
		public static bool DEBUG = Environment.GetEnvironmentVariable("PROGRAM_DEBUG") == "1";
		public const bool PRINT = false;
		public const bool DEBUG_CMD = false;
		public const bool DEBUG_FAST = false;
		public const bool DEBUG_SLOW = false;
		public const bool FPS_UNLIMITED = false;
		public const bool PTW = false;
		public static bool SHOW_DEBUG = false;

		public const bool TRIAL_VERSION = true;
		public const bool ADMOB_ENABLE = true;
		public const bool REGIST_ENABLE = true;
		public const int AD_SIZE = 0;
		// 2: the Android build (the texts name Android).
		public const int APPLI_TYPE = 2;
		public const int PID = 1;
		public const string BASE64_PUBLIC_KEY = "YOUR_BASE64_PUBLIC_KEY";

		// The program's server: PROGRAM_SERVER in the environment, by default this machine.
		static readonly string SERVER = Environment.GetEnvironmentVariable("PROGRAM_SERVER") ?? "http://127.0.0.1:8080/";
		public static readonly string URL_SITE = SERVER;
		public static readonly string URL_VERSIONUP = SERVER + "versionup?gm=" + PID;
		public static readonly string URL_SP = SERVER + "sp?gm=" + PID;

		// Drawing statistics of the current frame, shown by the debug print form.
		public static int drawImageCount_;
		public static int drawStringCount_;
		public static int drawShapeCount_;
		public static int drawImageArea_;
		public static int drawSourceImageArea_;
		public static int createImageArea_;
	}
}
