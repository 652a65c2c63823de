using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Rectangle on the ground plane with a center, a width and height in scale, and a rotation in
/// radians; corners, axes, origin and the axis-aligned min/max are all derived from these and must
/// be recomputed whenever they change.
/// </summary>
public struct OBB2D
{
	#region Variables
	Vector2[] corner;
	Vector2[] axis;
	Vector2[] axisNormalized;
	float[] origin;


	Vector2 center;
	float angle;
	Vector2 scale;

	Vector2 min;
	Vector2 max;
	float minOuterRadius;
	float maxInnerRadius;

	#endregion

	#region Properties
	/// <summary>
	/// if found, square shape of all boxes can be used safely without colliding
	/// </summary>
	public float MaxInnerRadius { get { return maxInnerRadius; } }
	/// <summary>
	/// if found, square shape of all boxes will always collide
	/// </summary>
	public float MinOuterRadius { get { return minOuterRadius; } }

	public Vector2 Center { get { return center; } }
	public float Width { get { return scale.x; } }
	public float Height { get { return scale.y; } }
	public float Angle { get { return angle; } }
	public Vector2 Scale { get { return scale; } }
	public Vector2 Min { get { return min; } }
	public Vector2 Max { get { return max; } }
	public Vector2[] Axis { get { return axis; } }
	public Vector2[] AxisNormalized { get { return axisNormalized; } }
	public Vector2[] Corner { get { return corner; } }
	public float[] Origin { get { return origin; } }
	#endregion

	#region Constructor
	/// <summary>
	/// Takes position and scale from the transform's X and Z and the rotation from its Y Euler
	/// angle, converted from degrees to radians.
	/// </summary>
	public OBB2D(Transform inTransform)
	{
		center = ConvertToVec2(inTransform.position);
		scale = new Vector2(inTransform.localScale.x, inTransform.localScale.z);
		angle = (inTransform.rotation.eulerAngles.y) * Mathf.Deg2Rad;
		corner = null;
		axis = null;
		axisNormalized = null;
		origin = null;

		min = Vector2.zero;
		max = Vector2.zero;

		minOuterRadius = 0;
		maxInnerRadius = 0;

		ComputeAll();
	}


	/// <summary>
	/// Vector3 OBB2D Constructor, uses Plane XZ as Face
	/// </summary>
	/// <param name="inCenter"></param>
	/// <param name="w"></param>
	/// <param name="h"></param>
	public OBB2D(Vector3 inCenter, float w, float h)
		: this(inCenter, w, h, 0)
	{
	}

	/// <summary>
	/// Vector3 OBB2D "Square" Constructor, uses Plane XZ as Face
	/// </summary>
	/// <param name="inCenter"></param>
	/// <param name="size"></param>
	public OBB2D(Vector3 inCenter, float size)
		: this(inCenter, size, size, 0)
	{
	}

	/// <summary>
	/// Vector3 OBB2D Constructor, uses Plane XZ as Face
	/// </summary>
	/// <param name="inCenter"></param>
	/// <param name="size"></param>
	public OBB2D(Vector3 inCenter, Vector2 size)
		: this(inCenter, size.x, size.y, 0)
	{		
	}

	/// <summary>
	/// Vector3 OBB2D Constructor, uses Plane XZ as Face
	/// </summary>
	/// <param name="inCenter"></param>
	/// <param name="w"></param>
	/// <param name="h"></param>
	/// <param name="inAngle"></param>
	public OBB2D(Vector3 inCenter, float w, float h, float inAngle)
	{
		center = ConvertToVec2(inCenter);
		scale = new Vector2(w, h);
		angle = inAngle;
		corner = null;
		axis = null;
		axisNormalized = null;
		origin = null;

		min = Vector2.zero;
		max = Vector2.zero;

		minOuterRadius = 0;
		maxInnerRadius = 0;

		ComputeAll();
	}

	/// <summary>
	/// Vector2 OBB2D Constructor
	/// </summary>
	/// <param name="inCenter"></param>
	/// <param name="inWidth"></param>
	/// <param name="inHeight"></param>
	public OBB2D(Vector2 inCenter, float inWidth, float inHeight)
		: this(inCenter, inWidth, inHeight, 0)
	{
	}

	/// <summary>
	/// Vector2 OBB2D "Square" Constructor
	/// </summary>
	/// <param name="inCenter"></param>
	/// <param name="inScale"></param>
	public OBB2D(Vector2 inCenter, float inScale)
		: this(inCenter, inScale, inScale, 0)
	{
	}

	/// <summary>
	/// Vector2 OBB2D Constructor
	/// </summary>
	/// <param name="inCenter"></param>
	/// <param name="inScale"></param>
	public OBB2D(Vector2 inCenter, Vector2 inScale)
		: this(inCenter, inScale.x, inScale.y, 0)
	{
	}

	/// <summary>
	/// Vector2 OBB2D Constructor that accepts two Vector2;
	/// Vector2[0] = center, Vector2[1] = inScale;
	/// </summary>
	/// <param name="inCenterAndScale"></param>
	public OBB2D(Vector2[] inCenterAndScale)
		: this(inCenterAndScale[0], inCenterAndScale[1].x, inCenterAndScale[1].y, 0)
	{
	}

	/// <summary>
	/// Vector2 OBB2D Constructor that takes four values;
	/// </summary>
	/// <param name="inCenter"></param>
	/// <param name="inWidth"></param>
	/// <param name="inHeight"></param>
	/// <param name="inAngle"></param>
	public OBB2D(Vector2 inCenter, float inWidth, float inHeight, float inAngle)
	{
		center = inCenter;
		scale = new Vector2(inWidth, inHeight);
		angle = inAngle;
		corner = null;
		axis = null;
		axisNormalized = null;
		origin = null;

		min = Vector2.zero;
		max = Vector2.zero;

		minOuterRadius = 0;
		maxInnerRadius = 0;

		ComputeAll();
	}

	/// <summary>
	/// Builds an unrotated box around the axis-aligned bounds of every input box, e.g. boxes
	/// spanning x 0..2 and 4..6 give center x 3 and width 6. An empty list leaves min at MaxValue
	/// and max at MinValue, which gives a negative scale.
	/// </summary>
	public OBB2D(List<OBB2D> inOBB2Ds)
	{
		Vector2 inMin = new Vector2(float.MaxValue, float.MaxValue);
		Vector2 inMax = new Vector2(float.MinValue, float.MinValue);

		for (int i = 0; i < inOBB2Ds.Count; i++)
		{
			OBB2D curBox = inOBB2Ds[i];
			inMin = Vector2.Min(inMin, curBox.min);
			inMax = Vector2.Max(inMax, curBox.max);
		}


		Vector2 s = inMax - inMin;
		Vector2 c = inMin + (s / 2);
		
		center = c;
		scale = s;
		angle = 0;
		corner = null;
		axis = null;
		axisNormalized = null;
		origin = null;

		min = Vector2.zero;
		max = Vector2.zero;

		minOuterRadius = 0;
		maxInnerRadius = 0;

		ComputeAll();
	}

	public OBB2D(OBB2D inOBB2D)
	{
		center = inOBB2D.center;
		scale = inOBB2D.scale;
		angle = inOBB2D.angle;
		corner = null;
		axis = null;
		axisNormalized = null;
		origin = null;

		min = Vector2.zero;
		max = Vector2.zero;
		
		minOuterRadius = 0;
		maxInnerRadius = 0;

		ComputeAll();
	}

	/// <summary>
	/// Same bounding-box merge as the list constructor, with the same empty-input result.
	/// </summary>
	public OBB2D(OBB2D[] inOBB2Ds)
	{
		Vector2 inMin = new Vector2(float.MaxValue, float.MaxValue);
		Vector2 inMax = new Vector2(float.MinValue, float.MinValue);

		for (int i = 0; i < inOBB2Ds.Length; i++)
		{
			OBB2D curBox = inOBB2Ds[i];
			inMin = Vector2.Min(inMin, curBox.min);
			inMax = Vector2.Max(inMax, curBox.max);
		}


		Vector2 s = inMax - inMin;
		Vector2 c = inMin + (s / 2);

		center = c;
		scale = s;
		angle = 0;
		corner = null;
		axis = null;
		axisNormalized = null;
		origin = null;

		min = Vector2.zero;
		max = Vector2.zero;

		minOuterRadius = 0;
		maxInnerRadius = 0;

		ComputeAll();
	}
	#endregion

	#region Conversion Helper
	/// <summary>
	/// Converts Vector2 into Vector3. Vector2->X & Vector2->Y = plane XZ
	/// </summary>
	/// <param name="inVec2"></param>
	/// <returns></returns>
	public static Vector3 ConvertToVec3(Vector2 inVec2)
	{
		return new Vector3(inVec2.x, 0, inVec2.y);
	}

	/// <summary>
	/// Returns a Vector3 whose x is the input x and whose y is the input z; the result is used as a
	/// 2D point when assigned to a Vector2.
	/// </summary>
	public static Vector3 ConvertToVec2(Vector3 inVec3)
	{
		return new Vector3(inVec3.x, inVec3.z);
	}
	#endregion

	#region Collision
	/// <summary>
	/// Checks only this box's two edge axes against the other box's corners. A box is separated
	/// only if one of the four axes of the two boxes separates them, so Overlaps runs this from
	/// both sides.
	/// </summary>
	private bool Overlaps1Way(OBB2D other, ref OBB2DOverlap overlapResult, bool reverse)
	{
		for (int a = 0; a < 2; a++)
		{
			// Axes are scaled by 1/length², so a dot product measures the position along an edge
			// as a fraction of the edge length.
			float t = Vector2.Dot(other.corner[0], axis[a]);

			// Find the extents of this OBB2D on this axis
			float tMin = t;
			float tMax = t;

			for (int c = 1; c < 4; ++c)
			{
				t = Vector2.Dot(other.corner[c], axis[a]);

				if (t < tMin)
				{
					tMin = t;
				}
				else if (t > tMax)
				{
					tMax = t;
				}
			}


			// We have to subtract off the origin
			// See if [tMin, tMax] intersects [0, 1]
			if ((tMin > 1 + origin[a]) || (tMax < origin[a]))
			{
				// There was no intersection along this dimension;
				// the boxes cannot possibly overlap.
				return false;
			}

			float left, right;

			// Calculate the distances of each of the tests
			left = (1 + origin[a] - tMin) * scale[a];
			right = (tMax - origin[a]) * scale[a];

			// When called from the other box, directions are flipped so the push always refers to
			// the same box.
			Vector2 axisDir = reverse ? -axisNormalized[a] : axisNormalized[a];
			// The minimum length of the vector is the smallest overlap found
			if (left > 0 && left < overlapResult.Min)
			{
				// Adds 0.001 so that after the push the boxes are slightly apart instead of
				// exactly touching, where they would still test as overlapping.
				overlapResult.Min = left + 0.001f;
				overlapResult.axisNormalized = axisDir;
				overlapResult.sourceOBB2D = this;
			}


			if (right > 0 && right < overlapResult.Min)
			{
				overlapResult.Min = right + 0.001f;
				overlapResult.axisNormalized = -axisDir;
				overlapResult.sourceOBB2D = this;
			}
		}


		return true;
	}

	/// <summary>
	/// Tests against the axis-aligned bounds, not the rotated shape; points on the edge count as
	/// inside.
	/// </summary>
	public bool Within(Vector2 inPos)
	{
		if (inPos.x < min.x)
			return false;
		else if (inPos.x > max.x)
			return false;
		else if (inPos.y < min.y)
			return false;
		else if (inPos.y > max.y)
			return false;

		return true;
	}

	/// <summary>
	/// Splits along the point's x and y into axis-aligned pieces. Rotation is dropped, so this fits
	/// only unrotated boxes. A point outside or on a corner returns the box unchanged.
	/// </summary>
	public static OBB2D[] Split(OBB2D inOBB2D, Vector2 inPos)
	{
		if (!inOBB2D.Within(inPos))
			return new OBB2D[1] { inOBB2D };

		OBB2D[] output;
		Vector2 a, b;

		bool isXAligned = false;
		bool isYAligned = false;

		// Exact float equality: a point only close to an edge is treated as interior and gives
		// four pieces, some of them very thin.
		if (inPos.x == inOBB2D.Min.x || inPos.x == inOBB2D.Max.x)
			isXAligned = true;

		if (inPos.y == inOBB2D.Min.y || inPos.y == inOBB2D.Max.y)
			isYAligned = true;

		if (isXAligned && isYAligned) // Found on one of corners, cannot split, abort
		{
			return new OBB2D[1] { inOBB2D };
		}
		else if (isXAligned) // only x aligned, split in two one on left & right side
		{
			output = new OBB2D[2];
			a = new Vector2(inOBB2D.Min.x, inPos.y);
			b = new Vector2(inOBB2D.Max.x, inOBB2D.Max.y);
			output[0] = new OBB2D(GetCenterAndScale(a, b));

			a = new Vector2(inOBB2D.Min.x, inOBB2D.Min.y);
			b = new Vector2(inOBB2D.Max.x, inPos.y);
			output[1] = new OBB2D(GetCenterAndScale(a, b));
		}
		else if (isYAligned) // only y aligned, split in two one on top & bottom side
		{
			output = new OBB2D[2];
			a = new Vector2(inOBB2D.Min.x, inOBB2D.Min.y);
			b = new Vector2(inPos.x, inOBB2D.Max.y);
			output[0] = new OBB2D(GetCenterAndScale(a, b));

			a = new Vector2(inPos.x, inOBB2D.Min.y);
			b = new Vector2(inOBB2D.Max.x, inOBB2D.Max.y);
			output[1] = new OBB2D(GetCenterAndScale(a, b));
		}
		else // split in four
		{
			output = new OBB2D[4];
			a = new Vector2(inOBB2D.Min.x, inPos.y);
			b = new Vector2(inPos.x, inOBB2D.Max.y);
			output[0] = new OBB2D(GetCenterAndScale(a, b));

			a = new Vector2(inPos.x, inPos.y);
			b = new Vector2(inOBB2D.Max.x, inOBB2D.Max.y);
			output[1] = new OBB2D(GetCenterAndScale(a, b));

			a = new Vector2(inPos.x, inOBB2D.Min.y);
			b = new Vector2(inOBB2D.Max.x, inPos.y);
			output[2] = new OBB2D(GetCenterAndScale(a, b));

			a = new Vector2(inOBB2D.Min.x, inOBB2D.Min.y);
			b = new Vector2(inPos.x, inPos.y);
			output[3] = new OBB2D(GetCenterAndScale(a, b));
		}


		return output;

	}

	#endregion

	#region Private Functions
	/// <summary>
	/// Compute values
	/// </summary>
	private void ComputeAll()
	{
		UpdateValues();
		ComputeAxes();
		ComputeOrigin();
	}

	/// <summary>
	/// Compute axes
	/// </summary>
	private void ComputeAxes()
	{
		axis = new Vector2[2];
		// Edges from corner 0: axis 0 runs along the width side and axis 1 along the height side.
		// This relies on the corner order set in UpdateValues.
		axis[0] = corner[1] - corner[0];
		axis[1] = corner[3] - corner[0];


		axisNormalized = new Vector2[2];
		for (int i = 0; i < axis.Length; ++i)
		{
			// Make the length of each axis 1/edge length so we know any
			// dot product must be less than 1 to fall within the edge.
			axis[i] /= axis[i].sqrMagnitude;
			axisNormalized[i] = axis[i].normalized;
		}
	}

	/// <summary>
	/// Compute origin
	/// </summary>
	private void ComputeOrigin()
	{
		origin = new float[2];
		for (int i = 0; i < 2; ++i)
		{
			// Where corner 0 sits along each scaled axis, so overlap tests can compare ranges
			// against [origin, origin + 1].
			origin[i] = Vector2.Dot(corner[0], axis[i]);
		}
	}

	/// <summary>
	/// Updates the bounds.
	/// </summary>
	private void UpdateBounds()
	{
		float[] cornerXs = new float[] { corner[0].x, corner[1].x, corner[2].x, corner[3].x };
		float[] cornerYs = new float[] { corner[0].y, corner[1].y, corner[2].y, corner[3].y };

		Vector2 inMin = new Vector2(cornerXs[ArrayFunc.MinIndex(cornerXs)], cornerYs[ArrayFunc.MinIndex(cornerYs)]);
		Vector2 inMax = new Vector2(cornerXs[ArrayFunc.MaxIndex(cornerXs)], cornerYs[ArrayFunc.MaxIndex(cornerYs)]);

		min = inMin;
		max = inMax;
		// Distance from the center to the min corner of the axis-aligned bounds, which for an
		// unrotated box is its half-diagonal.
		minOuterRadius = Vector2.Distance(center, min);
		maxInnerRadius = Mathf.Min(Scale.x / 2, Scale.y / 2);
	}

	/// <summary>
	/// Updates the values.
	/// </summary>
	private void UpdateValues()
	{
		Vector2 X = new Vector2(1, 0);
		Vector2 Y = new Vector2(0, 1);
		// Any angle but zero rotates the box, negative ones the other way.
		if (angle != 0.0f)
		{
			X = new Vector2(Mathf.Cos(angle), -Mathf.Sin(angle));
			Y = new Vector2(Mathf.Sin(angle), Mathf.Cos(angle));
		}


		X *= scale.x / 2;
		Y *= scale.y / 2;
		corner = new Vector2[4];
		// Corner order 0, 1, 2, 3 walks around the rectangle. ComputeAxes, GetRelativePosition and
		// Draw all rely on this order.
		corner[0] = center + X - Y;
		corner[1] = center - X - Y;
		corner[2] = center - X + Y;
		corner[3] = center + X + Y;



		UpdateBounds();
	}
	#endregion

	#region  Public Functions
	/// <summary>
	/// Order of the inputs does not matter for the size, but the center is measured from inMin, so
	/// inMin must really be the lower corner.
	/// </summary>
	public static Vector2[] GetCenterAndScale(Vector2 inMin, Vector2 inMax)
	{
		float width = Mathf.Abs(inMax.x - inMin.x);
		float height = Mathf.Abs(inMax.y - inMin.y);
		Vector2 newScale = new Vector2(width, height);
		return new Vector2[2] { inMin + newScale / 2, newScale };
	}

	/// <summary>
	/// Scales the OBB to a square, maxing x,y
	/// </summary>
	public void MakeSquareMax()
	{
		float maxScale = Mathf.Max(scale.x, scale.y);
		SetScale(new Vector2(maxScale, maxScale));
	}


	public void SetScale(Vector2 inScale)
	{
		scale = inScale;
		ComputeAll();
	}
	public void SetRotation(float inAngle)
	{
		angle = inAngle;
		ComputeAll();
	}

	public void Rotate(float inAngle)
	{
		angle += inAngle;
		ComputeAll();
	}

	public void Move(Vector3 offset)
	{
		Move(new Vector2(offset.x, offset.z));
	}

	/// <summary>
	/// Moving only shifts the box, so the corners and origin are recomputed while the axes are
	/// kept.
	/// </summary>
	public void Move(Vector2 offset)
	{
		center += offset;
		UpdateValues();
		ComputeOrigin();
	}

	public void SetPosition(Vector2 inCenter)
	{
		center = inCenter;
		UpdateValues();
		ComputeOrigin();
	}

	public void SetPosition(Vector3 inCenter)
	{
		SetPosition(new Vector2(inCenter.x, inCenter.z));
	}
	#endregion

	#region Overlap Testing Interface

	public bool Overlaps(OBB2D other)
	{
		OBB2DOverlap temp = new OBB2DOverlap();
		return Overlaps(other, ref temp);
	}

	/// <summary>
	/// The result only has content if both directions find overlap; the shared Min keeps the
	/// smaller push found across all four axes.
	/// </summary>
	public bool Overlaps(OBB2D other, ref OBB2DOverlap overlapResult)
	{
		if (!Overlaps1Way(other, ref overlapResult, false))
		{
			return false;
		}

		if (!other.Overlaps1Way(this, ref overlapResult, true))
		{
			return false;
		}

		return true;
	}
	#endregion

	public Vector2 GetRelativePosition(Vector2 p_relPos)
	{
		// A default-constructed struct has no corners, so this returns zero rather than throwing.
		if (corner == null || corner.Length == 0)
			return Vector2.zero;
		else
			return corner[0] + (corner[1] - corner[0]) * p_relPos.x + (corner[3] - corner[0]) * p_relPos.y;
	}

	public void Draw(Color color) { Draw(color, true); }
	/// <summary>
	/// flip maps 2D (x, y) to world (x, 0, y). Without it, the corners are drawn on the XY plane.
	/// </summary>
	public void Draw(Color inColor, bool flip)
	{
		Vector3 a, b;
		for (int i = 0; i < 3; i++)
		{
			a = corner[i];
			b = corner[i + 1];
			if (flip)
			{
				a = new Vector3(a.x, 0, a.y);
				b = new Vector3(b.x, 0, b.y);
			}
			DrawHelper.DrawCube(a, 0.5f, Color.Lerp(Color.green, Color.red, i / 3f));
			GlobalDebug.DrawLine(a, b, inColor);
		}

		a = corner[3];
		b = corner[0];
		if (flip)
		{
			a = new Vector3(a.x, 0, a.y);
			b = new Vector3(b.x, 0, b.y);
		}
		DrawHelper.DrawCube(a, 0.5f, Color.red);
		GlobalDebug.DrawLine(a, b, inColor);
	}
}
