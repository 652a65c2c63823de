/*
 * Resolves a box against a set of static boxes using OBB2D.Overlaps, which fills an OBB2DOverlap
 * with the smallest penetration depth and a push axis. QueryIntersects only reports whether any
 * box overlaps. GetOffset and GetSafePos push the box out of each hit in array order by
 * -axisNormalized * Min. QueryMoveToVec2 picks one correction that leaves the box clear, or else
 * falls back to fromPos. Debug drawing runs only when ApplicationGlobals.DebugDraw is set.
 */
using UnityEngine;
using System;

public class OBB2DCollision
{
	public static bool QueryIntersects(OBB2D inOBB2D, OBB2D[] collisionBoxes)
	{
		for (int i = 0; i < collisionBoxes.Length; i++)
		{
			OBB2DOverlap overlap = new OBB2DOverlap();
			bool intersects = inOBB2D.Overlaps(collisionBoxes[i], ref overlap);
			if (intersects)
				return true;
		}
		return false;
	}

	public static bool QueryMoveToVec3(OBB2D toOBB2D, Vector3 toPos, Vector3 fromPos, OBB2D[] collisionBoxes, ref Vector3 result)
	{
		Vector2 result2 = Vector2.zero;
		bool intersects = OBB2DCollision.QueryMoveToVec2(toOBB2D, OBB2D.ConvertToVec2(toPos), OBB2D.ConvertToVec2(fromPos), collisionBoxes, ref result2);
		result = OBB2D.ConvertToVec3(result2);

		return intersects;
	}


	/// <summary>
	/// toOBB2D is a struct copy, so Move changes only the local box and the caller's box stays put.
	/// Each later test sees the box as moved by earlier pushes, and the result is the total
	/// displacement.
	/// </summary>
	public static Vector2 GetOffset(OBB2D toOBB2D, OBB2D[] collisionBoxes)
	{
		Vector2 center = toOBB2D.Center;
		for (int i = 0; i < collisionBoxes.Length; i++)
		{
			OBB2DOverlap overlap = new OBB2DOverlap();
			bool intersects = toOBB2D.Overlaps(collisionBoxes[i], ref overlap);

			if (ApplicationGlobals.DebugDraw && !intersects)
			{
				collisionBoxes[i].Draw(Color.red * new Color(1, 1, 1, 0.2f));
			}

			if (intersects)
			{
				if (ApplicationGlobals.DebugDraw)
				{
					collisionBoxes[i].Draw(Color.red * new Color(1, 1, 1, 0.5f));
				}
				toOBB2D.Move(-overlap.axisNormalized * overlap.Min);
			}
		}

		return toOBB2D.Center - center;
	}

	public static Vector2 GetSafePos(OBB2D toOBB2D, OBB2D[] collisionBoxes, Vector2 fromPos)
	{
		OBB2D movedToOBB2D = new OBB2D(toOBB2D);

		for (int i = 0; i < collisionBoxes.Length; i++)
		{
			OBB2DOverlap overlap = new OBB2DOverlap();
			bool intersects = movedToOBB2D.Overlaps(collisionBoxes[i], ref overlap);

			if (ApplicationGlobals.DebugDraw && !intersects)
			{
				collisionBoxes[i].Draw(Color.red * new Color(1, 1, 1, 0.2f));
			}

			if (intersects)
			{
				if (ApplicationGlobals.DebugDraw)
				{
					collisionBoxes[i].Draw(Color.red * new Color(1, 1, 1, 0.5f));
				}
				movedToOBB2D.Move(-overlap.axisNormalized * overlap.Min);
			}
		}

		return movedToOBB2D.Center;
	}

	/// <summary>
	/// The returned bool is true whenever any box overlapped, even when a correction was found;
	/// result carries the position to use.
	/// </summary>
	public static bool QueryMoveToVec2(OBB2D toOBB2D, Vector2 toPos, Vector2 fromPos, OBB2D[] collisionBoxes, ref Vector2 result)
	{
		OBB2DOverlap closestCollisionOverlap = new OBB2DOverlap();
		bool hasIntersection = false;
		bool intersects = false;
		bool didCorrect = false;
		OBB2D toOBB2DCorrected;
		for (int i = 0; i < collisionBoxes.Length; i++)
		{
			if (ApplicationGlobals.DebugDraw)
			{
				collisionBoxes[i].Draw(new Color(1, 0, 0, 0.5f));
			}

			OBB2DOverlap curOverlap = new OBB2DOverlap();
			intersects = toOBB2D.Overlaps(collisionBoxes[i], ref curOverlap);

			if (intersects)
			{
				hasIntersection = true;

				// A fresh overlap's Min reads float.MaxValue, so the first hit always passes;
				// later hits deeper than the accepted one are skipped.
				if (closestCollisionOverlap.Min < curOverlap.Min)
					continue;



				Vector2 tempCorrectedPos = toPos - curOverlap.axisNormalized * curOverlap.Min;
				// The candidate is built at toPos, not at toOBB2D's center, and with angle 0
				// whatever toOBB2D's angle is.
				toOBB2DCorrected = new OBB2D(tempCorrectedPos, toOBB2D.Scale);

				if (ApplicationGlobals.DebugDraw)
				{
					toOBB2D.Draw(Color.magenta);
				}

				if (ApplicationGlobals.DebugDraw)
				{
					toOBB2DCorrected.Draw(Color.yellow);
				}

				// With a single box the candidate is not rechecked; with more, overlapping any
				// box, including the one just hit, rejects it.
				if (collisionBoxes.Length > 1 && QueryIntersects(toOBB2DCorrected, collisionBoxes))
					continue;


				didCorrect = true;
				closestCollisionOverlap = curOverlap;

				if (ApplicationGlobals.DebugDraw)
				{
					collisionBoxes[i].Draw(Color.cyan);
				}			
			}
		}

		if (!hasIntersection)
		{
			result = toPos;
			return hasIntersection;
		}
		else if (!didCorrect) // stuck in wall, and cannot correct, static collision, return fromPos
		{			
			result = fromPos;
			return hasIntersection;
		}

		// With toPos (5,0), axisNormalized (1,0) and Min 0.501 (the depth plus Overlaps1Way's
		// 0.001 margin), the result is (4.499,0).
		result = toPos - closestCollisionOverlap.axisNormalized * closestCollisionOverlap.Min;
		toOBB2DCorrected = new OBB2D(result, toOBB2D.Scale);

		if (ApplicationGlobals.DebugDraw)
		{
			toOBB2DCorrected.Draw(Color.green);
		}

		return hasIntersection;
	}
}
