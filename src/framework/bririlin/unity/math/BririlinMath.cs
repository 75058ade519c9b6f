using System;

namespace bririlin.unity.math
{
	public static class BririlinMath
	{
		// Point inside the rectangle [x, x+w) x [y, y+h).
		public static bool CheckHitPointRect(int px, int py, int x, int y, int w, int h)
		{
			return x <= px && px < x + w && y <= py && py < y + h;
		}

		public static bool CheckHitRect(int x1, int y1, int w1, int h1, int x2, int y2, int w2, int h2)
		{
			return x1 < x2 + w2 && x2 < x1 + w1 && y1 < y2 + h2 && y2 < y1 + h1;
		}

		// Whether segment (x1,y1)-(x2,y2) meets segment (x3,y3)-(x4,y4); the crossing point goes to xy.
		public static bool CheckHitLine(float x1, float y1, float x2, float y2, float x3, float y3, float x4, float y4, float[] xy)
		{
			float dx1 = x2 - x1, dy1 = y2 - y1, dx2 = x4 - x3, dy2 = y4 - y3;
			float d = dx1 * dy2 - dy1 * dx2;
			if (d == 0) return false;
			float s = ((x3 - x1) * dy2 - (y3 - y1) * dx2) / d;
			float t = ((x3 - x1) * dy1 - (y3 - y1) * dx1) / d;
			if (s < 0 || 1 < s || t < 0 || 1 < t) return false;
			xy[0] = x1 + dx1 * s;
			xy[1] = y1 + dy1 * s;
			return true;
		}

		// Side of the line (x1,y1)-(x2,y2) on which (px,py) lies: 1, -1, or 0 on the line.
		public static int GetLineSide(int px, int py, int x1, int y1, int x2, int y2)
		{
			return Math.Sign((long)(x2 - x1) * (py - y1) - (long)(y2 - y1) * (px - x1));
		}

		// Dot product of the vectors from (ox,oy) to (x1,y1) and to (x2,y2).
		public static int DotProduct(int ox, int oy, int x1, int y1, int x2, int y2)
		{
			return (x1 - ox) * (x2 - ox) + (y1 - oy) * (y2 - oy);
		}

		// Integer square root (floor).
		public static long Sqrt(long n)
		{
			long r = (long)Math.Sqrt(n);
			while (r * r > n) r--;
			while ((r + 1) * (r + 1) <= n) r++;
			return r;
		}
	}
}
