using System;

namespace bririlin.unity.ui
{
	public class Matrix
	{
		internal float a_ = 1, b_, c_, d_ = 1, tx_, ty_;

		public static Matrix Translate(float x, float y)
		{
			return new Matrix { tx_ = x, ty_ = y };
		}

		public static Matrix Scale(float sx, float sy)
		{
			return Scale(sx, sy, 0, 0);
		}

		public static Matrix Scale(float sx, float sy, float cx, float cy)
		{
			return new Matrix { a_ = sx, d_ = sy, tx_ = cx - cx * sx, ty_ = cy - cy * sy };
		}

		public static Matrix Rotate(float degree, float cx, float cy)
		{
			float r = degree * (float)Math.PI / 180f, cos = (float)Math.Cos(r), sin = (float)Math.Sin(r);
			return new Matrix { a_ = cos, b_ = sin, c_ = -sin, d_ = cos, tx_ = cx - cx * cos + cy * sin, ty_ = cy - cx * sin - cy * cos };
		}

		// this applied after m: (this * m)
		internal Matrix Multiply(Matrix m)
		{
			return new Matrix {
				a_ = a_ * m.a_ + c_ * m.b_, b_ = b_ * m.a_ + d_ * m.b_,
				c_ = a_ * m.c_ + c_ * m.d_, d_ = b_ * m.c_ + d_ * m.d_,
				tx_ = a_ * m.tx_ + c_ * m.ty_ + tx_, ty_ = b_ * m.tx_ + d_ * m.ty_ + ty_,
			};
		}

		internal float X(float x, float y) { return a_ * x + c_ * y + tx_; }
		internal float Y(float x, float y) { return b_ * x + d_ * y + ty_; }
	}
}
