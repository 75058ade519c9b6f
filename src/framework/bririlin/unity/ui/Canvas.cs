using System;
using bririlin.unity.ad;
using bririlin.unity.surface;
using UnityEngine;

namespace bririlin.unity.ui
{
	// The screen: the key states of each frame (from the engine's Input and the touch pad), soft labels, the touch input for the surfaces.
	public class Canvas
	{
		public const int KEY_BIT_0 = 1 << 0;
		public const int KEY_BIT_4 = 1 << 4;
		public const int KEY_BIT_5 = 1 << 5;
		public const int KEY_FX4 = KEY_BIT_4;
		public const int KEY_LEFT = 1 << 16;
		public const int KEY_UP = 1 << 17;
		public const int KEY_RIGHT = 1 << 18;
		public const int KEY_DOWN = 1 << 19;
		public const int KEY_DN = KEY_DOWN;
		public const int KEY_S3 = 1 << 20;	// select
		public const int KEY_L = KEY_S3;	// decides the chosen list item
		public const int KEY_BACK = 1 << 21;	// left soft key
		internal const int KEY_SOFT2 = 1 << 22;
		public const int KEY_CCE = 1 << 23;

		// The logical screen's short side: the game lays out for a 240-wide view.
		internal const int BASE_SIZE = 240;

		static readonly KeyCode[] KEYS = {
			KeyCode.Alpha0, KeyCode.Alpha1, KeyCode.Alpha2, KeyCode.Alpha3, KeyCode.Alpha4, KeyCode.Alpha5, KeyCode.Alpha6, KeyCode.Alpha7, KeyCode.Alpha8, KeyCode.Alpha9,
			KeyCode.LeftArrow, KeyCode.UpArrow, KeyCode.RightArrow, KeyCode.DownArrow, KeyCode.Return, KeyCode.Space, KeyCode.Escape, KeyCode.Backspace, KeyCode.Menu,
		};
		static readonly int[] BITS = {
			1 << 0, 1 << 1, 1 << 2, 1 << 3, 1 << 4, 1 << 5, 1 << 6, 1 << 7, 1 << 8, 1 << 9,
			KEY_LEFT, KEY_UP, KEY_RIGHT, KEY_DOWN, KEY_S3, KEY_S3, KEY_BACK, KEY_BACK, KEY_SOFT2,
		};

		static Canvas instance_;

		int state_, pulse_, repeat_, double_;
		int virtual_, click_;
		readonly int[] held_ = new int[32];
		readonly int[] lastPress_ = new int[32];
		int frame_;

		Canvas() { Array.Fill(lastPress_, int.MinValue / 2); }
		int repeatInterval_ = 5, doubleInterval_;
		readonly string[] softLabels_ = { "", "", "", "" }, pending_ = { "", "", "", "" };
		int background_;
		IApplication display_;
		SurfaceManagerBase surfaceManager_;
		AdMobView adMobView_ = new AdMobView();
		bool fullscreen_, linearFilter_, statusBarHeightGot_, statusBarPositionGot_;
		Graphics graphics_ = new Graphics();

		public static Canvas GetInstance()
		{
			if (instance_ == null) instance_ = new Canvas();
			return instance_;
		}

		// ---- keys
		// Once a frame: reads the keys, then hands the pointer to the surfaces.
		public void UpdateFrame()
		{
			frame_++;
			int raw = virtual_ | click_;
			click_ = 0;
			for (int i = 0; i < KEYS.Length; i++) if (Input.GetKey(KEYS[i])) raw |= BITS[i];
			pulse_ = raw & ~state_;
			repeat_ = double_ = 0;
			for (int b = 0; b < 32; b++)
			{
				int bit = 1 << b;
				if ((raw & bit) == 0) { held_[b] = 0; continue; }
				if ((pulse_ & bit) != 0)
				{
					if (frame_ - lastPress_[b] <= doubleInterval_) double_ |= bit;
					lastPress_[b] = frame_;
				}
				if (held_[b] % repeatInterval_ == 0) repeat_ |= bit;
				held_[b]++;
			}
			state_ = raw;
			UpdateSoftLabel();
			graphics_ = new Graphics();
			if (surfaceManager_ != null)
			{
				Vector3 m = Input.mousePosition;
				float ratio = (float)Screen.width / GetWidth();
				surfaceManager_.UpdateTouch(Input.GetMouseButton(0), (int)(m.x / ratio), (int)((Screen.height - m.y) / ratio));
				Vector3 p = Input.touchCount >= 2 ? Input.GetTouch(1).position : m;
				surfaceManager_.UpdatePinch(Input.touchCount >= 2, (int)(m.x / ratio), (int)((Screen.height - m.y) / ratio), (int)(p.x / ratio), (int)((Screen.height - p.y) / ratio));
			}
		}

		public bool CheckKeyState(int key) { return (state_ & key) != 0; }

		public bool CheckKeyPulse(int key) { return (pulse_ & key) != 0; }

		public bool CheckKeyRepeat(int key) { return (repeat_ & key) != 0; }

		public int GetKeypadState() { return state_; }

		public void SetKeyRepeatInterval(int frames) { repeatInterval_ = Math.Max(1, frames); }

		public void SetKeyDoubleInterval(int frames) { doubleInterval_ = frames; }

		// Keys held now count as already pressed: no pulse comes from them.
		public void DecideKeyState()
		{
			pulse_ = repeat_ = double_ = 0;
			for (int b = 0; b < 32; b++) if ((state_ & 1 << b) != 0) held_[b] = 1;
		}

		public void ClearKeyBuffer()
		{
			pulse_ = repeat_ = double_ = 0;
			virtual_ = click_ = 0;
		}

		// Keys pressed by the touch pad.
		public void KeyDown(int key, bool down)
		{
			if (down) virtual_ |= key;
			else virtual_ &= ~key;
		}

		public void KeyUp(int key) { virtual_ &= ~key; }

		// Pressed for the next frame only.
		public void KeyClick(int key) { click_ |= key; }

		// ---- soft labels: 0 left, 1 right, 2 and 3 the pad's extra ones; set ones show from the next frame (or UpdateSoftLabel).
		public void SetSoftLabel(int index, string label) { pending_[index] = label; }

		public void UpdateSoftLabel() { Array.Copy(pending_, softLabels_, softLabels_.Length); }

		public string GetSoftLabel(int index) { return softLabels_[index]; }

		public string GetSoftLabelL() { return softLabels_[0]; }

		public string GetSoftLabelR() { return softLabels_[1]; }

		// Text input: this device has no keyboard, so the text comes back unchanged.
		public string ImeOnBlock(string text, int mode, int lines) { return text; }

		// ---- screen
		public int GetWidth() { return Screen.width <= Screen.height ? BASE_SIZE : BASE_SIZE * Screen.width / Screen.height; }

		public int GetHeight() { return Screen.width <= Screen.height ? BASE_SIZE * Screen.height / Screen.width : BASE_SIZE; }

		// The size left for the surfaces (less the status bar unless full screen).
		public int GetWidth2() { return GetWidth(); }

		public int GetHeight2() { return GetHeight() - (fullscreen_ ? 0 : GetStatusBarHeight()); }

		public bool IsGetStatusBarHeight() { return statusBarHeightGot_; }

		// The player's window has no status bar.
		public int GetStatusBarHeight() { statusBarHeightGot_ = true; return 0; }

		public bool IsGetStatusBarPosition() { return statusBarPositionGot_; }

		public int GetStatusBarPosition() { statusBarPositionGot_ = true; return 0; }

		public void Fullscreen(bool enable) { fullscreen_ = enable; }

		public bool IsFullscreen() { return fullscreen_; }

		public void SetLinearFilterEnable(bool enable) { linearFilter_ = enable; }

		public bool IsLinearFilterEnable() { return linearFilter_; }

		public void SetBackground(int color) { background_ = color; }

		public void SetDisplayCurrent(IApplication app) { display_ = app; }

		// The Graphics of this frame's screen.
		public Graphics GetGraphics() { return graphics_; }

		public void SetSurfaceManager(SurfaceManagerBase manager) { surfaceManager_ = manager; }

		public SurfaceManagerBase GetSurfaceManager() { return surfaceManager_; }

		public AdMobView GetAdMobView() { return adMobView_; }

		public static bool OpenBrowser(string url)
		{
			Application.OpenURL(url);
			return true;
		}

		public static void VersionUp(string url) { Application.OpenURL(url); }
	}
}
