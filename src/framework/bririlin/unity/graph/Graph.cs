using System.Numerics;

namespace bririlin.unity.graph
{
	public static class Graph
	{
		// Easing curves: 0 is linear, positive values ease out (fast start), negative ease in; 100 is a full quadratic.
		public const int LINEAR = 0;
		public const int R_OUT = 100;

		// The value between start and end at frame of max (clamped).
		public static int Easing(int start, int end, int max, int frame, int curve = LINEAR)
		{
			return start + (int)((end - start) * Rate(frame, max, curve));
		}

		public static float Easing(float start, float end, float max, float frame, float curve = LINEAR)
		{
			return start + (float)((end - start) * Rate(frame, max, curve));
		}

		public static T Easing<T>(T start, T end, int max, int frame, int curve) where T : INumber<T>
		{
			return start + T.CreateTruncating(double.CreateTruncating(end - start) * Rate(frame, max, curve));
		}

		static double Rate(double frame, double max, double curve)
		{
			if (max <= 0 || frame >= max) return 1;
			if (frame <= 0) return 0;
			double t = frame / max;
			return t + curve / 100 * t * (1 - t);
		}

		// Quadratic Bezier from (x0,y0) through control (x1,y1) to (x2,y2); t from 0 to 4096. Into ret when given.
		public static int[] Bezier(int x0, int y0, int x1, int y1, int x2, int y2, int t, int[] ret = null)
		{
			if (ret == null) ret = new int[2];
			long u = 4096 - t;
			ret[0] = (int)((u * u * x0 + 2 * u * t * x1 + (long)t * t * x2) >> 24);
			ret[1] = (int)((u * u * y0 + 2 * u * t * y1 + (long)t * t * y2) >> 24);
			return ret;
		}
	}
}
