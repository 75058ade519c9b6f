namespace bririlin.unity.surface
{
	// How a touch component behaves: flag bits and values for its surface, a margin widening
	// the touch area, and dragging (the component then follows the touch wherever it goes).
	public class TouchOption
	{
		public int flag;
		internal int[] values_;
		internal int extendValues_;
		internal int[] margin_ = new int[4];
		internal bool drag_;
		internal int[] dragArea_;
		internal int dragStepX_, dragStepY_;

		public static TouchOption Create(params int[] values)
		{
			TouchOption o = new TouchOption();
			o.values_ = values;
			return o;
		}

		public static TouchOption Drag(int stepX, int stepY)
		{
			TouchOption o = Create();
			o.drag_ = true;
			o.dragStepX_ = stepX;
			o.dragStepY_ = stepY;
			return o;
		}

		// A slider: the drag runs over x, y, w, h in steps.
		public static TouchOption Drag(int x, int y, int w, int h, int step)
		{
			TouchOption o = Drag(step, step);
			o.dragArea_ = new int[] { x, y, w, h };
			return o;
		}

		public TouchOption Flag(int flag)
		{
			this.flag = flag;
			return this;
		}

		public TouchOption Margin(int left, int top, int right, int bottom)
		{
			margin_ = new int[] { left, top, right, bottom };
			return this;
		}

		public TouchOption ExtendValues(int value)
		{
			extendValues_ = value;
			return this;
		}
	}
}
