/*
 * Draws the on-screen control pad in the bands around the game view and turns touches on it into
 * key events for the shared Canvas. Each frame, Draw paints background strips into the space above
 * and below the game view. For the current mode (full, plain or overlap) it then calls AddTouch
 * for each visible button, which draws the button and registers a touch rectangle carrying the
 * button's key value. OnTouchEvent later receives touches on those rectangles and either forwards
 * them as key down, key up or click, or changes pad state such as mode, option page, layout or
 * hide. All art comes from the static images_, which Load must fill before the first Draw, and is
 * addressed through the TEXTURES table.
 */
using bririlin.common.cfg;
using bririlin.unity;
using bririlin.unity.ad;
using bririlin.unity.native;
using bririlin.unity.ui;
using bririlin.unity.util;

using System;
using java.lang;

using java.util;
using java.io;
using bririlin.common.cfg;
using bririlin.unity.ui;
using bririlin.unity.util;
using main;
using surface;

namespace surface
{
	/// <summary>
	/// Singleton pad surface, obtained through GetInstance; it is not a game surface. Its layout is
	/// expressed in units that are scaled to screen pixels by the ratio set in the constructor.
	/// </summary>
	public class GamePad : bririlin.unity.surface.SurfaceBase
	{
		
		// Surface内で使われる定数.
		internal const int TEX_BG_SHOW           = 0;
		internal const int TEX_BG_HIDE1          = 1;
		internal const int TEX_BG_HIDE2_TOP      = 2;
		internal const int TEX_BG_HIDE2_BOTTOM   = 3;
		internal const int TEX_BUTTON            = 4;
		internal const int TEX_BUTTON_L          = 5;
		internal const int TEX_BUTTON_H          = 6;
		internal const int TEX_SBUTTON           = 7;
		internal const int TEX_SBUTTON_L         = 8;
		internal const int TEX_SBUTTON_H         = 9;
		internal const int TEX_UP_L              = 10;
		internal const int TEX_DOWN_L            = 11;
		internal const int TEX_LEFT_L            = 12;
		internal const int TEX_RIGHT_L           = 13;
		internal const int TEX_SELECT_L          = 14;
		internal const int TEX_BRIRILIN1            = 15;
		internal const int TEX_BRIRILIN2            = 16;
		internal const int TEX_COPYLIGHT         = 17;
		internal const int TEX_COPYLIGHT_EN      = 18;
		internal const int TEX_PAD_ON            = 19;
		internal const int TEX_PAD_OFF           = 20;
		internal const int TEX_SOFT1_FRAME       = 21;
		internal const int TEX_SOFT2_FRAME       = 22;
		internal const int TEX_AM                = 23;
		internal const int TEX_PM                = 24;
		internal const int TEX_0                 = 25;
		internal const int TEX_1                 = 26;
		internal const int TEX_2                 = 27;
		internal const int TEX_3                 = 28;
		internal const int TEX_4                 = 29;
		internal const int TEX_5                 = 30;
		internal const int TEX_6                 = 31;
		internal const int TEX_7                 = 32;
		internal const int TEX_8                 = 33;
		internal const int TEX_9                 = 34;
		internal const int TEX_COLON             = 35;
		internal const int TEX_BATTERY0          = 36;
		internal const int TEX_BATTERY1          = 37;
		internal const int TEX_BATTERY2          = 38;
		internal const int TEX_BATTERY3          = 39;
		internal const int TEX_BATTERY4          = 40;
		internal const int TEX_BATTERY5          = 41;
		internal const int TEX_BATTERY6          = 42;
		internal const int TEX_BATTERY7          = 43;
		internal const int TEX_BATTERY8          = 44;
		internal const int TEX_BATTERY9          = 45;
		internal const int TEX_BATTERY10         = 46;
		internal const int TEX_BATTERY11         = 47;
		internal const int TEX_BATTERY12         = 48;
		internal const int TEX_BATTERY13         = 49;
		internal const int TEX_BATTERY_CHARGE    = 50;
		
		/// <summary>
		/// Column indexes into a TEXTURES row: image slot, draw offset x/y, source origin u/v in
		/// reference-width pixels, and width/height.
		/// </summary>
		internal const int T_IMG = 0;
		internal const int T_X   = 1;
		internal const int T_Y   = 2;
		internal const int T_U   = 3;
		internal const int T_V   = 4;
		internal const int T_W   = 5;
		internal const int T_H   = 6;
		
		internal const int ID_SOFT1    =  0;
		internal const int ID_SOFT2    =  1;
		internal const int ID_SOFT3    =  2;
		internal const int ID_SOFT4    =  3;
		internal const int ID_SOFTM    =  4;
		internal const int ID_WEB      =  5;
		internal const int ID_UP       =  6;
		internal const int ID_DOWN     =  7;
		internal const int ID_LEFT     =  8;
		internal const int ID_RIGHT    =  9;
		internal const int ID_SELECT   = 10;
		internal const int ID_DEBUG    = 11;
		internal const int ID_SKIP     = 12;
		internal const int ID_DIALOG   = 13;
		internal const int ID_HITTEST  = 14;
		internal const int ID_SLOW     = 15;
		internal const int ID_OPTION   = 16;
		internal const int ID_LAYOUT   = 17;
		internal const int ID_PAUSE    = 18;
		internal const int ID_CAPTCHA  = 19;
		internal const int ID_HIDE     = 20;
		internal const int ID_PAD_ON   = 21;
		internal const int ID_PAD_OFF  = 22;
		
		/// <summary>
		/// Column indexes into a COMPONENTS row: margins added to the touch rectangle on each side
		/// (negative values shrink it), the normal texture, the texture drawn while first touched,
		/// and the texture drawn when the button is disabled (-1 means none).
		/// </summary>
		internal const int C_L    = 0;
		internal const int C_R    = 1;
		internal const int C_T    = 2;
		internal const int C_B    = 3;
		internal const int C_TEX  = 4;
		internal const int C_TEX_ON  = 5;
		internal const int C_TEX_HIDE  = 6;
		
		/// <summary>
		/// MODE_FULL draws the full pad with cursor keys, MODE_PLAIN draws only a row of soft keys,
		/// and MODE_OVERLAP places soft-key frames at the screen's bottom corners.
		/// </summary>
		public const int MODE_FULL      = 0;
		public const int MODE_PLAIN     = 1;
		public const int MODE_OVERLAP   = 2;
		
		// 端末ごとに異なる数値はこの数値を基準に伸縮.
		public const int SOFT_W   = 82;
		
		
		
		// インスタンス
		internal static GamePad instance_;
		
		// 端末情報
		internal IApplication app_;
		internal Canvas canvas_;
		
		// 描画
		internal bririlin.unity.ui.Font font_;
		
		// タッチ2
		internal TouchEffectManager effMan_;
		
		// 状態
		internal bool visibleTouchRange_ = false;
		/// <summary>
		/// Number of debug option pages; ID_OPTION cycles optionPage_ modulo this value.
		/// </summary>
		internal int optionPageMax_ = 2;
		/// <summary>
		/// Time of the last type 0 touch on ID_WEB; 0 means no hold is being timed.
		/// </summary>
		internal long webTouchBegin_ = 0;
		/// <summary>
		/// Toggled by holding the pad button in debug builds; while true, the debug button row is
		/// neither drawn nor registered.
		/// </summary>
		internal bool hideDebugButton_ = false;
		/// <summary>
		/// Time of the last type 0 touch on the pad on/off button, used to detect a hold longer
		/// than one second; 0 means not timing.
		/// </summary>
		internal long padTouchBegin_ = 0;
		internal int optionPage_ = 0;
		internal int layoutMode_ = 0;
		/// <summary>
		/// When true, plain mode registers only a single full-width ID_HIDE area in place of the
		/// debug row.
		/// </summary>
		internal bool hide_ = false;
		internal long historyTouchBegin_ = 0;
		internal int mode_;
		public static bool versionVisible_ = true;
		/// <summary>
		/// Cleared after the first Draw, so the splash ad call runs once per instance.
		/// </summary>
		private bool isADSplash = true;
		
		public static int SIZE_FULL = 160;
		public static int SIZE_PLAIN = 65;
		public static int SIZE_PLAIN_MIN = 40;
		
		// 画像
		internal static Image[]    images_;
		/// <summary>
		/// Image files loaded by Load. Their index in this array is the image slot stored in column
		/// T_IMG of TEXTURES.
		/// </summary>
		internal static readonly String[] FILENAMES = {
			"keypad01.png",
			"keypad02.png",
			"battery.png",
		};
		/// <summary>
		/// Reference width for each image slot. Draw code divides an image's actual width by this
		/// value to scale the u/v/w/h source rectangle, so the same table works with larger or
		/// smaller art.
		/// </summary>
		internal static readonly int[]   IMAGE_WIDTH = {
			512,
			512,
			128,
		};
		internal static readonly String[] WEB_NAMES = {
			"ｻｲﾄ",
			"site",
			"web",
		};
		
		/// <summary>
		/// Source rectangles for every TEX_ constant, indexed by that constant. The three
		/// small-button widths depend on Config.DEBUG, so debug builds use narrower small buttons.
		/// </summary>
		internal static readonly int[][] TEXTURES = {
			//  image x   y  u   v   w   h
			new int[] {  0, 0,  0,   0,   0, 320, 160 },	// TEX_BG_SHOW
			new int[] {  1, 0,  0,   0,   0, 320,  65 },	// TEX_BG_HIDE1
			new int[] {  1, 0,  0,   0,  67, 320,  50 },	// TEX_BG_HIDE2_TOP
			new int[] {  1, 0,  0,   0, 118, 320,  90 },	// TEX_BG_HIDE2_BOTTOM
			new int[] {  0, 0,  0,   1, 161, 73, 		37},	// TEX_BUTTON
			new int[] {  0,-5, -7,  75, 161, 81, 		47},	// TEX_BUTTON_L
			new int[] {  0,-1,  1, 237, 161, 73, 		34},	// TEX_BUTTON_H
			new int[] {  0, 0,  0,   0, 198, (!Config.DEBUG) ? 75 :   38, 20},	// TEX_SBUTTON
			new int[] {  0,-5, -2, 320, 230, (!Config.DEBUG) ?   82 : 41, 22},	// TEX_SBUTTON_L
			new int[] {  0,-1,  0, 237, 196, (!Config.DEBUG) ?   73 : 37, 17},	// TEX_SBUTTON_H
			new int[] {  0, 0,  0, 322,   1, 109, 57},	// TEX_UP_L
			new int[] {  0, 0,  0, 322,  59, 109, 57},	// TEX_DOWN_L
			new int[] {  0, 0,  0, 322, 117, 56, 109},	// TEX_LEFT_L
			new int[] {  0, 0,  0, 379, 117, 56, 109},	// TEX_RIGHT_L
			new int[] {  0, 0,  0, 157, 161, 78, 78},	// TEX_SELECT_L
			new int[] {  0, 0,  0, 432,  13, 21, 19},	// TEX_BRIRILIN1
			new int[] {  0, 0,  0, 454,  13, 20, 19},	// TEX_BRIRILIN2
			new int[] {  0, 0,  0, 432,   0, 52, 12},	// TEX_COPYLIGHT
			new int[] {  0, 0,  0, 432,  53, 52, 12},	// TEX_COPYLIGHT_EN
			new int[] {  0, 0,  0, 432,  65, 22, 12},	// TEX_PAD_ON
			new int[] {  0, 0,  0, 453,  65, 22, 12},	// TEX_PAD_OFF
			new int[] {  1,-1,  0, 320,   0, 85, 	46},	// TEX_SOFT1_FRAME
			new int[] {  1, 1,  0, 320,  46, 85, 	46},	// TEX_SOFT2_FRAME
			new int[] {  2, 0,  0, 106,  1, 10,  5},	// TEX_AM
			new int[] {  2, 0,  0, 106,  7, 10,  5},	// TEX_PM
			new int[] {  2, 0,  0,   2,  1,  8, 10},	// TEX_0
			new int[] {  2, 0,  0,  12,  1,  8, 10},	// TEX_1
			new int[] {  2, 0,  0,  22,  1,  8, 10},	// TEX_2
			new int[] {  2, 0,  0,  32,  1,  8, 10},	// TEX_3
			new int[] {  2, 0,  0,  42,  1,  8, 10},	// TEX_4
			new int[] {  2, 0,  0,  52,  1,  8, 10},	// TEX_5
			new int[] {  2, 0,  0,  62,  1,  8, 10},	// TEX_6
			new int[] {  2, 0,  0,  72,  1,  8, 10},	// TEX_7
			new int[] {  2, 0,  0, 82,  1,  8, 10},	// TEX_8                                                       
			new int[] {  2, 0,  0,  92,  1,  8, 10},	// TEX_9
			new int[] {  2, 0,  0, 102,  1,  3, 10},	// TEX_COLON
			new int[] {  2, 0,  0,   0, 15, 21, 11},	// TEX_BATTERY0
			new int[] {  2, 0,  0,  21, 15, 21, 11},	// TEX_BATTERY1
			new int[] {  2, 0,  0,  42, 15, 21, 11},	// TEX_BATTERY2
			new int[] {  2, 0,  0,  63, 15, 21, 11},	// TEX_BATTERY3
			new int[] {  2, 0,  0,  84, 15, 21, 11},	// TEX_BATTERY4
			new int[] {  2, 0,  0,   0, 27, 21, 11},	// TEX_BATTERY5
			new int[] {  2, 0,  0,  21, 27, 21, 11},	// TEX_BATTERY6 
			new int[] {  2, 0,  0,  42, 27, 21, 11},	// TEX_BATTERY7
			new int[] {  2, 0,  0,  63, 27, 21, 11},	// TEX_BATTERY8
			new int[] {  2, 0,  0,  84, 27, 21, 11},	// TEX_BATTERY9
			new int[] {  2, 0,  0,   0, 39, 21, 11},	// TEX_BATTERY10
			new int[] {  2, 0,  0,  21, 39, 21, 11},	// TEX_BATTERY11
			new int[] {  2, 0,  0,  42, 39, 21, 11},	// TEX_BATTERY12
			new int[] {  2, 0,  0,  63, 39, 21, 11},	// TEX_BATTERY13
			new int[] {  2, 0,  0,  84, 39, 21, 11},	// TEX_BATTERY_CHARGE
		};
		
		/// <summary>
		/// Touch and texture layout for every ID_ constant, indexed by that constant. The
		/// constructor may overwrite entries, and because the table is static those changes are
		/// shared.
		/// </summary>
		internal static readonly int[][] COMPONENTS = {
			// left right top  bottom  texture  onTexture
			new int[] {  10, -7,  10,  10, TEX_BUTTON,  TEX_BUTTON_L,  TEX_BUTTON_H},	// ID_SOFT1
			new int[] {  -6, 10,  10,  10, TEX_BUTTON,  TEX_BUTTON_L,  TEX_BUTTON_H},	// ID_SOFT2
			new int[] {  10, -7,  10,  10, TEX_BUTTON,  TEX_BUTTON_L,  TEX_BUTTON_H},	// ID_SOFT3
			new int[] {  -6, 10,  10,  10, TEX_BUTTON,  TEX_BUTTON_L,  TEX_BUTTON_H},	// ID_SOFT4
			new int[] {  10, 10,  10,  10, TEX_BUTTON,  TEX_BUTTON_L,  TEX_BUTTON_H},	// ID_SOFTM
			new int[] {  10, -7,  10,  10, TEX_BUTTON,  TEX_BUTTON_L,  TEX_BUTTON_H},	// ID_WEB
			new int[] {   25,  29,   0,  -9,  TEX_UP_L,  TEX_UP_L,  -1},	// ID_UP
			new int[] {   27,   27,  -5,  20,  TEX_DOWN_L,  TEX_DOWN_L,  -1},	// ID_DOWN
			new int[] {   30,  -8,  27,   27,  TEX_LEFT_L,  TEX_LEFT_L,  -1},	// ID_LEFT
			new int[] {  -7,   30,  25,   26,  TEX_RIGHT_L,  TEX_RIGHT_L,  -1},	// ID_RIGHT
			new int[] { -16, -15, -16, -15,  TEX_SELECT_L,  14,  -1},	// ID_SELECT 
			new int[] {  1,  1,  0,  0,  TEX_SBUTTON,  TEX_SBUTTON_L,  TEX_SBUTTON_H},	// ID_DEBUG
			new int[] {  1,  1,  0,  0,  TEX_SBUTTON,  TEX_SBUTTON_L,  TEX_SBUTTON_H},	// ID_SKIP
			new int[] {  1,  1,  0,  0,  TEX_SBUTTON,  TEX_SBUTTON_L,  TEX_SBUTTON_H},	// ID_DIALOG
			new int[] {  1,  1,  0,  0,  TEX_SBUTTON,  TEX_SBUTTON_L,  TEX_SBUTTON_H},	// ID_HITTEST
			new int[] {  1,  1,  0,  0,  TEX_SBUTTON,  TEX_SBUTTON_L,  TEX_SBUTTON_H},	// ID_SLOW
			new int[] {  1,  1,  0,  0,  TEX_SBUTTON,  TEX_SBUTTON_L,  TEX_SBUTTON_H},	// ID_OPTION
			new int[] {  1,  1,  0,  0,  TEX_SBUTTON,  TEX_SBUTTON_L,  TEX_SBUTTON_H},	// ID_LAYOUT
			new int[] {  1,  1,  0,  0,  TEX_SBUTTON,  TEX_SBUTTON_L,  TEX_SBUTTON_H},	// ID_PAUSE
			new int[] {  1,  1,  0,  0,  TEX_SBUTTON,  TEX_SBUTTON_L,  TEX_SBUTTON_H},	// ID_CAPTCHA
			new int[] {  1,  1,  0,  0,  TEX_SBUTTON,  TEX_SBUTTON_L,  TEX_SBUTTON_H},	// ID_HIDE
			new int[] {  1,  1,  0,  0,  TEX_SBUTTON,  TEX_SBUTTON_L,  TEX_SBUTTON_H},	// ID_PAD_ON
			new int[] {  1,  1,  0,  0,  TEX_SBUTTON,  TEX_SBUTTON_L,  TEX_SBUTTON_H},	// ID_PAD_OFF
		};
		
		/// <summary>
		/// Private because GetInstance creates the single instance.
		/// </summary>
		private GamePad() : base()
		{
			app_    = IApplication.GetCurrentApp();
			canvas_ = Canvas.GetInstance();
			effMan_ = TouchEffectManager.GetInstance();
			
			// Derives the pad's scale ratio from the app ratio, treating it as a percentage of a
			// 240-wide layout mapped onto 320. For example, an app ratio of 200 gives w = 480 and
			// a pad ratio of 480*100/320 = 150.
			float s = app_.GetScaleRatio(true);
			float w = 240*s/100f;
			float h = 320;
			
			SetScaleRatio(w*100/h);
			
			font_  = new bririlin.unity.ui.Font();
			font_.SetSize(14, true);
			
			mode_ = MODE_PLAIN;
				
			
			
			{
				// Only the first character of the release number is parsed, so "3..." selects the
				// branch below.
				String number = BririlinPlugin.GetReleaseNumber().SubstringJ(0,1);
				int parsed = JInteger.ParseInt(number);
				
				if (parsed == 3) {
					// Drops the outer touch margin of the left and right cursor keys for that
					// release.
					COMPONENTS[ID_LEFT][C_L] = 0;
					COMPONENTS[ID_RIGHT][C_R] = 0;
				}
			}
		}
		
		/// <summary>
		/// Reports whether the debug buttons are shown. This is always false in non-debug builds;
		/// otherwise it is false while the buttons are hidden or the form manager is capturing.
		/// </summary>
		public bool ShowDebug()
		{
			if (!Config.DEBUG) {
				return false;
			}
			form.FormManager fm = form.FormManager.GetInstance();
			return !hideDebugButton_ && !fm.IsCapturing();
		}
		
		/// <summary>
		/// Fills images_ from the archive. It must run before any Draw, because every draw helper
		/// reads images_[tex[0]] directly.
		/// </summary>
		public static void Load(bririlin.unity.util.JarInflater jar)
		{
			try {
				images_ = new Image[FILENAMES.Length];
				
				for (int i=0; i < images_.Length; ++i) {
					if (jar.GetSize(FILENAMES[i]) != -1)	// サイズが0以上のファイルはすべて読み込む.
					{
						images_[i] = Image.Load(jar.GetData(FILENAMES[i]), Image.Format.Default, Image.Filter.Default);
					}
				}
				// When the first image's width is not one of the listed widths, the reference
				// widths for slots 0 and 1 are replaced. This changes the u/v scaling ratio r that
				// every draw uses for those images.
				if ( images_[0].GetWidth() != 384 &&
				     images_[0].GetWidth() != 512 &&
				     images_[0].GetWidth() != 576 &&
				     images_[0].GetWidth() != 768 )
				{
					IMAGE_WIDTH[0] = 484;
					IMAGE_WIDTH[1] = 405;
				}
			}
			catch(Exception e) {
			}
		}
		
		// インスタンス取得.
		public static GamePad GetInstance()
		{
			// Lazily creates the single instance on first request.
			if (instance_ == null) {
				instance_ = new GamePad();
			}
			return instance_;
		}
		
		// 表示モードの取得.
		public int GetMode()
		{
			return mode_;
		}
		
		// 表示モードの設定.
		// モードは MODE_FULL, MODE_PLAIN の中から選択.
		public void SetMode(int mode)
		{
			mode_ = mode;
		}
		
		// interface SurfaceBase --
		
		// ゲーム画面？
		override public bool IsGameSurface()
		{
			return false;
		}
		
		// タッチ情報を追加
		void AddTouch(Graphics g, float x, float y, int id)
		{
			AddTouch(g, x, y, id, 0, true);
		}
		
		// タッチ情報を追加
		void AddTouch(Graphics g, float x, float y, int id, int value)
		{
			AddTouch(g, x, y, id, value, true);
		}
		
		// タッチ情報を追加
		void AddTouch(bririlin.unity.ui.Graphics g, float x, float y, int id, int value, bool enable)
		{
			// Draws one button at (x, y) relative to the graphics origin and registers its touch
			// rectangle. When g is null, drawing is skipped but the touch is still registered.
			int[] comp = COMPONENTS[id];
			int[] tex  = TEXTURES[comp[C_TEX]];
			int comTex = comp[C_TEX];
			int originX = 0;
			int originY = 0;
			
			try {
				// Converts (x, y) to absolute coordinates and zeroes the origin, so touch
				// rectangles are stored in absolute terms. The finally block restores the origin
				// even when drawing throws.
				if (g != null) {
					originX = g.GetOriginX();
					originY = g.GetOriginY();
					
					x += originX;
					y += originY;
					g.SetOrigin(0, 0);
				}
				
				// In the small side view, DrawSoftLabel draws and registers the soft keys itself;
				// a true result ends AddTouch here, with the origin still restored.
				if (g != null) {
					if (DrawSoftLabel(g, x, y, id, value, enable)) {
						// ソフトキーラベル位置に直接ボタンを描画するパターンはこちらへ.
						return;
					}
					
					// ソフトキーラベルを表示位置外に描画せずに表示位置に描画するパターン.
					switch (id)
					{
					case ID_UP:    case ID_DOWN: case ID_LEFT: case ID_RIGHT: case ID_SELECT:
						// 十字キー(カーソル)は常に描画.
						if (enable && CheckFirstTouch(id) && comp[C_TEX_ON] != -1) {
							DrawImage(g, x, y, comp[C_TEX_ON]);
						}
						break;
					default:
						if (enable) {
							DrawImage(g, x, y, comTex);
							if (CheckFirstTouch(id) && comp[C_TEX_ON] != -1) {
								DrawImage(g, x, y, comp[C_TEX_ON]);
							}
							
							// Chooses the label text by button id. ID_OPTION shows the page as
							// "current / max", for example "1 / 2" on page 0.
							String label = null;
							if (id == ID_SOFT1 || id == ID_WEB) {
								label = canvas_.GetSoftLabelL();
							}
							else if (id == ID_SOFT2) {
								label = canvas_.GetSoftLabelR();
							}
							else if (id == ID_SOFT3) {
								label = canvas_.GetSoftLabel(2);
							}
							else if (id == ID_SOFT4) {
								label = canvas_.GetSoftLabel(3);
							}
							else if (id == ID_DEBUG) {
								label = "debug";
							}
							else if (id == ID_SKIP) {
								label = "skip";
							}
							else if (id == ID_DIALOG) {
								label = "dialog";
							}
							else if (id == ID_HITTEST) {
								label = "hittest";
							}
							else if (id == ID_SLOW) {
								label = "slow";
							}
							else if (id == ID_OPTION) {
								// optionPage_ is zero-based, so 1 is added for display.
								label = (optionPage_+1) + " / " + optionPageMax_;
							}
							else if (id == ID_LAYOUT) {
								label = "layout";
							}
							else if (id == ID_PAUSE) {
								label = form.FormManager.GetInstance().IsPause() ? "play" : "pause";
							}
							else if (id == ID_CAPTCHA) {
								label = "captcha";
							} 
							else if (id == ID_HIDE) {
								label = "hide";
							} 
							else if (id == ID_SOFTM) {
								// ソフトキー左が空だったらセンターに割り当てられているSKを表示.
								label = canvas_.GetSoftLabel(2);
								if (label == null) {
									label = canvas_.GetSoftLabel(3);
								}
							}
			
							
							// The pad on/off buttons draw image 19 or 20 (TEX_PAD_ON /
							// TEX_PAD_OFF) beside the small button. The offset is 17 units larger
							// in non-debug builds, where small buttons are wider.
							if (id == ID_PAD_ON) {
								DrawImage(g, x + 10 + ((!Config.DEBUG) ? 17 : 0), y + 4, 19);
							}
							else if (id == ID_PAD_OFF) {
								DrawImage(g, x + 10 + ((!Config.DEBUG) ? 17 : 0), y + 4, 20 );
							}
							
							// ラベルの描画.
							if (label != null) {
								// Centres the label on the normal texture. For TEX_BUTTON (73 x
								// 37) this gives lx = x + 35.5 and ly = y + 17.5; the text box is
								// 60 wide starting at lx - 30.
								float lx = x + (tex[T_W] + tex[T_X])/2f - 1;
								float ly = y + (tex[T_H] + tex[T_Y])/2f - 1;
								
								if (id == ID_WEB) {
									bool lf = canvas_.IsLinearFilterEnable();
									canvas_.SetLinearFilterEnable(true);
									// Alternates between the two icon textures every 400 ms, based
									// on the clock.
									DrawImage(g, lx - 27, ly - 10, JSystem.CurrentTimeMillis() % 800 >= 400 ? 16 : 15);
									canvas_.SetLinearFilterEnable(lf);
									lx += 12;
								}
								
								// Small buttons use a size-8 font pushed for this label only and
								// popped after drawing.
								if (comp[C_TEX] == TEX_SBUTTON) {
									bririlin.unity.ui.Font smallFont = g.GetFont(null);
									smallFont.SetSize(8, true);
									g.PushFont(smallFont);
								}
								g.SetColor(0, 0, 0);
								g.DrawText(Language.TranslateSoftLabel(label), lx - 30, ly, 60, 34);
								if (comp[C_TEX] == TEX_SBUTTON) {
									g.PopFont();
								}
							}
						}
						else if (!(id == ID_SOFTM && mode_ == MODE_FULL)) {
							// Disabled buttons draw the hide texture if they have one. SOFT3,
							// SOFT4 and SOFTM draw it only when their canvas label exists at all
							// (it may be empty); SOFTM in full mode draws nothing.
							bool draw = !(comp[C_TEX_HIDE] == -1);
							if (draw) {
								if (id == ID_SOFT3) {
									draw = canvas_.GetSoftLabel(2) != null;
								} else if (id == ID_SOFT4) {
									draw = canvas_.GetSoftLabel(3) != null;
								} else if (id == ID_SOFTM) {
									draw = canvas_.GetSoftLabel(2) != null
									    || canvas_.GetSoftLabel(3) != null;
								}
							}
							if (draw) {
								DrawImage(g, x, y, comp[C_TEX_HIDE]);
							}
						}
						
						break;
					}
				}
				
				
				// Registers a touch rectangle only for enabled buttons that have a lit texture.
				// The rectangle is sized from the lit texture plus the COMPONENTS margins.
				if (enable && comp[C_TEX_ON] != -1) {
					tex = TEXTURES[comp[C_TEX_ON]];
					// For ID_SOFT1 with TEX_BUTTON_L (x -5, y -7, w 81, h 47) and margins
					// 10/-7/10/10: w = 81+10-7+5 = 89, h = 47+20+7 = 74, tx = x-15, ty = y-17.
					float w = tex[T_W] + comp[C_L] + comp[C_R] - tex[T_X];
					float h = tex[T_H] + comp[C_T] + comp[C_B] - tex[T_Y];
					float tx = x - comp[C_L] + tex[T_X];
					float ty = y - comp[C_T] + tex[T_Y];
					bririlin.unity.surface.TouchOption option = null;
					
					// Cursor keys and ID_DIALOG, and ID_SKIP only in full mode, get a TouchOption
					// created with 1; all other buttons use the default option.
					switch (id)
					{
					case ID_UP: case ID_DOWN: case ID_LEFT: case ID_RIGHT:
					case ID_DIALOG:
						option = bririlin.unity.surface.TouchOption.Create(1);
						break;
					case ID_SKIP:
						if (mode_ == MODE_FULL) {
							option = bririlin.unity.surface.TouchOption.Create(1);
						}
						break;
					default:
						break;
					}
					
					if (option == null) {
						option = bririlin.unity.surface.TouchOption.Create();
					}
					
					// Flag bit 2 is added in every mode except overlap.
					if (mode_ != MODE_OVERLAP) {
						option.Flag(option.flag | 2);
					}
					
					String soft2Label = canvas_.GetSoftLabelR();
					bririlin.unity.form.FormBase topForm = form.FormManager.GetInstance().GetTopForm();
					// In overlap mode, when the right label matches the fourth entry of
					// AppData.softLabels_ and the top form has id 4 or 3, the rectangle grows 10
					// to the left and 30 upward.
					if (mode_ == MODE_OVERLAP && id == ID_SOFT2 && soft2Label.Equals(AppData.softLabels_[3])) {	// ボタン2の文字=履歴
						if (topForm.GetId() == 4 || topForm.GetId() == 3) {	// キーボードフォーム
							tx -= 10;
							w  += 10;
							ty -= 30;
							h  += 30;
						}
					}
					// With the same label and top form id 5, the rectangle loses 30 units on its
					// left side.
					if (id == ID_SOFT2 && soft2Label.Equals(AppData.softLabels_[3]) && topForm.GetId() == 5) {	// ボタン2の文字=履歴
						tx += 30;
						w  -= 30;
					}
					// The paint position recorded on the component is the button's draw point;
					// OnTouchEvent uses it to place the press effect.
					bririlin.unity.surface.TouchComponent comp2 = AddTouchComponent(id, (int)tx, (int)ty, (int)w, (int)h, value, option);
					if (comp2 != null) {
						comp2.SetPaint((int)x, (int)y);
					}
				}
			} finally {
				// Restores the origin saved above, undoing the zeroing done for absolute
				// coordinates.
				if (g != null) {
					g.SetOrigin(
						originX,
						originY
					);
				}
			}
		}
		
		// タッチ処理
		override protected void OnTouchEvent(bririlin.unity.surface.TouchEvent evt)
		{
			// Dispatches a touch on a registered component by its id. Here comp.value is the key
			// value passed to AddTouch. Type 0 and type 13 can press a key, type 6 or 10 releases
			// it, and type 5 triggers clicks and toggles.
			bririlin.unity.surface.TouchComponent comp     = evt.component;
			form.FormManager fm = form.FormManager.GetInstance();
			int id = evt.component.id;
			int type = evt.type;
			switch (id) {
			// Cursor keys press on type 0 and release on type 6 or 10.
			case ID_UP: case ID_DOWN: case ID_LEFT: case ID_RIGHT:
				if(type == 0) {
					canvas_.KeyDown(comp.value, true);
				}
				if(type == 6 || type == 10) {
					canvas_.KeyUp(comp.value);
				}
				break;
			case ID_SKIP:
				// Besides type 0, a type 13 event presses again only if the key is not already
				// down and this button holds the first touch, so repeated type 13 events do not
				// stack presses.
				if(type == 0 || (type == 13 && !canvas_.CheckKeyState(comp.value) && CheckFirstTouch(id))) {
					canvas_.KeyDown(comp.value, true);
				}
				if(type == 6 || type == 10) {
					canvas_.KeyUp(comp.value);
				}
				break;
			case ID_DIALOG:
				if(type == 0 || (type == 13 && !canvas_.CheckKeyState(comp.value) && CheckFirstTouch(id))) {
					canvas_.KeyDown(comp.value, true);
				}
				if(type == 6 || type == 10) {
					canvas_.KeyUp(comp.value);
				}
				break;
			case ID_HITTEST:
				// Each type 5 event flips the display of touch ranges.
				if (type == 5) {
					visibleTouchRange_ = !visibleTouchRange_;
				}
				break;
			case ID_SLOW:
				if(type == 0 || (type == 13 && !canvas_.CheckKeyState(comp.value) && CheckFirstTouch(id))) {
					canvas_.KeyDown(comp.value, true);
				}
				if(type == 6 || type == 10) {
					canvas_.KeyUp(comp.value);
				}
				break;
			case ID_PAD_ON: case ID_PAD_OFF:
				// In debug builds (without Config.PTW), holding the pad button longer than 1000 ms
				// toggles the debug row and clears registered touch components; the break then
				// skips the type 5 mode switch below.
				if (Config.DEBUG && !Config.PTW) {
					if(type == 0) {
						padTouchBegin_ = JSystem.CurrentTimeMillis();
					}
					if(type == 13 && padTouchBegin_ > 0 && CheckFirstTouch(id) && (JSystem.CurrentTimeMillis() - padTouchBegin_ > 1000)) {
						padTouchBegin_ = 0;
						hideDebugButton_ = !hideDebugButton_;
						ClearTouchComponent();
						break;
					}
					if(type == 6) {
						padTouchBegin_ = 0;
					}
				}
				
				// Type 5 on ID_PAD_ON selects MODE_FULL and on ID_PAD_OFF selects MODE_PLAIN. The
				// choice is written to slot 12 of the system save, and a failing save is ignored.
				if (type == 5) {
					AppData mgr = AppData.GetInstance();
					int mode = (id == ID_PAD_ON) ? MODE_FULL : MODE_PLAIN;
					SetMode(mode);
					// Slot 12 of the saved system ints holds the pad mode.
					mgr.sysSave_.ints[12] = mode;
					try {
						mgr.SaveSystem();
					} catch(Exception e) {
					}
				}
				break;
			case ID_WEB:
				if(type == 5) {
					canvas_.KeyClick(comp.value);
				}
				bririlin.unity.form.FormBase form1 = fm.GetTopForm();
				if(type == 0) {
					webTouchBegin_ = JSystem.CurrentTimeMillis();
				}
				// Holding ID_WEB for more than 5000 ms while the top form has id 1 pushes an
				// SpForm; resetting the start time to 0 prevents pushing it twice during one hold.
				if(type == 13 && webTouchBegin_ > 0 && CheckFirstTouch(id) && form1.GetId()==1 && (JSystem.CurrentTimeMillis() - webTouchBegin_ > 5000)) {
					webTouchBegin_ = 0;
					fm.Push(new form.SpForm());
				}
				if(type == 6 || type == 10) {
					webTouchBegin_ = 0;
				}
				break;
			case ID_OPTION:
				if(type == 5) {
					// Cycles the debug option page: with optionPageMax_ 2 it goes 0 → 1 → 0.
					optionPage_ = (optionPage_+1) % optionPageMax_;
				}
				break;
			case ID_LAYOUT:
				if(type == 5) {
					// Toggles the layout mode between 0 and 1 and applies it at once.
					layoutMode_ = (layoutMode_+1) % 2;
					SetLayoutMode(layoutMode_);
				}
				break;
			case ID_PAUSE:
				if(type == 0) {
					// Pause toggles on type 0, and pending touch effects are cleared at the same
					// moment.
					fm.SetPause(!fm.IsPause());
					TouchEffectManager.GetInstance().Clear();
				}
				break;
			case ID_CAPTCHA:
				if(type == 5) {
					fm.Capture(GameView.GetInstance(), null, null, false, true);
				}
				break;
			case ID_HIDE:
				if(type == 5) {
					hide_ = !hide_;
				}
				break;
			case ID_SOFT1:
				if(type == 5) {
					canvas_.KeyClick(comp.value);
				}
				break;
				
			default:
				if (type == 5) {
					canvas_.KeyClick(comp.value);
				}
				break;
			}
			
			// ボタンName.pngを用いた演出.
			if (type == 5 && comp.paintX != int.MaxValue && COMPONENTS[id][C_TEX_ON] != -1 && id != ID_PAD_ON && id != ID_PAD_OFF) {
				int[] tex = TEXTURES[COMPONENTS[id][C_TEX_ON]];
				Image ti = images_[tex[0]];
				// Passes the effect its image, the display size (w, h) and the source rectangle
				// scaled by actual/reference width. For example, a 1024-wide slot 0 with reference
				// 512 doubles u, v, w and h.
				float r= ((float)ti.GetWidth()/IMAGE_WIDTH[tex[0]]);
				object[] args = { 
					images_[tex[0]], 
					new float[]{
						tex[T_W],    tex[T_H],
						tex[T_U] * r, tex[T_V] * r, 
						tex[T_W] * r, tex[T_H] * r
					},
				};
				
				float spRatio = GetSideViewRatio();
				// In the small side view, soft-key effects shrink their display size and offset by
				// the side ratio to match the scaled label art.
				if ( IsSoftLabelID(id) && 0 < spRatio ) {
					float[] print_param = (float[])args[1];
					print_param[0] *= spRatio;
					print_param[1] *= spRatio;
				}
				else {
					spRatio = 1f;
				}
				
				// 演出を入れる.
				effMan_.AddEffect(this, TouchEffect.ID_BUTTON, comp.paintX + tex[T_X] * spRatio, comp.paintY + tex[T_Y] * spRatio, comp, (object)args);
			}
		}
		
		// interface Object --
		override public void Draw(Graphics g)
		{
			// 起動画面広告送出
			if (isADSplash) {
				// The splash ad is requested once, on the first Draw.
				TalkingDataGA.DoCallAD("Splash");
				isADSplash = false;
			}
			
			bririlin.unity.surface.SurfaceBase view    = SurfaceManager.view_;
			form.FormManager fm = form.FormManager.GetInstance();
			bririlin.unity.ui.Font font  = g.GetFont(null);
			
			try {
				// フォントによるローカライズはしない仕様.
				bririlin.unity.ui.Font.PushLocalizeSetting(false);
				
				// Backgrounds are drawn at scale 100 in surface pixels; buttons are drawn after
				// switching to the pad's own scale ratio.
				g.SetRenderRect(GetX(), GetY(), GetWidth(), GetHeight());
				g.Scale(100);
				g.SetFont(font_);
				
				bool visibleWeb = false;
				bool visibleSPage = false;
				{
					// Matches the left soft label against WEB_NAMES to decide whether ID_WEB
					// replaces ID_SOFT1.
					String label = canvas_.GetSoftLabelL();
					int i;
					for (i = 0; i < WEB_NAMES.Length; i++) {
						if (WEB_NAMES[i].EqualsIgnoreCase(label)) {
							visibleSPage = true;
							break;
						}
					}
				}
				// Surface size in layout units. For example, a 480-pixel width at ratio 150 gives
				// w = 320.
				int w = (int)(GetWidth()*100/GetScaleRatio());
				int h = (int)(GetHeight()*100/GetScaleRatio());
				// wh is the pixel gap above the game view and bh the pixel gap below it; both come
				// from the gap between this surface and SurfaceManager.view_.
				int     wh = view.GetY() - GetY();
				int     bh = (GetY() + GetHeight()) - (view.GetY() + view.GetHeight());
				
				// 描画
				if (wh > 0) {
					// When the gap above is at least the texture height (50), the top strip is
					// stretched to fill it. Otherwise it is drawn at wh - 50, so its bottom edge
					// meets the game view and its top falls above the surface.
					int bY = TEXTURES[TEX_BG_HIDE2_TOP][T_H];
					if (bY <= wh) {
						DrawScaledImage(g, 0, 0, GetWidth(), wh, TEX_BG_HIDE2_TOP);
					}
					else{
						DrawScaledImage(g, 0, wh-bY, GetWidth(), bY, TEX_BG_HIDE2_TOP);
					}
				}
				
				// Full mode stretches the full background over the bottom gap, shifted up half a
				// pixel.
				if (mode_ == MODE_FULL) {
					DrawScaledImage(g, 0, GetHeight()- bh - 0.5f, GetWidth(), bh, TEX_BG_SHOW);
				} else if (mode_ == MODE_PLAIN && bh > 0 ) {
					// In plain mode, the bottom strip starts one pixel above the gap. It is
					// stretched when the gap is at least 90 tall; otherwise it keeps its 90-unit
					// height and extends past the surface bottom.
					int bY = TEXTURES[TEX_BG_HIDE2_BOTTOM][T_H];
					int y = GetHeight()-bh;
					if (bY <= bh) {
						DrawScaledImage(g, 0, y-1, GetWidth(), bh+1, TEX_BG_HIDE2_BOTTOM);
					}
					else{
						DrawScaledImage(g, 0, y-1, GetWidth(), bY+1, TEX_BG_HIDE2_BOTTOM);
					}
				}
				
				// From here on, wh and bh are converted to layout units so that button positions
				// share the units of w and h.
				g.Scale(GetScaleRatio());
				wh = (int)(wh*100/GetScaleRatio());
				bh = (int)(bh*100/GetScaleRatio());
				
				// タッチ情報を追加
				if (mode_ == MODE_FULL) {
					
					// The origin is moved to the top of the bottom band, so button y values are
					// measured from the band's top edge.
					g.SetOrigin(0, h-bh);
					AddTouch(g, 104, 0, ID_UP,     131072);
					AddTouch(g, 106, 107, ID_DOWN, 524288);
					AddTouch(g, 79, 27, ID_LEFT,	65536);
					AddTouch(g, 186, 25, ID_RIGHT,	262144);
					AddTouch(g, 121, 41, ID_SELECT,	1048576);
					
					// The debug buttons appear only in debug builds while they are not hidden and
					// no capture is running; ID_DIALOG and ID_HITTEST also require that Config.PTW
					// be off.
					if (Config.DEBUG && !hideDebugButton_ && !fm.IsCapturing()) {
						if (Config.DEBUG) 
							AddTouch(g, 5, 80, ID_DEBUG, 1);
						if (Config.DEBUG) 
							AddTouch(g, 243, 110, ID_SKIP, 16);
						if (!Config.PTW) 
						AddTouch(g, 243, 90, ID_DIALOG, 64);
						if (!Config.PTW) 
							AddTouch(g, 243, 64, ID_HITTEST);
					}
					
					if (visibleSPage) {
						AddTouch(g, 5, 7, ID_WEB, 2097152);
						AddTouch(g, 243, 7, ID_SOFT2, 4194304, !String.IsNullOrEmpty(canvas_.GetSoftLabelR()));
						
						if (Language.Japanese()) {
							DrawImage(g, 15, 48, TEX_COPYLIGHT);
						} else {
							DrawImage(g, 15, 48, TEX_COPYLIGHT_EN);
						}
					} else {
						AddTouch(g, 5, 7, ID_SOFT1, 2097152, !String.IsNullOrEmpty(canvas_.GetSoftLabelL()));
						AddTouch(g, 243, 7, ID_SOFT2, 4194304, !String.IsNullOrEmpty(canvas_.GetSoftLabelR()));
					}
					
					DrawWatch(g, 320, 143);
					DrawBattery(g, 292, 142);
					
					if (visibleWeb) {
						AddTouch(g, 5, (bh-28), ID_PAD_OFF);
					}
					
					DrawVersion(g);
				}
				
				// トリプル
				else if (mode_ == MODE_PLAIN) {
					g.SetOrigin(0, h-bh);
					
					// Soft keys sit 3 units higher in debug builds, leaving room for the debug row
					// below them.
					int y = !Config.DEBUG ? 7 : 4;
					
					if (visibleSPage) {
						AddTouch(g, 5, y, ID_WEB, 2097152);
						AddTouch(g, 243, y, ID_SOFT2, 4194304,
						         !String.IsNullOrEmpty(canvas_.GetSoftLabelR()));
						if (Language.Japanese()) {
							DrawImage(g, 15, 48, TEX_COPYLIGHT);
						} else {
							DrawImage(g, 15, 48, TEX_COPYLIGHT_EN);
						}
					} else {
						AddTouch(g, 5, y, ID_SOFT1, 2097152, 
						         !String.IsNullOrEmpty(canvas_.GetSoftLabelL()));
						AddTouch(g, 243, y, ID_SOFT2, 4194304,
						         !String.IsNullOrEmpty(canvas_.GetSoftLabelR()));
					}
					
					String label = canvas_.GetSoftLabel(2);
					String select = canvas_.GetSoftLabel(3);
					// With both extra labels present, SOFT3 and SOFT4 are centred on the second
					// and third of four equal slots. With w = 320, slot 1 spans 82..160, so
					// SOFT3's centre is 121 and it is drawn at 121 - 36.5.
					if (label != null && select != null) {
						// GetDivisionArea returns a shared buffer, so each result is used before
						// the next call overwrites it.
						float[] l = GetDivisionArea(5, w-5, 0, 1, 4);
						AddTouch(g, l[2]-TEXTURES[TEX_BUTTON][T_W]/2,
						         y, ID_SOFT3, 8388608, 
						         !String.IsNullOrEmpty(label));
						l = GetDivisionArea(5, w-5, 0, 2, 4);
						AddTouch(g, l[2]-TEXTURES[TEX_BUTTON][T_W]/2,
						         y, ID_SOFT4, 16777216, 
						         !String.IsNullOrEmpty(select));
					}
					else if (label != null || select != null) {
						if (label != null) {
							// With only one extra label present, a single ID_SOFTM is centred and
							// carries the key value of whichever label exists.
							AddTouch(g, w / 2 - TEXTURES[TEX_BUTTON][T_W]/2, y, 
							         ID_SOFTM, 8388608, 
							         !String.IsNullOrEmpty(label));
						} else if (select != null) {
							AddTouch(g, w / 2 - TEXTURES[TEX_BUTTON][T_W]/2, y, 
							         ID_SOFTM, 16777216, 
							         !String.IsNullOrEmpty(select));
						}
					}
					
					int cy = (bh-30);
					// hide_ replaces the whole debug row with one full-width, 35-tall ID_HIDE area
					// 30 units above the band's bottom, so a type 5 touch there brings the row
					// back.
					if (hide_) {
						AddTouchComponent(ID_HIDE, 0, g.GetOriginY()+cy, GetWidth(), 35, 0,null);
					} else if (visibleWeb && !Config.DEBUG) {
						float scH = Canvas.GetInstance().GetHeight() 
							- 240f * view.GetScaleRatio()/100f
							- (!Config.ADMOB_ENABLE ? 0 : AdMobView.GetAdHeight())
							;
						if (scH >= SIZE_FULL*GetScaleRatio()/100f) {
							AddTouch(g, 122, (bh-28), ID_PAD_ON);
						}
					} else {
						if (Config.DEBUG) {
							if (!hideDebugButton_ && !fm.IsCapturing()) {
								// Seven slots hold the debug buttons for the current option page;
								// -1 leaves a slot empty. Page 1 fills only slots 0, 1, 2, 4 and
								// 6.
								int[] skip = new int[7];
								for (int i = 0; i < skip.Length; ++i) {
									skip[i] = -1;
								}
								
								skip[0] = ID_OPTION;	// 常に表示.
								
								if (optionPage_ == 0) {
									skip[1] = ID_HITTEST;
									skip[2] = ID_LAYOUT;
									skip[3] = ID_DEBUG;
									skip[4] = ID_SKIP;
									
									skip[5] = ID_SLOW;
									skip[6] = ID_HIDE;
								}
								else if (optionPage_ == 1) {
									skip[1] = ID_CAPTCHA;
									skip[2] = ID_PAUSE;
									skip[4] = ID_SKIP;
									skip[6] = ID_PAD_ON;
								}
								
								// Each filled slot is placed in one of seven equal divisions
								// across w - 6. Slot 0 aligns left, slot 3 aligns right in its
								// division, and the others are centred.
								for (int i = 0; i < skip.Length; i++) {
									if (skip[i] == -1) {
										continue;
									}
									float[] area = GetDivisionArea(3, w-3, 0, i, 7);
									int id = skip[i];
									float x__ = area[2] - TEXTURES[TEX_SBUTTON][T_W]/2;
									
									if (i == 0) {
										x__ = area[0];
									} else if (i == 3) {
										x__ = (area[1] - TEXTURES[TEX_SBUTTON][T_W]);
									}
									
									// The row sits 21 units above the bottom of the band.
									int y__ = bh - 21;
									
									// ボタンごとに挙動を変更.
									int option = -1;
									// スローモーションは何回でもボタンオペレーションをやり直せるように.
									if ( id == ID_SLOW ) {
										option = 1024;
									}
									// スキップは直接操作用.
									if ( id == ID_SKIP ) {
										option = 16;
									}
									if ( id == ID_DEBUG ) {
										option = 1;
									}
									
									if ( option == -1 ) {
										AddTouch(g, x__, y__, id);
									} else {
										AddTouch(g, x__, y__, id, option);
									}
								}
							}
						}
					}
					
					DrawVersion(g);
				}
				
				// オーバーラップ
				else if (mode_ == MODE_OVERLAP) {
					// Overlap frames are anchored to the bottom corners: the left frame at x 0 and
					// the right frame 85 units from the right edge.
					int lx = 0;
					int rx = w - 85;
					int ty = h - 46;
					float spRatio = GetSideViewRatio();
					
					// In the small side view the frames are not drawn, because DrawSoftLabel draws
					// scaled labels instead.
					if ( spRatio <= 0 ) {
						DrawImage(g, lx, ty, TEX_SOFT1_FRAME);
						DrawImage(g, rx, ty, TEX_SOFT2_FRAME);
					}
					
					// Insets the button positions inside their frames.
					lx += 3;
					rx += 9;
					ty += 7;
					
					if (visibleSPage) {
						AddTouch(g, lx, ty, ID_WEB, 2097152);
						AddTouch(g, rx, ty, ID_SOFT2, 4194304,
						         !String.IsNullOrEmpty(canvas_.GetSoftLabelR()));
						if (Language.Japanese()) {
							DrawImage(g, lx + 10, ty - 20, TEX_COPYLIGHT);
						} else {
							DrawImage(g, lx + 10, ty - 20, TEX_COPYLIGHT_EN);
						}
					} else {
						AddTouch(g, lx, ty, ID_SOFT1, 2097152, 
						         !String.IsNullOrEmpty(canvas_.GetSoftLabelL()));
						AddTouch(g, rx, ty, ID_SOFT2, 4194304,
						         !String.IsNullOrEmpty(canvas_.GetSoftLabelR()));
					}
					
					if (Config.DEBUG) {
						AddTouch(g, rx, ty- 30, ID_SKIP, 16);
					}
					
					bririlin.unity.form.FormBase form1 = fm.GetTopForm();
					// The clock and battery are drawn only when the top form has id 4 and reports
					// IsMenu; the cast assumes that id 4 is a SubForm.
					if (form1.GetId()==4 && ((form.SubForm)form1).IsMenu()) {
						DrawWatch(g, w+2, ty-20+1);
						DrawBattery(g, w+2-28, ty-20);
					}
				}
				
			} catch(Exception e) {
			} finally {
				// Restores scale, render rect, localization setting and the caller's font, even
				// after an exception inside the drawing.
				g.Scale(100);
				g.ClearRenderRect();
				bririlin.unity.ui.Font.PopLocalizeSetting();
				g.SetFont(font);
			}
		}
		// --
		
		// オーバーラップ処理のモバイルへの適用は既存プロジェクトを壊すのでプチオーバーラップ処理を入れる
		public bool IsSmallSideView()
		{
			return 0 < GetSideViewRatio();
		}

		// オーバーラップ処理用.
		public float GetSideViewRatio()
		{
			GameView gView = GameView.GetInstance();
			// Width left for the game between two full soft-key columns, divided by 240. For
			// example, a game width of 300 gives (300 - 164)/240 ≈ 0.57.
			float spSize = (gView.GetGameWidth()-SOFT_W*2)/240f;
			
			// Only overlap mode with a factor below 0.9 counts as the small side view; in every
			// other case the result is 0.
			bool isSmallSP = GetMode() == MODE_OVERLAP && spSize < 0.9f;
			
			if ( isSmallSP ) {
				return spSize;
			}
			
			return 0;
		}
		
		// オーバーラップ処理用.
		public int GetSideSize()
		{
			// Side column width: SOFT_W (82) scaled by the side ratio when that ratio is positive,
			// for example 82 × 0.57 → 46.
			int size = SOFT_W;
			float spRatio = GetSideViewRatio();
			if ( 0 < spRatio ) {
				size = (int)(size * spRatio);
			}
			
			return size;
		}		
		
		/// <summary>
		/// Draws and registers a soft key scaled by the side ratio. It returns false when not in
		/// the small side view, or when the id is not a soft key with a label, so AddTouch draws it
		/// normally instead.
		/// </summary>
		bool DrawSoftLabel(bririlin.unity.ui.Graphics g, float x, float y, int id, int value, bool enable)
		{
			if ( !IsSmallSideView() ) {
				return false;
			}
			
			// A key left of the game width is treated as the left soft key; the right key is
			// shifted so that its scaled art keeps its right edge.
			bool isLSoft = x < GameView.GetInstance().GetGameWidth();
			int[] comp = COMPONENTS[id];
			int[] tex  = TEXTURES[comp[C_TEX]];
			int comTex = comp[C_TEX];
			
			String label = null;
			if (id == ID_SOFT1 || id == ID_WEB) {
				label = canvas_.GetSoftLabelL();
			}
			else if (id == ID_SOFT2) {
				label = canvas_.GetSoftLabelR();
			}
			else if (id == ID_SOFT3) {
				label = canvas_.GetSoftLabel(2);
			}
			else if (id == ID_SOFT4) {
				label = canvas_.GetSoftLabel(3);
			}
			// A null label falls back to normal drawing; an empty label is still drawn here.
			if (label == null) {
				return false;
			}
			
			{
				// ボタン反映位置とソフトキーラベルボタンの左上は一致する.
				float comX = x;
				float comY = y;
				
				// ソフトキーラベルのスケーリング.
				float sprto = GetSideViewRatio();
				// Scaled texture size. For TEX_BUTTON at ratio 0.5, 73 × 37 becomes 36 × 18, so
				// the right key moves 37 units right and both keys move 19 units down, staying
				// anchored to the bottom.
				int tXMax = (int)(tex[T_W]*sprto);
				int tYMax = (int)(tex[T_H]*sprto);
				
				// 座標補正.
				if (!isLSoft) {
					// Keeps the scaled right-hand button flush with its unscaled right edge.
					x += tex[T_W] - tXMax;
				}
				// Both keys are bottom-aligned after scaling.
				y += tex[T_H] - tYMax;
				
				// A disabled key shows only its hide texture, if it has one, and registers no
				// touch.
				if (!enable && comp[C_TEX_HIDE] != -1) {
					DrawSoftLabelImage(g, x, y, comp[C_TEX_HIDE]);
					return true;
				}
				
				DrawSoftLabelImage(g, x, y, comTex);
				// The lit texture is anchored from the original point (comX, comY) using its own
				// size, because its dimensions differ from the normal texture.
				if (CheckFirstTouch(id) && comp[C_TEX_ON] != -1) {
					
					int[] comTEXT_ = TEXTURES[comp[C_TEX_ON]];
					int wMax = (int)(comTEXT_[T_W]*sprto);
					int hMax = (int)(comTEXT_[T_H]*sprto);
					if (!isLSoft) {
						comX += comTEXT_[T_W] - wMax;
					}
					comY += comTEXT_[T_H] - hMax;
					
					DrawSoftLabelImage(g, comX, comY,comp[C_TEX_ON]);
				}
				
				// ラベルの描画.
				float lx = x + (tex[T_W] + tex[T_X])*sprto/2 - 1;
				float ly = y + (tex[T_H] + tex[T_Y])*sprto/2 - 1;
				
				if (id == ID_WEB) {
					bool lf = canvas_.IsLinearFilterEnable();
					canvas_.SetLinearFilterEnable(true);
					DrawSoftLabelImage(g, lx - 27*sprto, ly - 10*sprto, JSystem.CurrentTimeMillis() % 800 >= 400 ? 16 : 15);
					canvas_.SetLinearFilterEnable(lf);
					lx += 12*sprto;
				}
				
				// 小画面でもソフトキーラベルは同じ大きさなので倍率考慮.
				g.PushFont((int)(g.GetFont(null).GetSize()*sprto));
				g.SetColor(AppData.COLOR_FONT_BLACK);
				g.DrawText(Language.TranslateSoftLabel(label), lx - 30, ly, 60, 34);
				g.PopFont();
				
				// The touch rectangle is computed as in AddTouch, then its width is scaled and it
				// is extended upward by half of the height lost to scaling. At ratio 0.5 with h
				// 47, diff is 23.5, so ty moves up 11.75 and h grows by 11.75.
				if (enable && comp[C_TEX_ON] != -1) {
					
					tex = TEXTURES[comp[C_TEX_ON]];
					float w = tex[T_W] + comp[C_L] + comp[C_R] - tex[T_X];
					float h = tex[T_H] + comp[C_T] + comp[C_B] - tex[T_Y];
					float tx = x - comp[C_L] + tex[T_X];
					float ty = y - comp[C_T] + tex[T_Y];
					
					// ソフトキーラベルのスケーリング.
					w = w*sprto;
					float diff = tex[T_H]*(1 - sprto);
					ty -= diff/2;
					h += diff/2;
					
					// These soft keys are registered without a TouchOption.
					bririlin.unity.surface.TouchComponent comp2 = AddTouchComponent(id, (int)tx, (int)ty, (int)w, (int)h, value, null);
					if (comp2 != null) {
						comp2.SetPaint((int)x, (int)y);
					}
				}
			}
			
			return true;
		}
		
		/// <summary>
		/// Like DrawScaledImage, but the destination size is the texture size times the side ratio;
		/// the source rectangle is unscaled by that ratio.
		/// </summary>
		void DrawSoftLabelImage(bririlin.unity.ui.Graphics g, float x, float y, int imgId)
		{
			int[] tex = TEXTURES[imgId];
			Image ti  = images_[tex[0]];
			
			float sprto = GetSideViewRatio();
			int w = (int)(tex[T_W]*sprto);
			int h = (int)(tex[T_H]*sprto);
			// The ratio of actual to reference width maps the table's u/v/w/h onto the loaded
			// image; adding 0.5 before truncation rounds to the nearest pixel.
			float r= ((float)ti.GetWidth()/IMAGE_WIDTH[tex[0]]);
			g.DrawScaledImage(
				ti, x + tex[T_X], y + tex[T_Y],
				w, h,
				(int)(tex[T_U]*r+0.5), (int)(tex[T_V]*r+0.5),
				(int)(tex[T_W]*r+0.5), (int)(tex[T_H]*r+0.5)
			);
		}
		
		/// <summary>
		/// Returns true for the ids that DrawSoftLabel can scale, which are the four soft keys and
		/// ID_WEB.
		/// </summary>
		bool IsSoftLabelID(int id)
		{
			switch (id) {
				case ID_SOFT1:
				case ID_SOFT2:
				case ID_SOFT3:
				case ID_SOFT4:
				case ID_WEB:
					return true;
			}
			
			return false;
		}
		
		// バージョン表示.
		public void DrawVersion(Graphics g)
		{
			// Hidden during debug captures and whenever versionVisible_ is false.
			if (Config.DEBUG && form.FormManager.GetInstance().IsCapturing()) {
				return;
			}
			if (!versionVisible_) {
				return;
			}
			
			int y = 7;
			
			// Inserts a dot after the first digit of the fixed value 100, giving "ver 1.00".
			String ver = string.Empty + (100);
			System.Text.StringBuilder newStr = new System.Text.StringBuilder(ver);
			newStr.Insert(1, ".");
			
			ver = "ver " + newStr.ToString();
			
			bririlin.unity.ui.Font font1 = g.GetFont(null);
			g.SetFont(font1);
			g.SetColor(255, 255, 255);
			g.DrawString(ver, 277, y + 38 + 2, 2);
			
			font1.SetSize(0, true);
			g.SetFont(font1);
		}
		
		/// <summary>
		/// Cached calendar and the current minute window [rangeMin, rangeMax), shared by all
		/// instances so the calendar is reset at most once a minute.
		/// </summary>
		static JCalendar 	drawWatch_calendar;
		static long			drawWatch_rangeMin;
		static long			drawWatch_rangeMax;
		/// <summary>
		/// Draws the hour and minute as digit textures, positioned to the left of x.
		/// </summary>
		internal void DrawWatch(Graphics g, float x, float y)
		{
			if (drawWatch_calendar == null) {
				drawWatch_calendar = JCalendar.GetInstance();
			}
			JCalendar cal = drawWatch_calendar;
			
			long now = JSystem.CurrentTimeMillis();
			// Refreshes the calendar only when the clock leaves the cached minute. At 10:23:45.678
			// the window starts 45 678 ms earlier and lasts 60 000 ms.
			if (now < drawWatch_rangeMin || drawWatch_rangeMax <= now) {
				cal.SetTimeInMillis(now);
				int minSec = cal.Get(JCalendar.SECOND);
				int minMs  = cal.Get(JCalendar.MILLISECOND); 
				// Start of the current minute; hour and minute are read from the calendar set at
				// that refresh.
				drawWatch_rangeMin = now - minSec*1000 - minMs;
				drawWatch_rangeMax = drawWatch_rangeMin + 1*60*1000;
			}
			
			int hour = cal.Get(JCalendar.HOUR_OF_DAY);
			int min  = cal.Get(JCalendar.MINUTE);
			
			JCalendar tmpCal = JCalendar.GetInstance();
			tmpCal.SetTime(new JDate());
			String date = tmpCal.Get(JCalendar.HOUR_OF_DAY).ToString();
			
			if (date == null || date.Equals("12")){
				if (hour < 12) {
					DrawImage(g, x-81, y, TEX_AM);
				}else{
					DrawImage(g, (x-81), (y+5), TEX_PM);
				}
				hour %= 12;
			}
			
			// 時を描画(２桁固定)
			for (int i=0; i<2; i++) {
				// Draws the ones digit of the hour at x - 61, then the tens digit 9 units to its
				// left only if one remains. So 9 shows as "9" and 14 shows as "1" "4".
				int num = hour % 10;
				DrawImage(g, (x-63)+ 2 - 9 * i, y, TEX_0 + num);
				hour /= 10;
				if (hour <= 0) {
					break;
				}
			}
			
			// 「:」を描画
			DrawImage(g, x - 54 +2, y, TEX_COLON);	
			
			// 分を描画(２桁固定)
			for (int i=0;i<2;i++) {
				// Minutes always draw two digits, so 5 shows as "05"; the ones digit is at x - 38
				// and the tens digit at x - 47.
				int num = min % 10;
				DrawImage(g, (x-40)+ 2 - 9 * i, y, TEX_0 + num);
				min /= 10;
			}
		}
		
		internal void DrawBattery(Graphics g, float x, float y)
		{
			// Maps battery percent onto 14 textures. For example, 50% gives 50*14/100 = 7
			// (TEX_BATTERY7), and 100% gives 14, clamped to 13; charging shows the charge texture
			// instead.
			int MAX_BATTERY = 14;
			if (app_.IsBatteryCharging()) {
				DrawImage(g, x, y, TEX_BATTERY_CHARGE);
			} else {
				int battery = app_.GetBattery() * MAX_BATTERY/100;
				if (battery >= MAX_BATTERY) {
					battery = MAX_BATTERY - 1;
				}
				DrawImage(g, x, y, TEX_BATTERY0 + battery);
			}
		}

		/// <summary>
		/// Draws a texture at its natural size in current units.
		/// </summary>
		void DrawImage(Graphics g, float x, float y, int imgId)
		{
			int[] tex = TEXTURES[imgId];
			DrawScaledImage(g, x, y, tex[T_W], tex[T_H], imgId);
		}
		
		/// <summary>
		/// Stretches the texture's source rectangle to w × h. The texture's x/y offset is added to
		/// the position but not scaled.
		/// </summary>
		void DrawScaledImage(Graphics g, float x, float y, float w, float h, int imgId)
		{
			int[] tex  = TEXTURES[imgId];
			Image ti   = images_[tex[0]];
			
			// For example, image slot 0 loaded at 1024 wide with reference 512 gives r = 2, so
			// TEX_BUTTON's source becomes (2, 322, 146, 74).
			float r= ((float)ti.GetWidth()/IMAGE_WIDTH[tex[0]]);
			g.DrawScaledImage(
				ti, x + tex[T_X], y + tex[T_Y],
				w, h,
				(int)(tex[T_U]*r+0.5), (int)(tex[T_V]*r+0.5),
				(int)(tex[T_W]*r+0.5), (int)(tex[T_H]*r+0.5)
			);
		}
		
		// override SurfaceBase --
		override public void RotateClear()
		{
		}
		// --
		
		float[] getEvenlyDivisionArea_tmp_ = new float[3];
		/// <summary>
		/// Splits [left, right] into max equal parts separated by padding and returns {start, end,
		/// centre} of part index, using a shared buffer that the next call overwrites.
		/// </summary>
		float[] GetDivisionArea(float left, float right, float padding, int index, int max)
		{
			// The index is passed through AppData.ClampMax against max - 1 before use.
			index = AppData.ClampMax(index, max-1);
			
			// A single part spans the whole range, and its centre is the midpoint.
			if (max == 1) {
				getEvenlyDivisionArea_tmp_[0] = left;
				getEvenlyDivisionArea_tmp_[1] = right;
			}
			else {
				// Part width excludes the gaps; each edge is truncated after adding 0.1. With left
				// 5, right 315, padding 0, max 4 and index 1: the width is 77.5, the start 82 and
				// the end 160.
				float buttonW = (right - left - padding*(max-1))/max;
				getEvenlyDivisionArea_tmp_[0] = left + (int)(index*(buttonW + padding) + 0.1f);
				getEvenlyDivisionArea_tmp_[1] = left + (int)(index*(buttonW + padding) + buttonW + 0.1f);
			}
			// The centre is the midpoint of the truncated edges, for example (82 + 160)/2 = 121.
			getEvenlyDivisionArea_tmp_[2] = getEvenlyDivisionArea_tmp_[0] + (getEvenlyDivisionArea_tmp_[1]-getEvenlyDivisionArea_tmp_[0])/2;
			return getEvenlyDivisionArea_tmp_;
		}
		
		/// <summary>
		/// Mode 0 turns layout mode off and resets the app scale ratio with NaN; mode 1 turns it
		/// on. Other values change nothing.
		/// </summary>
		public void SetLayoutMode(int mode)
		{
			Canvas c = Canvas.GetInstance();
			SurfaceManager sur = (SurfaceManager)(c.GetSurfaceManager());
			switch (mode) {
			case 0:
				sur.SetLayoutMode(false);
				app_.SetScaleRatio(float.NaN);
				break;
			case 1:
				sur.SetLayoutMode(true);
				break;
			}
		}
		
		public int GetLayoutMode()
		{
			return layoutMode_;
		}
		
		public void SetOptionPage(int page)
		{
			optionPage_ = page;
		}
		
		public int GetOptionPage()
		{
			return optionPage_;
		}
	}
}
