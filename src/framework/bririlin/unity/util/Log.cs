using System;

namespace bririlin.unity.util
{
	public static class Log
	{
		public static void Info(object msg)
		{
			UnityEngine.Debug.Log(msg);
		}

		public static void Info(object msg, Exception e)
		{
			UnityEngine.Debug.Log(e == null ? msg : msg + "\n" + e);
		}

		public static void Error(object msg)
		{
			UnityEngine.Debug.LogError(msg);
		}

		public static void Println(object msg)
		{
			System.Console.WriteLine(msg);
		}
	}
}
