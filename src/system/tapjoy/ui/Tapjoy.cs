using UnityEngine;
using bririlin.unity.ui;
using bririlin.unity.util;

namespace system.tapjoy.ui {

	public abstract class Tapjoy : MonoBehaviour, bririlin.unity.system.tapjoy.ui.ITapjoy {

		public enum OfferState {None, Start, Failed, Disp, Finished}

		const string PREFS_KEY = "_Tapjoy";
		protected static Tapjoy instance_;

		string key_;
		string offerwallName_;
		string movieName_;

		TapjoyUnity.TJPlacement offerwallPlacement_;
		TapjoyUnity.TJPlacement moviePlacement_;

		bool contentIsReadyForPlacement_;
		bool initialize_;
		bool backupMute_;
		int balance_;
		bool movieOnly_;
		bool log_;
		OfferState offerState_;

		protected Tapjoy(string key, string offerwallName, bool log = true) {
			instance_ = this;
			key_ = key;
			offerwallName_ = offerwallName;
			movieName_ = null;
			log_ = log;
			movieOnly_ = false;
			Print("[Tapjoy] Create(" + (offerwallName_ != null?offerwallName_:"null") + "," + (movieName_ != null?movieName_:"null") + ")    movieOnly_:" + movieOnly_);
		}

		protected Tapjoy(string key, string offerwallName, string movieName, bool log = true) {
			instance_ = this;
			key_ = key;
			offerwallName_ = offerwallName;
			movieName_ = movieName;
			log_ = log;
			if(offerwallName_ == null && movieName_ != null) {
				movieOnly_ = true;
			}
			Print("[Tapjoy] Create(" + (offerwallName_ != null?offerwallName_:"null") + "," + (movieName_ != null?movieName_:"null") + ")    movieOnly_:" + movieOnly_);
		}

		void Start() {
			TapjoyUnity.Tapjoy.OnConnectSuccess += HandleOnConnectSuccess;
			TapjoyUnity.Tapjoy.OnConnectFailure += HandleOnConnectFailure;
			TapjoyUnity.Tapjoy.Connect(key_);
			Print("[Tapjoy] Connect");
		}

		void OnApplicationQuit() {
			Quit();
		}

		public static Tapjoy GetInstance() {
			return instance_;
		}
		
		protected void Init() {
			if(initialize_) {
				return;
			}
			Print("[Tapjoy] Init");
			initialize_ = true;
			balance_ = PlayerPrefs.GetInt(PREFS_KEY, 0);
			Print("[Tapjoy] Init_balance:" + balance_);
 
			TapjoyUnity.TJPlacement.OnRequestSuccess += HandlePlacementRequestSuccess; 
 			TapjoyUnity.TJPlacement.OnRequestFailure += HandlePlacementRequestFailure; 
 			TapjoyUnity.TJPlacement.OnContentReady += HandlePlacementContentReady; 
 			TapjoyUnity.TJPlacement.OnContentShow += HandlePlacementContentShow; 
 			TapjoyUnity.TJPlacement.OnContentDismiss += HandlePlacementContentDismiss; 
 			TapjoyUnity.TJPlacement.OnPurchaseRequest += HandleOnPurchaseRequest; 
 			TapjoyUnity.TJPlacement.OnRewardRequest += HandleOnRewardRequest; 
			
 			TapjoyUnity.Tapjoy.OnAwardCurrencyResponse += HandleAwardCurrencyResponse; 
 			TapjoyUnity.Tapjoy.OnAwardCurrencyResponseFailure += HandleAwardCurrencyResponseFailure; 
 			TapjoyUnity.Tapjoy.OnSpendCurrencyResponse += HandleSpendCurrencyResponse; 
 			TapjoyUnity.Tapjoy.OnSpendCurrencyResponseFailure += HandleSpendCurrencyResponseFailure; 
 			TapjoyUnity.Tapjoy.OnGetCurrencyBalanceResponse += HandleGetCurrencyBalanceResponse; 
 			TapjoyUnity.Tapjoy.OnGetCurrencyBalanceResponseFailure += HandleGetCurrencyBalanceResponseFailure; 
 			TapjoyUnity.Tapjoy.OnEarnedCurrency += HandleEarnedCurrency; 
 			
 			// Video 
 			TapjoyUnity.Tapjoy.OnVideoStart += HandleVideoStart; 
 			TapjoyUnity.Tapjoy.OnVideoError += HandleVideoError; 
 			TapjoyUnity.Tapjoy.OnVideoComplete += HandleVideoComplete;

			if(offerwallPlacement_ == null && offerwallName_ != null)
				offerwallPlacement_ = TapjoyUnity.TJPlacement.CreatePlacement(offerwallName_);
			
			if(moviePlacement_ == null && movieName_ != null)
				moviePlacement_ = TapjoyUnity.TJPlacement.CreatePlacement(movieName_);
		}

		protected void Quit() {
			if(!initialize_) {
				return;
			}
			Print("[Tapjoy] Quit");

			TapjoyUnity.Tapjoy.OnConnectSuccess -= HandleOnConnectSuccess;
			TapjoyUnity.Tapjoy.OnConnectFailure -= HandleOnConnectFailure;
 
			TapjoyUnity.TJPlacement.OnRequestSuccess -= HandlePlacementRequestSuccess; 
 			TapjoyUnity.TJPlacement.OnRequestFailure -= HandlePlacementRequestFailure; 
 			TapjoyUnity.TJPlacement.OnContentReady -= HandlePlacementContentReady; 
 			TapjoyUnity.TJPlacement.OnContentShow -= HandlePlacementContentShow; 
 			TapjoyUnity.TJPlacement.OnContentDismiss -= HandlePlacementContentDismiss; 
 			TapjoyUnity.TJPlacement.OnPurchaseRequest -= HandleOnPurchaseRequest; 
 			TapjoyUnity.TJPlacement.OnRewardRequest -= HandleOnRewardRequest; 
			
 			TapjoyUnity.Tapjoy.OnAwardCurrencyResponse -= HandleAwardCurrencyResponse; 
 			TapjoyUnity.Tapjoy.OnAwardCurrencyResponseFailure -= HandleAwardCurrencyResponseFailure; 
 			TapjoyUnity.Tapjoy.OnSpendCurrencyResponse -= HandleSpendCurrencyResponse; 
 			TapjoyUnity.Tapjoy.OnSpendCurrencyResponseFailure -= HandleSpendCurrencyResponseFailure; 
 			TapjoyUnity.Tapjoy.OnGetCurrencyBalanceResponse -= HandleGetCurrencyBalanceResponse; 
 			TapjoyUnity.Tapjoy.OnGetCurrencyBalanceResponseFailure -= HandleGetCurrencyBalanceResponseFailure; 
 			TapjoyUnity.Tapjoy.OnEarnedCurrency -= HandleEarnedCurrency; 
 			
 			// Video 
 			TapjoyUnity.Tapjoy.OnVideoStart -= HandleVideoStart; 
 			TapjoyUnity.Tapjoy.OnVideoError -= HandleVideoError; 
 			TapjoyUnity.Tapjoy.OnVideoComplete -= HandleVideoComplete;
		}

		public void CallBalance() {
			Print("[Tapjoy] CallBalance");
			IApplication.GetCurrentApp().RunOnUiThread(()=>{
#if (UNITY_ANDROID || UNITY_IPHONE)
				TapjoyUnity.Tapjoy.GetCurrencyBalance();
#endif
			}, true);
		}

		public bool ShowMovie() {
			Print("[Tapjoy] ShowMovie connect=" + TapjoyUnity.Tapjoy.IsConnected + ", moviePlacement=" + moviePlacement_);
			offerState_ = OfferState.Start;
			if(!TapjoyUnity.Tapjoy.IsConnected || moviePlacement_ == null) {
				offerState_ = OfferState.Failed;
				return false;
			}
#if (UNITY_ANDROID || UNITY_IPHONE)
			moviePlacement_.RequestContent();
#endif
			return true;
		}

		public bool ShowOffers() {
			Print("[Tapjoy] ShowOffers connect=" + TapjoyUnity.Tapjoy.IsConnected + ", offerwallPlacement=" + offerwallPlacement_);
			offerState_ = OfferState.Start;
			if(!TapjoyUnity.Tapjoy.IsConnected || offerwallPlacement_ == null) {
				offerState_ = OfferState.Failed;
				return false;
			}
#if (UNITY_ANDROID || UNITY_IPHONE)
			offerwallPlacement_.RequestContent();
#endif
			return true;
		}

		public OfferState GetOfferState() {
			return offerState_;
		}

		public int GetBalance() {
			return balance_;
		}

		public void AddBalance(int add) {
			balance_ += add;
			Print("[Tapjoy] AddBalance:" + balance_);
			PlayerPrefs.SetInt(PREFS_KEY, balance_);
			PlayerPrefs.Save();
		}

		public void SubBalance(int sub) {
			balance_ -= sub;
			if(balance_ <= 0) {
				balance_ = 0;
			}
			Print("[Tapjoy] SubBalance:" + balance_);
			PlayerPrefs.SetInt(PREFS_KEY, balance_);
			PlayerPrefs.Save();
		}

		protected void Print(string s) {
			if(log_) {
				Log.Info(s, null);
			}
		}

		#region Callback Handlers 

		protected virtual void HandlePlacementRequestSuccess (TapjoyUnity.TJPlacement placement) { 
			if (placement.IsContentAvailable ()) { 
				Print("[Tapjoy] Content available for " + placement.GetName ());
				if(placement.GetName() == offerwallName_) {
					contentIsReadyForPlacement_ = true;
					offerState_ = OfferState.Disp;
				} else if(placement.GetName() == movieName_) {
					contentIsReadyForPlacement_ = true;
					offerState_ = OfferState.Disp;
				} else if(placement.GetName() == "offerwall_unit") {
#if (UNITY_ANDROID || UNITY_IPHONE)
					placement.ShowContent();
#endif
				}
			} else {
				Print ("[Tapjoy] No content available for " + placement.GetName ());
				offerState_ = OfferState.Failed;
			}
		} 
 
		protected virtual void HandlePlacementRequestFailure (TapjoyUnity.TJPlacement placement, string error) { 
			Print ("[Tapjoy] HandlePlacementRequestFailure");
			Print ("[Tapjoy] Request for " + placement.GetName () + " has failed because: " + error);
			offerState_ = OfferState.Failed;
		} 
 
		protected virtual void HandlePlacementContentReady (TapjoyUnity.TJPlacement placement) { 
			Print ("[Tapjoy] HandlePlacementContentReady");
			if(placement.IsContentAvailable())
 				placement.ShowContent (); 
			else Print("[Tapjoy] no content");
		} 
 
		protected virtual void HandlePlacementContentShow (TapjoyUnity.TJPlacement placement) { 
			Print ("[Tapjoy] HandlePlacementContentShow");
		} 
 
		protected virtual void HandlePlacementContentDismiss (TapjoyUnity.TJPlacement placement) { 
			Print ("[Tapjoy] HandlePlacementContentDismiss");
			contentIsReadyForPlacement_ = false;
			offerState_ = OfferState.Finished;
			if(movieOnly_) {
				return;
			}
			CallBalance();
		} 
 
		// The default behavior for a purchase request is for the SDK to execute 
		// the action. If custom behavior is desired, the action should be 
		// handled by implementing TJPlacement.OnPurchaseRequest. If you are implementing 
		// this callback, it is your responsibility to process the purchase
		// (including present UI and send a receipt back to the app store). After the 
		// transaction completes successfully, trigger TJActionRequest.completed() from 
		// your implementation of this callback. 
		// 
		// As a noop, simply call request.Completed() in order to complete the transaction. 
		// 
		// For learn more: 
		// http://dev.tapjoy.com/mobile-developers/new-sdk-users/advanced-features/purchasing-dynamic-content/#built_in     
		protected virtual void HandleOnPurchaseRequest (TapjoyUnity.TJPlacement placement, TapjoyUnity.TJActionRequest request, string productId) { 
			Print ("[Tapjoy] HandleOnPurchaseRequest");
 
			// Process the purchase here. 
			// Upon completion, call request.Completed() or request.Failed(). 
			request.Completed (); 
		} 
 
		// The default behavior for a reward request is for the SDK to execute 
		// the action. If custom behavior is desired, the action should be 
		// handled by implementing TJPlacement.OnRewardRequest. If you implement 
		// this callback, it is your responsbility to deliver the content to the 
		// user. Once you have done so, trigger TJActionRequest.completed() from 
		// your implementation of this callback. 
		// 
		// As a noop, simply call request.Completed() in order to complete the transaction. 
		// 
		// For learn more: 
		// http://dev.tapjoy.com/mobile-developers/new-sdk-users/advanced-features/purchasing-dynamic-content/#built_in 
		protected virtual void HandleOnRewardRequest (TapjoyUnity.TJPlacement placement, TapjoyUnity.TJActionRequest request, string itemId, int quantity) { 
			Print ("[Tapjoy] HandleOnRewardRequest");
			// Process the reward here. 
			// Upon completion, call request.Completed() or request.Failed(). 
			request.Completed (); 
		} 
 
		protected virtual void HandleAwardCurrencyResponse (string currencyName, int balance) { 
			Print ("[Tapjoy] HandleAwardCurrencySucceeded: currencyName: " + currencyName + ", balance: " + balance);
		} 
 
		protected virtual void HandleAwardCurrencyResponseFailure (string error) { 
			Print ("[Tapjoy] HandleAwardCurrencyResponseFailure: " + error);
		} 
		
		protected virtual void HandleGetCurrencyBalanceResponse (string currencyName, int balance) { 
			Print ("[Tapjoy] HandleGetCurrencyBalanceResponse: currencyName: " + currencyName + ", balance: " + balance);
			AddBalance(balance);
			TapjoyUnity.Tapjoy.SpendCurrency(balance);
		} 
 
		protected virtual void HandleGetCurrencyBalanceResponseFailure (string error) { 
			Print ("[Tapjoy] HandleGetCurrencyBalanceResponseFailure: " + error);
		} 

		protected virtual void HandleSpendCurrencyResponse (string currencyName, int balance) { 
			Print ("[Tapjoy] HandleSpendCurrencyResponse: currencyName: " + currencyName + ", balance: " + balance);
		} 
 
		protected virtual void HandleSpendCurrencyResponseFailure (string error) { 
			Print ("[Tapjoy] HandleSpendCurrencyResponseFailure: " + error);
		} 
 
		protected virtual void HandleEarnedCurrency (string currencyName, int amount) { 
			Print ("[Tapjoy] HandleEarnedCurrency: currencyName: " + currencyName + ", amount: " + amount);
			#if (UNITY_IOS || UNITY_ANDROID)
			TapjoyUnity.Tapjoy.ShowDefaultEarnedCurrencyAlert ();
			#endif
		} 
		
		protected virtual void HandleVideoStart () { 
			Print ("[Tapjoy] HandleVideoStarted");
		} 
 
 		protected virtual void HandleVideoError (string status) {
 			Print ("[Tapjoy] HandleVideoError, status: " + status);
		} 
 
		protected virtual void HandleVideoComplete () { 
			Print ("[Tapjoy] HandleVideoComplete");
		}

		protected virtual void HandleOnConnectSuccess() {
			Print("[Tapjoy] HandleOnConnectSuccess");
			Init();
		}

		protected virtual void HandleOnConnectFailure() {
			Print("[Tapjoy] HandleOnConnectFailure");
		}

		#endregion
	}
}
