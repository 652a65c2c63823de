// Stand-in for UnityEngine.Matrix4x4 (Unity 3.5/4.x API): column vectors, mRC = row R, column C.
namespace UnityEngine
{
	public struct Matrix4x4
	{
		public float m00, m10, m20, m30;
		public float m01, m11, m21, m31;
		public float m02, m12, m22, m32;
		public float m03, m13, m23, m33;

		public static Matrix4x4 TRS(Vector3 p_pos, Quaternion p_q, Vector3 p_s)
		{
			Vector3 l_x = p_q * new Vector3(p_s.x, 0f, 0f);
			Vector3 l_y = p_q * new Vector3(0f, p_s.y, 0f);
			Vector3 l_z = p_q * new Vector3(0f, 0f, p_s.z);
			Matrix4x4 l_m = new Matrix4x4();
			l_m.m00 = l_x.x; l_m.m10 = l_x.y; l_m.m20 = l_x.z;
			l_m.m01 = l_y.x; l_m.m11 = l_y.y; l_m.m21 = l_y.z;
			l_m.m02 = l_z.x; l_m.m12 = l_z.y; l_m.m22 = l_z.z;
			l_m.m03 = p_pos.x; l_m.m13 = p_pos.y; l_m.m23 = p_pos.z;
			l_m.m33 = 1f;
			return l_m;
		}

		public void SetTRS(Vector3 p_pos, Quaternion p_q, Vector3 p_s)
		{
			this = TRS(p_pos, p_q, p_s);
		}

		public Vector3 MultiplyPoint3x4(Vector3 p_v)
		{
			return new Vector3(m00 * p_v.x + m01 * p_v.y + m02 * p_v.z + m03,
				m10 * p_v.x + m11 * p_v.y + m12 * p_v.z + m13,
				m20 * p_v.x + m21 * p_v.y + m22 * p_v.z + m23);
		}
	}
}
