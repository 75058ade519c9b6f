using System;
using System.Collections.Generic;
using bririlin.unity.ui;

namespace bririlin.unity.surface
{
	// A region of the screen. Its touch components are registered anew each time it draws;
	// the surface manager hands it the touches that go down on one of them.
	public class SurfaceBase
	{
		const int DRAG_SLOP = 3;

		int x_, y_, width_, height_;
		float scaleRatio_ = 100;
		internal List<TouchComponent> components_ = new List<TouchComponent>();
		TouchComponent first_, under_;
		bool touch_, out_, moved_;
		int startX_, startY_, lastX_, lastY_;

		public int GetX() { return x_; }

		public int GetY() { return y_; }

		public int GetWidth() { return width_; }

		public int GetHeight() { return height_; }

		public void SetLocation(int x, int y)
		{
			x_ = x;
			y_ = y;
		}

		public void SetSize(int width, int height)
		{
			width_ = width;
			height_ = height;
		}

		public void SetHeight(int height) { height_ = height; }

		// Percent from the surface's own units to the screen.
		public float GetScaleRatio() { return scaleRatio_; }

		public void SetScaleRatio(float ratio) { scaleRatio_ = ratio; }

		public virtual bool IsGameSurface() { return true; }

		public virtual void Draw(Graphics g) { }

		// The screen turned: touches in progress are forgotten.
		public virtual void RotateClear() { ClearTouchComponent(); }

		protected virtual void OnTouchEvent(TouchEvent e) { }

		public TouchComponent AddTouchComponent(int id, int x, int y, int w, int h, int value, TouchOption option)
		{
			TouchComponent c = new TouchComponent(id, x, y, w, h, value, option);
			components_.Add(c);
			return c;
		}

		public void ClearTouchComponent()
		{
			components_.Clear();
			first_ = null;
			touch_ = false;
		}

		public bool IsTouch() { return touch_; }

		// The touch went down on a component with this id and is still held.
		public bool CheckFirstTouch(int id) { return touch_ && first_ != null && first_.id == id; }

		// The touch is now over a component with this id.
		public bool CheckTouch(int id)
		{
			if (!touch_) return false;
			foreach (TouchComponent c in components_)
			{
				if (c.id == id && c.Contains(lastX_, lastY_)) return true;
			}
			return false;
		}

		internal bool Contains(int sx, int sy) { return sx >= x_ && sy >= y_ && sx < x_ + width_ && sy < y_ + height_; }

		internal int LocalX(int sx) { return (int)Math.Floor((sx - x_) * 100 / scaleRatio_); }

		internal int LocalY(int sy) { return (int)Math.Floor((sy - y_) * 100 / scaleRatio_); }

		// The component drawn last (on top) under the point, in own units; a list's item (flag 1) leaves the touch to
		// the buttons its row drew inside it just before it (the row's draw gets the item's touch type and value for them).
		internal TouchComponent HitTest(int lx, int ly)
		{
			for (int i = components_.Count - 1; i >= 0; i--)
			{
				TouchComponent c = components_[i];
				if (!c.Contains(lx, ly)) continue;
				for (int j = i - 1; c.option != null && (c.option.flag & 1) != 0 && j >= 0 && Inside(components_[j], c); j--)
				{
					if (components_[j].Contains(lx, ly)) return components_[j];
				}
				return c;
			}
			return null;
		}

		static bool Inside(TouchComponent a, TouchComponent b)
		{
			return a.x >= b.x && a.y >= b.y && a.x + a.width <= b.x + b.width && a.y + a.height <= b.y + b.height;
		}

		internal void Press(TouchComponent c, int lx, int ly)
		{
			first_ = c;
			touch_ = true;
			out_ = moved_ = false;
			startX_ = lastX_ = lx;
			startY_ = lastY_ = ly;
			// A list's item (flag 1) lets the list's slide area under it follow the same touch.
			under_ = null;
			for (int i = components_.IndexOf(c) - 1; c.option != null && (c.option.flag & 1) != 0 && i >= 0 && under_ == null; i--)
			{
				if (components_[i].IsDrag() && components_[i].Contains(lx, ly)) under_ = components_[i];
			}
			Fire(TouchEvent.DOWN, lx, ly, 0, 0);
			FireUnder(TouchEvent.DOWN, lx, ly, 0, 0);
		}

		internal void Move(int lx, int ly)
		{
			if (first_ == null) return;
			float dx = lx - lastX_, dy = ly - lastY_;
			lastX_ = lx;
			lastY_ = ly;
			if (under_ != null)
			{
				if (Math.Abs(lx - startX_) > DRAG_SLOP || Math.Abs(ly - startY_) > DRAG_SLOP) moved_ = true;
				FireUnder(TouchEvent.DRAG, lx, ly, dx, dy);
			}
			if (first_.IsDrag())
			{
				if (Math.Abs(lx - startX_) > DRAG_SLOP || Math.Abs(ly - startY_) > DRAG_SLOP) moved_ = true;
				Fire(TouchEvent.DRAG, lx, ly, dx, dy);
			}
			else if (!out_ && !first_.Contains(lx, ly))
			{
				out_ = true;
				Fire(TouchEvent.OUT, lx, ly, 0, 0);
			}
			if (!out_) Fire(TouchEvent.HOLD, lx, ly, 0, 0);
		}

		internal void Release(int lx, int ly)
		{
			if (first_ != null)
			{
				bool drag = first_.IsDrag();
				float dx = lx - lastX_, dy = ly - lastY_;
				if (dx != 0 || dy != 0)
				{
					if (drag) Fire(TouchEvent.DRAG, lx, ly, dx, dy);
					FireUnder(TouchEvent.DRAG, lx, ly, dx, dy);
				}
				if (!out_ && !moved_ && first_.Contains(lx, ly)) Fire(TouchEvent.CLICK, lx, ly, 0, 0);
				if (drag) Fire(TouchEvent.DRAG_END, lx, ly, 0, 0);
				Fire(TouchEvent.UP, lx, ly, 0, 0);
				FireUnder(TouchEvent.DRAG_END, lx, ly, 0, 0);
				FireUnder(TouchEvent.UP, lx, ly, 0, 0);
			}
			first_ = under_ = null;
			touch_ = false;
		}

		internal void Pinch(float pinch)
		{
			if (first_ == null) return;
			TouchEvent e = new TouchEvent(TouchEvent.PINCH, first_, lastX_, lastY_, 0, 0);
			e.pinch = pinch;
			OnTouchEvent(e);
		}

		void Fire(int type, int lx, int ly, float dx, float dy)
		{
			if (first_ != null) OnTouchEvent(new TouchEvent(type, first_, lx, ly, dx, dy));
		}

		void FireUnder(int type, int lx, int ly, float dx, float dy)
		{
			if (under_ != null) OnTouchEvent(new TouchEvent(type, under_, lx, ly, dx, dy));
		}
	}
}
