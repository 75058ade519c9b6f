namespace bririlin.unity.util
{
	public static class BitUtil
	{
		public static bool Check(int bits, int mask)
		{
			return (bits & mask) != 0;
		}

		public static long Join(int high, int low)
		{
			return ((long)high << 32) | (uint)low;
		}

		public static int[] Split(long value)
		{
			return new int[] { (int)(value >> 32), (int)value };
		}
	}
}
