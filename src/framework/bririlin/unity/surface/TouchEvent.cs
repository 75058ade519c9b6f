namespace bririlin.unity.surface
{
	// What a touch did to a component; x, y, dx, dy are in the surface's own (unscaled) units.
	public class TouchEvent
	{
		public const int DOWN = 0;
		public const int DRAG_END = 1;
		public const int CLICK = 5;
		public const int UP = 6;
		public const int DRAG = 8;
		public const int OUT = 10;
		public const int PINCH = 12;
		public const int HOLD = 13;

		public int type;
		public TouchComponent component;
		public int x, y;
		public float dx, dy;
		public float pinch;

		public TouchEvent(int type, TouchComponent component, int x, int y, float dx, float dy)
		{
			this.type = type;
			this.component = component;
			this.x = x;
			this.y = y;
			this.dx = dx;
			this.dy = dy;
		}
	}
}
