// Stand-in for the game engine's Vector3 and Matrix4x4, the two engine types Balloon uses.
using System;

namespace UnityEngine
{
	public struct Vector3
	{
		public float x;
		public float y;
		public float z;
		
		public Vector3(float x, float y)
		{
			this.x = x;
			this.y = y;
			this.z = 0f;
		}
	}
	
	/// <summary>
	/// m(row)(column), applied to column vectors.
	/// </summary>
	public struct Matrix4x4
	{
		public float m00, m01, m02, m03;
		public float m10, m11, m12, m13;
		public float m20, m21, m22, m23;
		public float m30, m31, m32, m33;
		
		public static Matrix4x4 identity {
			get {
				Matrix4x4 m = new Matrix4x4();
				m.m00 = m.m11 = m.m22 = m.m33 = 1f;
				return m;
			}
		}
		
		/// <summary>
		/// The point through the matrix, divided by the projected w.
		/// </summary>
		public Vector3 MultiplyPoint(Vector3 p)
		{
			float w = m30 * p.x + m31 * p.y + m32 * p.z + m33;
			Vector3 r = new Vector3();
			r.x = (m00 * p.x + m01 * p.y + m02 * p.z + m03) / w;
			r.y = (m10 * p.x + m11 * p.y + m12 * p.z + m13) / w;
			r.z = (m20 * p.x + m21 * p.y + m22 * p.z + m23) / w;
			return r;
		}
	}
}
