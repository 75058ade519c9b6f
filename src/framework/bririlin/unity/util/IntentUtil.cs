using System;

namespace bririlin.unity.util
{
	// Data handed to or from another application in an intent's string extra: Base64.
	public static class IntentUtil
	{
		public static SecureString PackSendData(byte[] data)
		{
			return new SecureString(Convert.ToBase64String(data));
		}

		public static byte[] UnpackReceivedData(string data)
		{
			return Convert.FromBase64String(data);
		}
	}
}
