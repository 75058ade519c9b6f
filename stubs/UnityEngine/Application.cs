// Stand-in for the Unity engine's Application, Time, SystemInfo and QualitySettings.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
	public static class Application
	{
		static string dataPath_;
		// The thread that runs the frames: as on Unity, the paths are answered there only.
		internal static System.Threading.Thread mainThread_;

		static void CheckMainThread(string member)
		{
			if (mainThread_ != null && System.Threading.Thread.CurrentThread != mainThread_) throw new UnityException(member + " can only be called from the main thread.");
		}

		// The save folder, as Android has it (<storage>/Android/data/<package>/files); the Player's --data option sets it.
		public static string persistentDataPath
		{
			get { CheckMainThread("get_persistentDataPath"); if (dataPath_ == null) persistentDataPath = Path.Combine(Path.GetTempPath(), "UnityPlayer", "Android", "data", "Program", "files"); return dataPath_; }
			set { Directory.CreateDirectory(value); dataPath_ = value; }
		}

		public static string streamingAssetsPath { get { CheckMainThread("get_streamingAssetsPath"); return Path.Combine(Path.GetDirectoryName(Assembly.Load("Program").Location), "StreamingAssets"); } }

		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }

		public static SystemLanguage systemLanguage
		{
			get {
				CultureInfo c = CultureInfo.CurrentUICulture;
				if (c.TwoLetterISOLanguageName == "zh") return c.Name.Contains("Hant") || c.Name.EndsWith("TW") || c.Name.EndsWith("HK") ? SystemLanguage.ChineseTraditional : SystemLanguage.ChineseSimplified;
				SystemLanguage l;
				return Enum.TryParse(c.EnglishName.Split(' ')[0], out l) ? l : SystemLanguage.Unknown;
			}
		}

		public static int targetFrameRate { get; set; } = -1;

		public static readonly List<string> openedURLs = new List<string>();

		public static void OpenURL(string url) { openedURLs.Add(url); }

		// The Player ends after the frame in which Quit was called.
		public static bool quitRequested { get; private set; }

		public static void Quit() { quitRequested = true; }

		public static event LogCallback logMessageReceived;

		internal static void CallLogMessageReceived(string condition, string stackTrace, LogType type)
		{
			if (logMessageReceived != null) logMessageReceived(condition, stackTrace, type);
		}
	}

	public delegate void LogCallback(string condition, string stackTrace, LogType type);

	public enum RuntimePlatform { WindowsEditor = 7, Android = 11 }

	public enum SystemLanguage { Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown }

	// A frame lasts its nominal time (1 / targetFrameRate, 30 fps when unset): the Player waits it out and the game's clock moves by it.
	public static class Time
	{
		public static float deltaTime { get; private set; } = 1f / 30;
		public static float time { get; private set; }
		public static int frameCount { get; private set; }

		// Called by the Player at the end of each frame.
		public static void Advance()
		{
			time += deltaTime;
			frameCount++;
			deltaTime = 1f / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 30);
		}
	}

	public class UnityException : Exception
	{
		public UnityException(string message) : base(message) { }
	}

	public static class SystemInfo
	{
		public static int processorCount { get { return Environment.ProcessorCount; } }
	}

	public static class QualitySettings
	{
		public static int vSyncCount { get; set; } = 1;
	}
}
