/*
 * Runs the install-bonus flow through AppPlugin and reports the outcome to a callback. The plugin
 * returns a response code, a message and optional packed bonus data; the data becomes a BonusItem,
 * and a parse failure replaces the result with a bad-response error. Logging goes through Log only
 * while debug logging is enabled.
 */
namespace system.install.ui
{
	using native;

	using bririlin.unity.util;
	public class IbHelper
	{
		public delegate void OnIbBonusFinished(IbResult result, BonusItem bonus);

		public static readonly SecureString INTENT_ACTION_INSTALL_BONUS = new SecureString("net.welmelia.android.INSTALL_BONUS");

		public static readonly SecureString INTENT_EXTRA_RESPONSE_CODE = new SecureString("net.welmelia.android.Response");

		public static readonly SecureString INTENT_EXTRA_INSTALL_BONUS_DATA_VERSION = new SecureString("net.welmelia.android.InstallBonusDataVersion");

		public static readonly SecureString INTENT_EXTRA_INSTALL_BONUS_DATA = new SecureString("net.welmelia.android.InstallBonusData");

		public const int RESPONSE_RESULT_OK = 0;

		public const int RESPONSE_RESULT_USER_CANCELED = 1;

		public const int RESPONSE_RESULT_ERROR = 2;

		public const int RESPONSE_RESULT_BONUS_ALREADY_RECEIVED = 3;

		/// <summary>
		/// Negative codes come from this helper, not from the bonus flow; IbResult.IsSuccess treats
		/// them all as failure.
		/// </summary>
		public const int IBHELPER_BAD_RESPONSE = -1;

		public const int IBHELPER_ACTIVITY_NOT_FOUND_EXCEPTION = -2;

		public const int IBHELPER_USER_CANCELLED = -3;

		public const int IBHELPER_UNKNOWN_INSTALL_BONUS_RESPONSE = -4;

		public const int IBHELPER_UNKNOWN_ERROR = -5;

		private string debugTag_ = "IbHelper";

		private bool debugLog_;

		private int requestCode_;

		private IbHelper.OnIbBonusFinished bonusListener_;

		public void EnableDebugLogging(bool enable)
		{
			debugLog_ = enable;
		}

		/// <summary>
		/// The plugin array is read as [code, message, data]. A non-numeric code makes int.Parse
		/// throw before the listener runs. The listener is called synchronously with a null bonus
		/// when there is no data or it cannot be parsed, and with a null listener the result is
		/// dropped.
		/// </summary>
		public void LaunchBonusFlow(SecureString data, int requestCode, IbHelper.OnIbBonusFinished listener, string extraData)
		{
			string[] array = AppPlugin.LaunchBonusFlow((string)data, requestCode);
			IbResult result = new IbResult(int.Parse(array[0]), array[1]);
			BonusItem bonus = null;
			if (array[2] != null)
			{
				try
				{
					bonus = new BonusItem(array[2]);
				}
				catch (System.Exception e)
				{
					Log.Info("Failed to read install bonus data.", null);
					Log.Info(string.Empty + e, null);
					// -1 matches IBHELPER_BAD_RESPONSE.
					result = new IbResult(-1, "Failed to read install bonus data.");
				}
			}
			if (listener != null)
			{
				listener(result, bonus);
			}
		}

		internal void LogDebug(string msg)
		{
			if (debugLog_)
			{
				Log.Info(msg, null);
			}
		}

		internal void LogError(string msg)
		{
			if (debugLog_)
			{
				Log.Info("Install bonus error: " + msg, null);
			}
		}
	}
}
