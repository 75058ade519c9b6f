using System;

namespace bririlin.unity.m3d4.util3d
{
	public static class FastMath
	{
		// The 3D library's fixed-point unit: 1.0 is 4096.
		const float ONE = 4096f;

		public static float Sqrt(float f)
		{
			return (float)Math.Sqrt(f);
		}

		public static int FloatToInnerInt(float f)
		{
			return (int)(f * ONE);
		}
	}
}
