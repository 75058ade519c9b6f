/*
 * Shows a banner strip that is filled black while visible and swaps in a random image from
 * banner.dat, giving way to an AdMob view. Draw first checks Visible. It starts the ad view after
 * 10 seconds on screen, and while no ad has started it reloads when no image is held or the
 * current one is over 20 seconds old. Leaving view calls Unload. Load records its pick in current_
 * and currentBeginTime_, and Unload resets both.
 */
using System;
using form;
using main;
using bririlin.common.cfg;
using bririlin.unity.form;
using bririlin.unity.surface;
using bririlin.unity.ui;
using bririlin.unity.util;
using surface;
using java.util;
using java.lang;
using Exception = System.Exception;
using Math = java.lang.JMath;
using JS = java.lang.JSystem;
using JThread = java.lang.JThread;
using bririlin.unity.io;

namespace system.surface
{
	public class GameBanner : SurfaceBase
	{
		/// <summary>
		/// current_ holds an index into this table. Index 0 is the only one eligible while no image
		/// is held.
		/// </summary>
		internal static string[] FILENAMES = { "friend_banner_00.png", "ad_off_banner_00.png", "park_banner_00.png", "park_banner_01.png", "park_banner_02.png", "park_banner_03.png", "park_banner_04.png" };
		
		internal static GameBanner instance_;
		internal IApplication app_;
		internal Canvas canvas_;
		internal TouchEffectManager effMan_;
		
		internal static Image image_;
		internal int current_;
		internal long currentBeginTime_;
		internal long showBeginTime_;
		
		internal JRandom random_;
		internal bool useAdmob_;
		
		internal string friendBanner_;
		
		GameBanner()
		{
			app_ = IApplication.GetCurrentApp();
			canvas_ = Canvas.GetInstance();
			effMan_ = TouchEffectManager.GetInstance();
			random_ = new JRandom();
			current_ = -1;
			showBeginTime_ = JS.CurrentTimeMillis();
			useAdmob_ = true;
		}
		
		public static GameBanner GetInstance()
		{
			if ( instance_ == null ) {
				instance_ = new GameBanner();
			}
			return instance_;
		}
		
		public override bool IsGameSurface()
		{
			return false;
		}
		
		protected override void OnTouchEvent(TouchEvent evt)
		{
			TouchComponent component = evt.component;
			int type = evt.type;
			
			switch ( type ) {
			// For type 5, value 0 builds the friend message, value 1 does nothing, and any other
			// value opens the site URL.
			case 5:
				if ( component.value == 0 ) {
					string msg = friendBanner_ + "\nhttp://game-portal.example/friend/?gm=" + Config.PID + "&dl=store\n\n";
					IApplication app = IApplication.GetCurrentApp();
				} else if ( component.value != 1 ) {
					Canvas.OpenBrowser( Config.URL_SITE );
				}
				break;
			default:
				break;
			}
		}
		
		public override void Draw( Graphics g )
		{
			bririlin.unity.surface.SurfaceManagerBase sMan = canvas_.GetSurfaceManager();
			if ( sMan != null && sMan.IsRotating() ) return;
			
			if ( Visible() ) {
				bririlin.unity.ad.AdMobView adView = canvas_.GetAdMobView();
				if ( useAdmob_ && adView != null && !adView.IsStart() &&  JS.CurrentTimeMillis() - showBeginTime_ >= 10000 ) {
					adView.Start();
				}
				
				// Images cycle only while no ad view has started, so once an ad runs the last
				// image stays.
				if ( adView == null || !adView.IsStart() ) {
					if ( image_ == null || JS.CurrentTimeMillis() - currentBeginTime_ > 20000 ) {
						Load();
					}
				}

				g.SetColor( 0, 0, 0 );
				g.FillRect( GetX(), GetY(), GetWidth(), GetHeight() );
			} else {
				Unload();
			}
		}
		
		public override void RotateClear()
		{
		}
		
		internal void Load()
		{
			JarInflater jarFile = null;
			try {
				jarFile = new JarInflater( Storage.Read( 3, false, "banner.dat" ) );
				
				friendBanner_ = JString.New( jarFile.GetData( "friend_banner.txt" ) );
				
				Vector ints = new Vector();
				for ( int i = 0; i < FILENAMES.Length; i++ ) {
					// とりあえずFriend固定
					if ( image_ == null && i != 0 ) continue;
					// Skipping the current index makes a reload switch to another image. If no
					// other image qualifies, no image is shown after Unload.
					if ( i == current_ ) continue;
					
					// A size of -1 means the entry is missing, so absent files are never picked.
					if ( jarFile.GetSize( FILENAMES[i] ) == -1 ) continue;
					
					if ( i == 1 ) {
						bool adKiller = true;
						AppData apDat = AppData.GetInstance();
						FormManager fMan = FormManager.GetInstance();
						// Index 1 is eligible only when neither the boot form nor the title form
						// is open.
						for ( int j = 0; j < fMan.GetFormsNum(); j++ ) {
							FormBase form = fMan.GetForm( j );
							if ( form == apDat.frmBoot_ || form == apDat.frmTitle_ ) {
								adKiller = false;
							}
						}
						
						if ( !adKiller ) continue;
					}
					
					ints.AddElement( new JInteger( i ) );
				}
				
				Unload();
				
				if ( ints.Size() > 0 ) {
					// NextInt can be negative, so Abs keeps the remainder in range. For example,
					// -7 % 3 is -1, which gives index 1.
					int index = Math.Abs(random_.NextInt() % ints.Size());
					current_ = ((JInteger)ints.ElementAt( index )).IntValue();
					image_ = Image.Load( jarFile.GetData( FILENAMES[ current_ ] ) );
					currentBeginTime_ = JS.CurrentTimeMillis();
				}
			} catch ( Exception ) {
				Unload();
			} finally {
				if ( jarFile != null ) {
					jarFile.Close();
				}
				jarFile = null;
			}
		}
		
		internal void Unload()
		{
			if ( image_ != null ) {
				image_.Dispose();
			}
			image_ = null;
			current_ = -1;
		}
		
		internal bool Visible()
		{
			// Hidden once the top edge is at or below the app height, or once an ad view has
			// loaded.
			if ( app_.GetHeight() <= GetY() ) return false;
			
			bririlin.unity.ad.AdMobView adView = canvas_.GetAdMobView();
			if ( adView != null && adView.IsLoad() ) return false;
			
			return true;
		}
	}
}
