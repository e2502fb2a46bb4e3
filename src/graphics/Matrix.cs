using System;

namespace bririlin.unity.graphics
{
	/// <summary>
	/// A 2-D affine transform: x' = a * x + c * y + e, y' = b * x + d * y + f.
	/// </summary>
	public class Matrix
	{
		/// <summary>
		/// The scratch matrix the Temporary methods return. Whoever keeps it must copy it.
		/// </summary>
		private static Matrix temporary_ = new Matrix();
		
		private float a_ = 1f;
		private float b_ = 0f;
		private float c_ = 0f;
		private float d_ = 1f;
		private float e_ = 0f;
		private float f_ = 0f;
		
		public Matrix()
		{
		}
		
		public Matrix(Matrix from)
		{
			Set(from.a_, from.b_, from.c_, from.d_, from.e_, from.f_);
		}
		
		/// <summary>
		/// Scales by sx, sy about the point px, py.
		/// </summary>
		public static Matrix ScaleTemporary(float sx, float sy, float px, float py)
		{
			temporary_.Set(sx, 0f, 0f, sy, px - sx * px, py - sy * py);
			return temporary_;
		}
		
		public static Matrix TranslateTemporary(float tx, float ty)
		{
			temporary_.Set(1f, 0f, 0f, 1f, tx, ty);
			return temporary_;
		}
		
		public bool IsIdentity()
		{
			return a_ == 1f && b_ == 0f && c_ == 0f && d_ == 1f && e_ == 0f && f_ == 0f;
		}
		
		public void MapPoints(ref float x, ref float y)
		{
			float mx = a_ * x + c_ * y + e_;
			y = b_ * x + d_ * y + f_;
			x = mx;
		}
		
		/// <summary>
		/// Makes this matrix apply m first, then what it did before.
		/// </summary>
		public void Concat(Matrix m)
		{
			Set(a_ * m.a_ + c_ * m.b_, b_ * m.a_ + d_ * m.b_,
				a_ * m.c_ + c_ * m.d_, b_ * m.c_ + d_ * m.d_,
				a_ * m.e_ + c_ * m.f_ + e_, b_ * m.e_ + d_ * m.f_ + f_);
		}
		
		private void Set(float a, float b, float c, float d, float e, float f)
		{
			a_ = a;
			b_ = b;
			c_ = c;
			d_ = d;
			e_ = e;
			f_ = f;
		}
	}
}
