namespace bririlin.unity.surface
{
	// A touchable area a surface registers while it draws, in the surface's own units.
	public class TouchComponent
	{
		public int id;
		public int value;
		public int x, y, width, height;
		public int paintX = int.MaxValue, paintY = int.MaxValue;
		public TouchOption option;

		public TouchComponent(int id, int x, int y, int width, int height, int value, TouchOption option)
		{
			this.id = id;
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
			this.value = value;
			this.option = option;
		}

		// Where the component's picture was drawn (for effects).
		public void SetPaint(int x, int y)
		{
			paintX = x;
			paintY = y;
		}

		public long GetKey() { return ((long)id << 32) | (uint)value; }

		public static int GetId(long key) { return (int)(key >> 32); }

		internal bool IsDrag() { return option != null && option.drag_; }

		internal bool Contains(float px, float py)
		{
			int[] m = option != null ? option.margin_ : new int[4];
			return px >= x - m[0] && py >= y - m[1] && px < x + width + m[2] && py < y + height + m[3];
		}
	}
}
