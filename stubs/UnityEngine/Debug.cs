// Stand-in for the Unity engine's Debug: the log goes to the standard error stream and to Application.logMessageReceived.
using System;

namespace UnityEngine
{
	public enum LogType { Error, Assert, Warning, Log, Exception }

	public static class Debug
	{
		public static void Log(object message) { Write(LogType.Log, message, string.Empty); }
		public static void LogWarning(object message) { Write(LogType.Warning, message, string.Empty); }
		public static void LogError(object message) { Write(LogType.Error, message, string.Empty); }
		public static void LogException(Exception exception) { Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace); }

		static void Write(LogType type, object message, string stackTrace)
		{
			string text = message == null ? "Null" : message.ToString();
			Console.Error.WriteLine(type == LogType.Log ? text : type + ": " + text + (string.IsNullOrEmpty(stackTrace) ? "" : "\n" + stackTrace));
			Application.CallLogMessageReceived(text, stackTrace, type);
		}
	}
}
