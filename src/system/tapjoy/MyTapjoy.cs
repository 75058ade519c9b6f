/*
 * Sets up the shared Tapjoy wrapper with its key and placement names, and handles a currency
 * balance report. The balance is added to saved system slot 26, the save is attempted with errors
 * ignored, and then the same amount is spent through Tapjoy.
 */
using System;
using main;
using bririlin.unity.util;

namespace system.tapjoy
{
	public class MyTapjoy : system.tapjoy.ui.Tapjoy
	{
		private const string SDK_KEY = "YOUR_TAPJOY_SDK_KEY";
		private const string OFFEREALL_NAME = "GetFreeTicket";
		private const string MOVIEAD_NAME = "PlayAd";
		
		public MyTapjoy() : base( SDK_KEY, OFFEREALL_NAME, MOVIEAD_NAME, true )
		{
		}
		
		public static new MyTapjoy GetInstance()
		{
			if ( instance_ == null ) {
				instance_ = new MyTapjoy();
			}
			return (MyTapjoy)instance_;
		}
		
		protected new void HandleGetCurrencyBalanceResponse( string currencyName, int balance )
		{
			AppData apdat = AppData.GetInstance();

			apdat.sysSave_.ints[ 26 ] += balance;
			
			try {
				apdat.SaveSystem();
			} catch ( System.Exception ) {
			}
			TapjoyUnity.Tapjoy.SpendCurrency( balance );
		}
	}
}
