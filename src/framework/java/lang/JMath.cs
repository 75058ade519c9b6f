using System;

namespace java.lang
{
	public static class JMath
	{
		public static int Abs(int a)
		{
			return a < 0 ? -a : a;
		}

		public static long Abs(long a)
		{
			return a < 0 ? -a : a;
		}

		public static float Abs(float a)
		{
			return Math.Abs(a);
		}

		public static double Sqrt(double a)
		{
			return Math.Sqrt(a);
		}
	}
}
