/*
 * Static helpers check values, arrays and lists for null, emptiness and index range, and return a
 * bool or a count. When a check fails they can log a warning through Assert. The "Halt" variants
 * and showError flags only decide whether that warning is logged. Every path returns a value; none
 * throws or stops execution. List overloads copy into an array with ToArray and reuse the array
 * versions.
 */
using UnityEngine;
using System;
using System.Collections.Generic;



public static class NullHelper
{
	#region Assertion

	/// <summary>
	/// With no arguments, this logs an empty warning message.
	/// </summary>
	public static void Assert()
	{
		Assert(true, string.Empty);
	}

	public static void Assert(bool doHalt)
	{
		Assert(doHalt, string.Empty);
	}

	public static void Assert(string message)
	{
		Assert(true, message);
	}

	/// <summary>
	/// doHalt only gates the log. False returns silently; true passes message to
	/// GlobalDebug.LogWarning, and execution continues either way.
	/// </summary>
	public static void Assert(bool doHalt, string message)
	{
		if (!doHalt) return;

		GlobalDebug.LogWarning(message);
	}
	#endregion


	#region Is Null & Zero Array

	public static bool IsNull<T>(T inObject) { return IsNull<T>(inObject, false); }
	public static bool IsNullHalt<T>(T inObject) { return IsNull<T>(inObject, true); }

	/// <summary>
	/// The generic == null check is always false for a non-nullable value type T, so such values
	/// never count as null and never log.
	/// </summary>
	public static bool IsNull<T>(T inObject, bool showError)
	{
		if (inObject == null)
		{
			if (showError) Assert("Null Found!");
			return true;
		}

		return false;
	}

	/// <summary>
	/// Counts the elements that are not null, and a null array gives 0. For value-type elements
	/// every slot counts, so the result equals Length.
	/// </summary>
	public static int GetValidCount<T>(T[] inArray)
	{
		if (IsNull<T[]>(inArray))
			return 0;

		int output = 0;
		for (int i = 0; i < inArray.Length; i++)
		{
			if (IsNull<T>(inArray[i])) continue;
			output++;
		}

		return output;
	}

	public static int GetValidCount<T>(List<T> inList)
	{
		if (IsNull<List<T>>(inList))
			return 0;

		return GetValidCount<T>(inList.ToArray());
	}

	/// <summary>
	/// A null array goes through IsNullHalt, so it logs "Null Found!" whatever showError is, and
	/// counts as zero length.
	/// </summary>
	public static bool ZeroArray<T>(T[] inArray, bool showError)
	{
		if (IsNullHalt<T[]>(inArray)) return true;
		// An empty array returns true; showError only decides the warning.
		if (inArray.Length == 0)
		{
			if (showError) Assert("Zero length Array");
			return true;
		}
		return false;
	}

	/// <summary>
	/// These list overloads pass a null list on as a null array.
	/// </summary>
	public static bool ZeroArray<T>(List<T> inArray) { return ZeroArray<T>(inArray == null ? null : inArray.ToArray(), false); }
	public static bool ZeroArrayHalt<T>(T[] inArray) { return ZeroArray<T>(inArray, true); }
	public static bool ZeroArrayHalt<T>(List<T> inArray) { return ZeroArray<T>(inArray == null ? null : inArray.ToArray(), true); }
	#endregion


	#region Valid Index

	public static bool ValidIndexHalt<T>(T[] inArray, int inIndex) { return ValidIndex<T>(inArray, inIndex, true); }
	public static bool ValidIndex<T>(T[] inArray, int inIndex) { return ValidIndex<T>(inArray, inIndex, false); }

	/// <summary>
	/// The valid range is 0 to Length-1. With Length 3, index 3 fails and, when showError is set,
	/// logs "3 is out of bounds (0 - 3)". A null array fails first, under the same flag.
	/// </summary>
	public static bool ValidIndex<T>(T[] inArray, int inIndex, bool showError)
	{
		if (IsNull<T[]>(inArray, showError))
			return false;

		if (inIndex >= inArray.Length || inIndex < 0)
		{
			if (showError)
				Assert(inIndex + " is out of bounds (0 - " + inArray.Length + ")");
			return false;
		}

		return true;
	}

	// ---- List ---- 

	public static bool ValidIndexHalt<T>(List<T> inArray, int inIndex) { return ValidIndex<T>(inArray, inIndex, true); }
	public static bool ValidIndex<T>(List<T> inArray, int inIndex) { return ValidIndex<T>(inArray, inIndex, false); }
	public static bool ValidIndex<T>(List<T> inArray, int inIndex, bool showError)
	{
		if (IsNull<List<T>>(inArray, showError))
			return false;

		return ValidIndex<T>(inArray.ToArray(), inIndex, showError);
	}
	#endregion


	#region Generic Null
	/// <summary>
	/// Returns default(T): null for reference types, zero-filled for value types.
	/// </summary>
	public static T Null<T>() { return default(T); }
	#endregion
}
