public static class MWDebug
{
	public static void LogError(string message)
	{
		UnityEngine.Debug.LogError(message);
	}
}
