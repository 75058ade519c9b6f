using System;
using System.Collections.Generic;
using System.IO;
using bririlin.unity.surface;
using bririlin.unity.ui;

namespace bririlin.unity.form
{
	// The stack of open forms: index 0 is the current (bottom) form, the last one is on top.
	public class FormManagerBase
	{
		public delegate void CaptureCompleted(string[] files);

		internal static FormManagerBase current_;

		List<FormBase> forms_ = new List<FormBase>();
		FormBase shown_, updating_;
		int targetFps_ = 30;
		float fps_;
		int frames_;
		long fpsFrom_ = Environment.TickCount64;
		bool pause_;
		bool drawingForms_;
		string[] captureTables_;
		CaptureCompleted captureDone_;
		bool capturing_;

		public FormManagerBase()
		{
			current_ = this;
		}

		public bool Push(FormBase form)
		{
			return Push(null, form);
		}

		// Puts the form just above parent (on top when parent is not open).
		public bool Push(FormBase parent, FormBase form)
		{
			forms_.Remove(form);
			int i = parent == null ? -1 : forms_.IndexOf(parent);
			forms_.Insert(i < 0 ? forms_.Count : i + 1, form);
			form.manager_ = this;
			return true;
		}

		public bool Pop()
		{
			return Pop(GetTopForm());
		}

		public bool Pop(FormBase form)
		{
			if (form == null || !forms_.Remove(form)) return true;
			form.manager_ = null;
			if (shown_ == form) shown_ = null;
			if (form.inited_)
			{
				form.inited_ = false;
				form.Finish();
			}
			return true;
		}

		public bool RemoveAllForms()
		{
			while (forms_.Count > 0) Pop();
			return true;
		}

		// Closes every form but the new current one; reinit starts it again even when it is already current.
		public bool ChangeCurrentForm(FormBase form, bool reinit)
		{
			for (int i = forms_.Count - 1; i >= 0; i--)
			{
				if (i < forms_.Count && (forms_[i] != form || reinit)) Pop(forms_[i]);
			}
			if (!forms_.Contains(form)) Push(form);
			return true;
		}

		public FormBase GetTopForm() { return forms_.Count == 0 ? null : forms_[forms_.Count - 1]; }

		// The form updating now (AppData.Push puts what it opens right above it, in order), else the bottom one.
		public FormBase GetCurrentForm() { return updating_ ?? (forms_.Count == 0 ? null : forms_[0]); }

		public FormBase GetForm(int index) { return index < 0 || index >= forms_.Count ? null : forms_[index]; }

		public int GetFormsNum() { return forms_.Count; }

		// -1 when the form is not open.
		public int GetFormIndex(FormBase form) { return forms_.IndexOf(form); }

		public void SetTargetFps(int fps) { targetFps_ = fps; }

		public int GetTargetFps() { return targetFps_; }

		public float GetFps() { return fps_; }

		public void SetPause(bool pause) { pause_ = pause; }

		public bool IsPause() { return pause_; }

		// The application comes back: the top form resumes.
		public virtual void Resume()
		{
			FormBase top = GetTopForm();
			if (top != null && top.inited_) top.Resume();
		}

		protected virtual void PreUpdate() { }

		protected virtual void Updated() { }

		protected virtual void PreDraw() { }

		protected virtual void Drawn() { }

		// One frame of the game: the form that comes to the top starts (Init) or resumes, then updates.
		public void Execute()
		{
			frames_++;
			long now = Environment.TickCount64;
			if (now - fpsFrom_ >= 1000)
			{
				fps_ = frames_ * 1000f / (now - fpsFrom_);
				frames_ = 0;
				fpsFrom_ = now;
			}
			if (pause_ || forms_.Count == 0) return;
			PreUpdate();
			FormBase top;
			while ((top = GetTopForm()) != null && top != shown_)
			{
				shown_ = top;
				if (top.inited_) top.Resume();
				else
				{
					top.inited_ = true;
					if (!top.Init()) Pop(top);
				}
			}
			updating_ = top;
			try { if (top != null) top.Update(); }
			finally { updating_ = null; }
			Updated();
		}

		// One frame's picture: the surfaces, or the forms alone when there are none.
		public void OnDraw()
		{
			Canvas cv = Canvas.GetInstance();
			Graphics g = cv.GetGraphics();
			PreDraw();
			SurfaceManagerBase sm = cv.GetSurfaceManager();
			if (sm != null) sm.Draw(g);
			else DrawAllForms();
			Drawn();
			if (captureTables_ != null) FinishCapture();
		}

		// Draws the started forms from the bottom up (a form drawing inside this does nothing).
		public void DrawAllForms()
		{
			if (drawingForms_) return;
			drawingForms_ = true;
			try
			{
				Graphics g = Canvas.GetInstance().GetGraphics();
				for (int i = 0; i < forms_.Count; i++)
				{
					if (forms_[i].inited_) forms_[i].Draw(g);
				}
			}
			finally
			{
				drawingForms_ = false;
			}
		}

		// withSurfaces: the whole screen now, as a frame would draw it.
		public void DrawAllForms(bool withSurfaces)
		{
			SurfaceManagerBase sm = Canvas.GetInstance().GetSurfaceManager();
			if (withSurfaces && sm != null && !drawingForms_) sm.Draw(Canvas.GetInstance().GetGraphics());
			else DrawAllForms();
		}

		// Captures the next frame: one file per table entry ("width:height,name"), named as in the capture root (BririlinPlugin).
		public void Capture(SurfaceBase surface, string[] tables, CaptureCompleted done, bool album, bool hideDebug)
		{
			captureTables_ = tables ?? new string[] { surface.GetWidth() + ":" + surface.GetHeight() + ",capture" };
			captureDone_ = done;
			capturing_ = hideDebug;
		}

		public bool IsCapturing() { return capturing_; }

		void FinishCapture()
		{
			string root = bririlin.unity.native.BririlinPlugin.GetCaptureRoot();
			Directory.CreateDirectory(Path.Combine(root, "capture"));
			string[] files = new string[captureTables_.Length];
			for (int i = 0; i < files.Length; i++)
			{
				string t = captureTables_[i];
				files[i] = "capture/" + t.Substring(t.IndexOf(',') + 1) + ".txt";
				List<string> lines = new List<string> { t.Substring(0, t.IndexOf(',')) };
				foreach (UnityEngine.Frame.Text s in UnityEngine.Frame.Texts) lines.Add(s.x + "," + s.y + " " + s.text);
				File.WriteAllLines(Path.Combine(root, files[i]), lines);
			}
			CaptureCompleted done = captureDone_;
			captureTables_ = null;
			captureDone_ = null;
			capturing_ = false;
			if (done != null) done(files);
		}
	}
}
