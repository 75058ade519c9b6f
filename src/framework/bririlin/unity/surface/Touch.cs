namespace bririlin.unity.surface
{
	// The pointer in one frame, at logical screen coordinates.
	public struct Touch
	{
		public bool down;
		public int x, y;

		public Touch(bool down, int x, int y)
		{
			this.down = down;
			this.x = x;
			this.y = y;
		}
	}
}
