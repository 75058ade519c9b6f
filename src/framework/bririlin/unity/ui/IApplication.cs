using System;
using System.Threading;
using bririlin.unity.form;
using bririlin.unity.graphics;

namespace bririlin.unity.ui
{
	// The application component: the engine's messages drive the game's life cycle.
	public abstract class IApplication : UnityEngine.MonoBehaviour
	{
		static IApplication current_;

		Thread uiThread_;
		bool created_;
		float scaleRatio_ = float.NaN;
		int orientation_;

		protected void Init(IApplication app)
		{
			current_ = app;
			uiThread_ = Thread.CurrentThread;
			io.PathKit.GetDataPath();
			io.PathKit.GetStreamingPath();
		}

		public static IApplication GetCurrentApp() { return current_; }

		public abstract FormManagerBase GetFormManager();

		protected virtual void OnCreate() { }
		protected virtual void OnUpdate() { }
		protected virtual void OnDraw() { }
		protected virtual void OnResume() { }
		protected virtual void OnSuspend() { }
		protected virtual void OnDestroy() { }

		// ---- engine messages
		void Awake()
		{
			if (current_ == null) Init(this);
		}

		void Start()
		{
			if (created_) return;
			created_ = true;
			OnCreate();
		}

		void Update()
		{
			Canvas.GetInstance().UpdateFrame();
			OnUpdate();
			if (GetFormManager().GetFormsNum() == 0) UnityEngine.Application.Quit();	// the last form closed: the application ends
			if (bririlin.unity.system.BririlinBase.GetInstance() != null) bririlin.unity.system.BririlinBase.GetInstance().Update();
			Offscreen.RenderAll();
			UnityEngine.Frame.Begin();	// the screen is cleared to the background: what was drawn while updating is not shown
			OnDraw();
		}

		void OnApplicationPause(bool pause)
		{
			if (pause) OnSuspend();
			else OnResume();
		}

		// ---- device
		public int GetWidth() { return Canvas.GetInstance().GetWidth(); }

		public int GetHeight() { return Canvas.GetInstance().GetHeight(); }

		// Percent from the 240-wide layout to the screen: fitting the width, or (fit false) the whole 240 x 240 view.
		public float GetScaleRatio(bool fit)
		{
			if (!float.IsNaN(scaleRatio_)) return scaleRatio_;
			Canvas cv = Canvas.GetInstance();
			float w = cv.GetWidth2() * 100f / Canvas.BASE_SIZE;
			return fit ? w : Math.Min(w, cv.GetHeight2() * 100f / Canvas.BASE_SIZE);
		}

		// NaN goes back to the ratio worked out from the screen.
		public void SetScaleRatio(float ratio) { scaleRatio_ = ratio; }

		public bool IsSide() { return UnityEngine.Screen.width > UnityEngine.Screen.height; }

		public int GetOrientation() { return Math.Max(orientation_, 0); }	// turning freely (-1): the upright screen's 0

		public void SetOrientation(int orientation) { orientation_ = orientation; }

		public void ResetOrientation() { orientation_ = 0; }

		// x, y, width, height of the part of the layout the game shows in.
		public int[] GetViewport()
		{
			Canvas cv = Canvas.GetInstance();
			return new int[] { 0, 0, cv.GetWidth2(), cv.GetHeight2() };
		}

		// The player runs on mains power: a full battery, charging.
		public int GetBattery() { return 100; }

		public bool IsBatteryCharging() { return true; }

		public string GetPackageName() { return GetType().Assembly.GetName().Name; }

		public string GetDataPath() { return io.PathKit.GetDataPath(); }

		public bool CheckUiThread() { return Thread.CurrentThread == uiThread_; }

		// The engine's thread is the UI thread: the call runs now, and its result (if any) comes back.
		public object RunOnUiThread(Delegate call, bool wait) { return call.DynamicInvoke(); }
	}
}
