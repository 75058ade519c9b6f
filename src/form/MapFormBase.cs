/*
 * Keeps a zoomable camera and a cursor over the current map, and lazily builds an offscreen buffer
 * whose layout and drawing come from subclasses. The scale is a percentage that divides the view
 * size, so the visible map width and height shrink as the scale grows. SetScale and
 * SetCameraPosition both end in SetCursor. SetCursor centres the camera on the cursor and clamps
 * it so the visible area stays inside the map's view rectangle.
 */
using bririlin;
using bririlin.unity;
using bririlin.unity.graphics;
using bririlin.unity.ui;
using main;
using game;
using game.map;

namespace form
{
	public abstract class MapFormBase : MyFormBase
	{
		public int camX_;
		public int camY_;
		protected int qCamX_;
		protected int qCamY_;
		protected int scale_;

		public int pinchScaleValue_;
		public static int PINCH_SACLE_PADDING = 40;

		public bririlin.unity.graphics.Offscreen offScreen_;
		public bool resetOffscreen_;
		
		// form VIEWの定数
		public static int VIEW_X = 0;
		public static int VIEW_Y = 0;
		public static int VIEW_W = 0;
		public static int VIEW_H = 0;

		public MapFormBase(int formID) : base(formID)
		{
			scale_ = 100;
			// Starts at 100 plus half the padding, which is 120 with the default padding of 40.
			pinchScaleValue_ = 100 + PINCH_SACLE_PADDING / 2;
		}
		
		public override bool Finish()
		{
			base.Finish();
			if(offScreen_ != null)
			{ offScreen_.Dispose(); }
			// Clearing the reference lets a later CreateOffScreen build a new buffer.
			offScreen_ = null;
			return true;
		}
		
		// オフスクリーンバッファ生成
		public void CreateOffScreen()
		{
			// Only the first call creates the buffer. Later calls keep the existing one until
			// Finish clears it.
			if( offScreen_ == null )
			{
				offScreen_ = bririlin.unity.graphics.Offscreen.CreateOffscreen(RenderScreen,StaticRender,ScreenLayout,0);
			}
		}

		public abstract void ScreenLayout(out int width, out int height, 
		    out Image.Format format, out Image.Filter filterMode);
		public abstract bool StaticRender (Graphics g, Offscreen offscreen);
		public abstract bool RenderScreen(Graphics g, Offscreen offscreen);
		public abstract MapBase GetCurrentMap();
		
		/// <summary>
		/// Reused on every call, so each call overwrites the array returned before.
		/// </summary>
		private int[] getScaleRange_tmp = new int[2];
		
		// 拡大率最小・最大
		int[] GetScaleRange()
		{
			getScaleRange_tmp[0]=GetScaleMin();
			getScaleRange_tmp[1]=GetScaleMax();
			
			return getScaleRange_tmp;
		}
		
		public virtual int GetScaleMin()
		{
			return 60;
		}
		
		public virtual int GetScaleMax()
		{
			return 200;
		}
		
		// 拡大率セット
		public void SetScale(int scale)
		{
			int[] range = GetScaleRange();
			scale = AppData.Clamp(scale, range[0], range[1]);
			
			if(scale == GetScale()){
				return;
			}
			
			// The size is read before scale_ changes, and the camera shifts by half the size
			// change to keep the view centre fixed. Example: zooming from 100 to 200 turns a width
			// of 400 into 200, so camX_ grows by 100.
			int w = GetGameWidth();
			int h = GetGameHeight();

			scale_ = scale;
			SetCameraPosition(camX_-(GetGameWidth()-w)/2, camY_-(GetGameHeight()-h)/2);
		}
		
		// 拡大率取得
		public int GetScale()
		{
			return scale_;
		}

		// 描画幅取得
		public int GetGameWidth()
		{
			// Example: a view 800 wide with VIEW_X at 0 and a scale of 200 shows 400 map units.
			return (MyFormBase.view_.GetGameWidth() - VIEW_X) * 100 / GetScale();
		}
		
		// 描画高さ取得
		public int GetGameHeight()
		{
			int viewH = MyFormBase.view_.GetGameHeight();
			int viewY = VIEW_Y;
			return (viewH - viewY) * 100 / GetScale();
		}

		// カメラ位置セット
		public void SetCameraPosition(int x, int y, bool limit = true)
		{
			MapBase map = GetCurrentMap();
			if (map == null) return;

			int cameraRight = map.viewX_ + map.viewW_;
			int cameraBottom = map.viewY_ + map.viewH_;
			
			map.curX_ = AppData.Clamp( x, map.viewX_, cameraRight - 6 );
			map.curY_ = AppData.Clamp( y, map.viewY_, cameraBottom  - 6 );
			//リミット
			camX_ = AppData.Clamp( x, map.viewX_, cameraRight - GetGameWidth() );
			camY_ = AppData.ClampMin( y, map.viewY_ );
			camY_ = AppData.ClampMax(  camY_ , cameraBottom  - GetGameHeight());
			
			
			// Moves the cursor to the centre of the clamped camera, and SetCursor then clamps the
			// camera around it again.
			SetCursor( camX_ + GetGameWidth()/2 ,  camY_ + GetGameHeight()/2, limit);

		}

		// カーソル位置セット
		public void SetCursor(int x, int y)
		{
			SetCursor(x, y, true);
		}
		public void SetCursor(int x, int y, bool limit)
		{
			MapBase map = GetCurrentMap();
			int gw = GetGameWidth();
			int gh = GetGameHeight();
			int camRight = map.viewX_ + map.viewW_;
			int camBottom = map.viewY_ + map.viewH_;
			
			// The cursor is kept at least 6 units inside the right and bottom edges.
			if(limit)
			{
				map.curX_ = AppData.Clamp( x, map.viewX_, camRight - 6 );
				map.curY_ = AppData.Clamp( y, map.viewY_, camBottom - 6 );
				camX_ = AppData.Clamp(map.curX_ - gw/2, map.viewX_, camRight  - gw);
				camY_ = AppData.Clamp(map.curY_ - gh/2, map.viewY_, camBottom - gh);
			}
			
			else {
				// The cursor may leave the map view, but the camera is still clamped.
				map.curX_ = x;
				map.curY_ = y;
				camX_ = AppData.Clamp(map.curX_ - gw/2, map.viewX_, camRight  - gw);
				camY_ = AppData.Clamp(map.curY_ - gh/2, map.viewY_, camBottom - gh);
			}

		}
		
		// カーソルを直接セット
		// ※スティックでの処理用の特殊な物
		public void DirectSetCursor(float x, float y)
		{
			MapBase map = GetCurrentMap();
			// Casting truncates toward zero. Neither the cursor is clamped nor the camera moved.
			map.curX_ = (int)x;
			map.curY_ = (int)y;
		}
		
		/// <summary>
		/// The array is shared, so callers must copy it before calling GetCursor again.
		/// </summary>
		private int[] cursorTmp_ = new int[2];
		
		// カーソル位置取得
		public int[] GetCursor()
		{
			MapBase map = GetCurrentMap();
			
			cursorTmp_[0] = map.curX_;
			cursorTmp_[1] = map.curY_;
			return cursorTmp_;
		}
	}
}
