using System;
using System.Collections.Generic;
using bririlin.unity.ui;

namespace bririlin.unity.surface
{
	// The surfaces of the screen, from the bottom up. Each frame the canvas hands it the pointer
	// (UpdateTouch); a touch goes to the topmost surface with a touch component under it and
	// stays with that surface until it is lifted.
	public class SurfaceManagerBase
	{
		public List<SurfaceBase> surfaceList_ = new List<SurfaceBase>();
		Touch last_;
		SurfaceBase target_;
		int screenW_, screenH_;
		bool rotating_;
		float pinch_ = -1;

		public void UpdateTouch(bool down, int x, int y)
		{
			if (down && !last_.down)
			{
				for (int i = surfaceList_.Count - 1; i >= 0 && target_ == null; i--)
				{
					SurfaceBase s = surfaceList_[i];
					if (!s.Contains(x, y)) continue;
					TouchComponent c = s.HitTest(s.LocalX(x), s.LocalY(y));
					if (c == null) continue;
					target_ = s;
					s.Press(c, s.LocalX(x), s.LocalY(y));
				}
			}
			else if (target_ != null && down)
			{
				target_.Move(target_.LocalX(x), target_.LocalY(y));
			}
			else if (target_ != null)
			{
				target_.Release(target_.LocalX(x), target_.LocalY(y));
				target_ = null;
			}
			last_ = new Touch(down, x, y);
		}

		// Two fingers down: the surface the first went down on gets the change of their distance (its own units) as a pinch.
		public void UpdatePinch(bool two, int x1, int y1, int x2, int y2)
		{
			if (!two || target_ == null)
			{
				pinch_ = -1;
				return;
			}
			float d = (float)Math.Sqrt((double)(x2 - x1) * (x2 - x1) + (double)(y2 - y1) * (y2 - y1)) * 100 / target_.GetScaleRatio();
			if (0 <= pinch_ && d != pinch_) target_.Pinch(d - pinch_);
			pinch_ = d;
		}

		public virtual void AdjustSurfaceLayout() { }

		// True in the frame the screen changed its size (turned).
		public bool IsRotating() { return rotating_; }

		public virtual void Draw(Graphics g)
		{
			rotating_ = UnityEngine.Screen.width != screenW_ || UnityEngine.Screen.height != screenH_;
			if (rotating_)
			{
				screenW_ = UnityEngine.Screen.width;
				screenH_ = UnityEngine.Screen.height;
				foreach (SurfaceBase s in surfaceList_) s.RotateClear();
				target_ = null;
			}
			AdjustSurfaceLayout();
			foreach (SurfaceBase s in surfaceList_)
			{
				s.components_.Clear();
				s.Draw(g);
			}
			DrawComponents(g);
		}

		// Outlines every touch component (the hit-test view).
		public virtual void DrawComponents(Graphics g)
		{
			g.Scale(100);
			g.SetOrigin(0, 0);
			g.SetColor(255, 0, 0);
			foreach (SurfaceBase s in surfaceList_)
			{
				float r = s.GetScaleRatio() / 100f;
				foreach (TouchComponent c in s.components_)
				{
					g.DrawRect(s.GetX() + c.x * r, s.GetY() + c.y * r, c.width * r, c.height * r);
				}
			}
		}
	}
}
