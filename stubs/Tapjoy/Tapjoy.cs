// Stand-in for the Tapjoy SDK (offerwall, movie ads, virtual currency). It connects with a key,
// but its placements never have content and nothing is ever earned, so the currency balance stays 0.
using System;

namespace TapjoyUnity
{
	public static class Tapjoy
	{
		public const string CURRENCY = "Coins";

		static int balance_;

		public static event Action OnConnectSuccess;
		public static event Action OnConnectFailure;
		public static event Action<string, int> OnAwardCurrencyResponse;
		public static event Action<string> OnAwardCurrencyResponseFailure;
		public static event Action<string, int> OnSpendCurrencyResponse;
		public static event Action<string> OnSpendCurrencyResponseFailure;
		public static event Action<string, int> OnGetCurrencyBalanceResponse;
		public static event Action<string> OnGetCurrencyBalanceResponseFailure;
		public static event Action<string, int> OnEarnedCurrency;
		public static event Action OnVideoStart;
		public static event Action<string> OnVideoError;
		public static event Action OnVideoComplete;

		public static bool IsConnected { get; private set; }

		public static void Connect(string sdkKey)
		{
			IsConnected = !string.IsNullOrEmpty(sdkKey);
			Action done = IsConnected ? OnConnectSuccess : OnConnectFailure;
			if (done != null) done();
		}

		public static void SpendCurrency(int amount)
		{
			if (!IsConnected || amount > balance_) {
				if (OnSpendCurrencyResponseFailure != null) OnSpendCurrencyResponseFailure(IsConnected ? "Balance too low" : "Not connected");
				return;
			}
			balance_ -= amount;
			if (OnSpendCurrencyResponse != null) OnSpendCurrencyResponse(CURRENCY, balance_);
		}
	}

	public class TJPlacement
	{
		public static event Action<TJPlacement> OnRequestSuccess;
		public static event Action<TJPlacement, string> OnRequestFailure;
		public static event Action<TJPlacement> OnContentReady;
		public static event Action<TJPlacement> OnContentShow;
		public static event Action<TJPlacement> OnContentDismiss;
		public static event Action<TJPlacement, TJActionRequest, string> OnPurchaseRequest;
		public static event Action<TJPlacement, TJActionRequest, string, int> OnRewardRequest;

		readonly string name_;

		TJPlacement(string name) { name_ = name; }

		public static TJPlacement CreatePlacement(string name) { return new TJPlacement(name); }

		public string GetName() { return name_; }

		public bool IsContentAvailable() { return false; }

		// There is never content to show.
		public void ShowContent() { }
	}

	public class TJActionRequest
	{
		public bool completed_;

		public void Completed() { completed_ = true; }
	}

	// The callbacks an application gives the SDK's runtime.
	public abstract class TapjoyRuntimeCallbacks
	{
		public abstract string GetFyberUserId();
	}
}

namespace TapjoyUnity.Internal
{
	// The SDK's component in the scene, with the settings made in the editor.
	public class TapjoyComponent : UnityEngine.MonoBehaviour
	{
		public TapjoySettings settings = new TapjoySettings();
	}

	public class TapjoySettings
	{
		public PlatformSettings AndroidSettings = new PlatformSettings();
	}

	public class PlatformSettings
	{
		public string PushKey = "";
	}

	// Binds the SDK to the device's Tapjoy library; this device has none, so there is nothing to bind.
	public static class ApiBindingAndroid
	{
		public static bool installed_;

		public static void Install() { installed_ = true; }
	}

	// What the SDK asks of the engine: the scenes and a JSON writer.
	public static class UnityDependency
	{
		public static Func<int> sceneCount;
		public static Func<int, object> GetSceneAt;
		public static Func<object, string> ToJson;
		public static string currentScene_;

		public static void OnSceneLoaded(object scene, int buildIndex, string name, string path, int mode) { currentScene_ = name; }

		public static void OnSceneUnloaded(object scene, int buildIndex, string name, string path)
		{
			if (currentScene_ == name) currentScene_ = null;
		}
	}
}
