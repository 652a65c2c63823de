/*
 * Static helpers for lists, arrays and dictionaries: shuffling, element-wise equality, cartesian
 * combinations, null-tolerant add, remove, contains and clear, padding and filling, scaling of
 * numeric lists, overlap tests, key-driven sorting, array slicing and merging, and min or max
 * searches. Many mutators take the collection by ref so that a null one can be created in place by
 * the Contains overloads when their init flag is set, which AddUniqueConfirm relies on. The four-,
 * three- and two-argument CombineArray overloads all end in the five-argument one, and the short
 * list and array Contains overloads pass a limit of -1 to the limit-aware versions.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq.Expressions;

public static class ArrayFunc
{
    /// <summary>
    /// Shared by both Shuffle overloads, so successive calls continue one random sequence instead
    /// of creating a new generator each time.
    /// </summary>
    private static System.Random random = new System.Random();

    /// <summary>
    /// Shuffles in place by walking from the last index down and swapping each slot with a random
    /// slot at or below it (Fisher–Yates), which gives every ordering the same chance; lists of
    /// zero or one item are left untouched.
    /// </summary>
    public static void Shuffle<T>(List<T> list)
    {
	    if (list.Count > 1)
	    {
			for (int i = list.Count - 1; i >= 0; i--)
			{
			    T temp = list[i];
			    // Next(i + 1) returns 0 to i inclusive, so an element may stay where it is; for i
			    // = 3 the partner is one of indices 0 to 3.
			    int randomIndex = random.Next(i + 1);
			    list[i] = list[randomIndex];
			    list[randomIndex] = temp;
			}
		}
    }

    /// <summary>
    /// Array twin of the list Shuffle, with the same downward swap walk.
    /// </summary>
    public static void Shuffle<T>(T[] list)
    {
	    if (list.Length > 1)
	    {
			for (int i = list.Length - 1; i >= 0; i--)
			{
			    T temp = list[i];
			    int randomIndex = random.Next(i + 1);
			    list[i] = list[randomIndex];
			    list[randomIndex] = temp;
			}
		}
    }

    /// <summary>
    /// Compares element by element in order with Equals. Two null lists are equal.
    /// </summary>
    public static bool AllEqual<T>(List<T> listA, List<T> listB) 
    {
		if (listA == null && listB == null) 
		{
			return true;
		}
		
		// A null list never equals a non-null one, even an empty one.
		if (listA == null && listB != null) 
		{
			return false;
		}
		
		if (listB == null && listA != null) 
		{
			return false;
		}
		
		if (listA.Count != listB.Count) 
		{
			return false;
		}
		
		for(int i = 0; i < listA.Count; i++) 
		{
			// Equals is called on listA's item, so the element type's own Equals decides; for
			// reference types without an override this is identity.
			if (!listA[i].Equals(listB[i])) 
			{
				return false;
			}
		}
		
		return true;
	}
	
	/// <summary>
	/// Builds the cartesian product of the sets by pairing every item of the first set with every
	/// combination of the remaining sets, keeping one item per set in set order. For [[a,b],[1,2]]
	/// the result is [a,1],[a,2],[b,1],[b,2]; the count is the product of the set sizes, so any
	/// empty set yields no combinations.
	/// </summary>
	public static List<List<T>> GetAllCombinations<T>(List<List<T>> allSourceSets){
        List<List<T>> results = new List<List<T>>();

        if (allSourceSets == null || allSourceSets.Count == 0)
            return results;

        // With a single set each item is a combination of its own.
        if (allSourceSets.Count == 1){
            allSourceSets[0].ForEach(item => results.Add(new List<T> { item }));
            return results;
        }


        // Recurses on the tail, so recursion depth equals the number of sets; GetRange copies only
        // the outer list, not the inner sets.
        List<List<T>> sourceWithoutHeadCombinations = GetAllCombinations(allSourceSets.GetRange(1, allSourceSets.Count - 1));

        List<List<T>> combinations = new List<List<T>>();

        foreach (T sourceItem in allSourceSets[0]){
			foreach (List<T> set in sourceWithoutHeadCombinations)
            {
                List<T> newCombination = new List<T>();
                newCombination.Add(sourceItem);
                newCombination.AddRange(set);
                combinations.Add(newCombination);
            }
        }

        results.AddRange(combinations);

        return results;
	
	}

    #region Add/Remove

    /// <summary>
    /// Appends each item of in_items that in_list lacks, in in_items' order; a null or empty
    /// in_items, or a null in_list, leaves everything unchanged.
    /// </summary>
    public static void AddUnique<T>(ref List<T> in_list, List<T> in_items)
    {
        if (in_items == null || in_items.Count == 0)
        {
            return;
        }

        if (in_list == null)
        {
            return;
        }

        InitializeConfirm(ref in_list);

        // Only the entries present before this call are searched, so repeats inside in_items are
        // all appended: [1] with [2,2] becomes [1,2,2].
        int listCount = in_list.Count;

        for (int i = 0;i < in_items.Count;i++)
        {
            if (Contains(ref in_list, in_items[i], listCount, false))
            {
                continue;
            }

            in_list.Add(in_items[i]);
        }
    }

    /// <summary>
    /// For each entry of in_items the first matching element of in_list is removed, so listing a
    /// value twice in in_items removes up to two copies.
    /// </summary>
    public static void Remove<T>(ref List<T> in_list, List<T> in_items)
    {
        if (in_list == null || in_list.Count == 0)
        {
            return;
        }

        if (in_items == null || in_items.Count == 0)
        {
            return;
        }

        for (int i = 0; i < in_items.Count; i++)
        {
            if (!in_list.Contains(in_items[i]))
            {
                continue;
            }

            in_list.Remove(in_items[i]);
        }
    }

    /// <summary>
    /// Adds the pair only when the key is absent and reports whether it did; a null dictionary is
    /// created first through Contains with init set, so the Add never meets null.
    /// </summary>
    public static bool AddUniqueConfirm<T, U>(ref Dictionary<T, U> in_dict, T in_key, U in_value)
    {
        if (ArrayFunc.Contains(ref in_dict, in_key, true))
        {
            return false;
        }

        in_dict.Add(in_key, in_value);

        return true;
    }

    /// <summary>
    /// List version: appends in_item only if absent, creating a null list first; on a duplicate it
    /// returns false and changes nothing.
    /// </summary>
    public static bool AddUniqueConfirm<T>(ref List<T> in_list, T in_item)
    {
        if (Contains(ref in_list, in_item, true))
        {
            return false;
        }

        in_list.Add(in_item);

        return true;
    }

    /// <summary>
    /// Removes the first occurrence of in_item and returns true, or returns false when the list is
    /// null or lacks it.
    /// </summary>
    public static bool RemoveConfirm<T>(ref List<T> in_list, T in_item)
    {
        if (ArrayFunc.Contains(in_list, in_item))
        {
            in_list.Remove(in_item);

            return true;
        }

        return false;
    }

    #endregion Add/Remove

    #region Initialize/Clear

    /// <summary>
    /// Creates a list only when the reference is null and returns true in that case; an existing
    /// list, even an empty one, is kept and false is returned.
    /// </summary>
    public static bool InitializeConfirm<T>(ref List<T> in_list)
    {
        if (in_list != null)
        {
            return false;
        }

        in_list = new List<T>();

        return true;
    }

    /// <summary>
    /// Dictionary counterpart of the list InitializeConfirm.
    /// </summary>
    public static bool InitializeConfirm<T, U>(ref Dictionary<T, U> in_dic)
    {
        if (in_dic != null)
        {
            return false;
        }

        in_dic = new Dictionary<T, U>();

        return true;
    }


    /// <summary>
    /// Empties the dictionary in place, keeping the same instance; null is ignored.
    /// </summary>
    public static void Clear<T, U>(ref Dictionary<T, U> in_dict)
    {
        if (in_dict == null)
        {
            return;
        }

        in_dict.Clear();
    }

    public static void Clear<T>(ref List<T> inArray)
    {
        if (inArray == null)
        {
            return;
        }

        inArray.Clear();
    }

    #endregion Initialize/Clear
    
    

    #region Fill/Pad

    /// <summary>
    /// Appends fillValue until the list holds newSize items, creating the list if null; it never
    /// shortens. From 2 items with newSize 5, diff is 3 and three copies are added.
    /// </summary>
    public static void Pad<T>(ref List<T> in_list, int newSize, T fillValue)
    {
        if (in_list == null)
        {
            in_list = new List<T>();
        }

        int diff = newSize - in_list.Count;

        if (diff <= 0)
        {
            return;
        }

        T[] newItems;

        GetFilled(diff, fillValue, out newItems);
        in_list.AddRange(newItems);
    }

    /// <summary>
    /// Overwrites every existing slot without changing the length; the array overload below does
    /// the same for arrays.
    /// </summary>
    public static void Fill<T>(ref List<T> in_list, T fillValue)
    {
        if (in_list == null || in_list.Count == 0)
        {
            return;
        }

        for (int i = 0; i < in_list.Count; i++)
        {
            in_list[i] = fillValue;
        }
    }

    public static  void Fill<T>(ref T[] in_array, T fillValue)
    {
        if (in_array == null ||  in_array.Length == 0)
        {
            return;
        }

        for (int i = 0; i < in_array.Length; i++)
        {
            in_array[i] = fillValue;
        }
    }

    #endregion Fill/Pad

    #region Math

    /// <summary>
    /// Sums with a float accumulator; an empty list gives 0.
    /// </summary>
    public static float Total(List<float> inList)
    {
        float tot = 0;

        for (int i = 0; i < inList.Count; i++)
        {
            tot += inList[i];
        }

        return tot;
    }

    public static void Multiply(ref List<float> inList, float byValue)
    {
        for (int i = 0; i < inList.Count; i++)
        {
            inList[i] *= byValue;
        }
    }

    /// <summary>
    /// Maps each value from listMin..listMax onto resultMin..resultMax and rounds to the nearest
    /// int. The value, listMin and the span listTot go to FloatFunc.GetScaledZeroToOne, whose
    /// factor is multiplied by range and offset by resultMin: a factor of 0.5 with resultMin 0 and
    /// resultMax 10 gives 5. The caller supplies the list bounds instead of having them searched.
    /// </summary>
    public static void ScaleListFast(ref List<int> inList, int resultMin, int resultMax, int listMin, int listMax)
    {
        float range = resultMax - resultMin;
        float listTot = listMax - listMin;

        for (int i = 0; i < inList.Count; i++)
        {
            inList[i] = Mathf.RoundToInt(resultMin + FloatFunc.GetScaledZeroToOne(inList[i], listMin, listTot)*range);
        }
    }

    /// <summary>
    /// Finds the list's own minimum and maximum, then scales; the list must hold at least one
    /// element, since the index MinIndex returns is read from it.
    /// </summary>
    public static void ScaleList(ref List<int> inList, int resultMin, int resultMax)
    {
        int min = inList[MinIndex(inList.ToArray())];
        int max = inList[MaxIndex(inList.ToArray())];
    
        ScaleListFast(ref inList, resultMin, resultMax, min, max);
    }

    /// <summary>
    /// Float version of the mapping above, without rounding.
    /// </summary>
    public static void ScaleListFast(ref List<float> inList, float resultMin, float resultMax, float listMin, float listMax)
    {
        float range = resultMax - resultMin;
        float listTot = listMax - listMin;

        for (int i = 0; i < inList.Count; i++)
        {
            inList[i] = resultMin + FloatFunc.GetScaledZeroToOne(inList[i], listMin, listTot)*range;
        }
    }

    /// <summary>
    /// Float counterpart of ScaleList, with the same non-empty requirement.
    /// </summary>
    public static void ScaleList(ref List<float> inList, float resultMin, float resultMax)
    {
        float min = inList[MinIndex(inList.ToArray())];
        float max = inList[MaxIndex(inList.ToArray())];
    
        ScaleListFast(ref inList, resultMin, resultMax, min, max);
    }

    #endregion Math
 
    /// <summary>
    /// Extension form that stops at the first common element instead of building the full Shared
    /// list.
    /// </summary>
    public static bool HasShared<T>(this List<T> inListA, List<T> inListB)
    {
        return Shared(inListA, inListB, true).Count > 0;
    }

    public static List<T> Shared<T>(List<T> inListA, List<T> inListB)
    {
        return Shared(inListA, inListB, false);
    }

    /// <summary>
    /// Collects the items of inListA that inListB contains, in inListA's order, so a value repeated
    /// in inListA is repeated in the result; with returnFirst set the result holds at most the
    /// first match.
    /// </summary>
    public static List<T> Shared<T>(List<T> inListA, List<T> inListB, bool returnFirst)
    {
        List<T> shared = new List<T>();

        for (int i = 0; i < inListA.Count; i++)
        {
            if (inListB.Contains(inListA[i]))
            {
                shared.Add(inListA[i]);

                if (returnFirst)
                {
                    return shared;
                }
            }
        }

        return shared;
    }

    /// <summary>
    /// Sums the offsets from fromPoint to each point and normalizes the sum, so farther points pull
    /// the direction harder than near ones; with no points the sum stays zero.
    /// </summary>
    public static Vector3 GetAverageDirection(Vector3 fromPoint, List<Vector3> toPoints)
    {
        Vector3 total = Vector3.zero;

        for (int i = 0; i < toPoints.Count; i++)
        {
            total += toPoints[i] - fromPoint;
        }

        return total.normalized;
    }

    public static void SortArray<T, U>(T[] keys, U[] values)
    {
        System.Array.Sort(keys, values);
    }

    /// <summary>
    /// Reorders values by the sorted order of keys while keys itself stays unchanged, because only
    /// its copy is sorted. Keys [3,1,2] with values [a,b,c] give values [b,c,a].
    /// </summary>
    public static void Sort<T,U>(List<T> keys, ref List<U> values)
    {
        U[] valuesArray = values.ToArray();

        Array.Sort(keys.ToArray(), valuesArray);

        // The same list instance is refilled rather than replaced, so other holders of it see the
        // new order.
        values.Clear();

        values.AddRange(valuesArray);
    }

    /// <summary>
    /// Appends length copies of inValue; zero or negative adds nothing. Unlike Pad, the count is
    /// how many to add, not a target size.
    /// </summary>
    public static void Extend<T>(ref List<T> inArray, int length, T inValue)
    {
        if (length <= 0)
        {
            return;
        }

        for (int ex = 0; ex < length; ex++)
        {
            inArray.Add(inValue);
        }
    }

	/// <summary>
	/// Linear search with Equals over at most the first limitIndex elements; a negative limitIndex
	/// searches the whole array. With init set, a null array is replaced by an empty one. item must
	/// not be null, since Equals is called on it.
	/// </summary>
	public static bool Contains<T>(ref T[] in_array, T item, int limitIndex, bool init)
    {
        if (in_array == null)
        {
            if (init)
            {
                in_array = new T[0];
            }

            return false;
        }

        if (in_array.Length == 0)
        {
            return false;
        }

        // Min caps the limit at the length; -1 stays negative and is widened to the full length
        // below, while a limit of 0 finds nothing. Limit 3 on five items checks indices 0 to 2.
        int limit = Mathf.Min(limitIndex, in_array.Length);
        if (limit < 0)
        {
            limit = in_array.Length;
        }

        int i = 0;

        foreach (T value in in_array)
        {
            if (i >= limit)
            {
                return false;
            }

            if (item.Equals(value)) 
            {
                return true;
            }

            i++;
        }
        
        return false; 
    }

    public static bool Contains<T>(T[] in_array, T item)
    {
        return Contains(ref in_array, item, -1, false);
    }

    public static bool Contains<T>(ref T[] in_array, T item, bool init)
    {
        return Contains(ref in_array, item, -1, init);
    }

    /// <summary>
    /// List copy of the array search above, with the same limit rules and the same null-creating
    /// init flag.
    /// </summary>
    public static bool Contains<T>(ref List<T> in_list, T item, int limitIndex, bool init)
    {
        if (in_list == null)
        {
            if (init)
            {
                in_list = new List<T>();
            }

            return false;
        }

        if (in_list.Count == 0)
        {
            return false;
        }

        int limit = Mathf.Min(limitIndex, in_list.Count);
        if (limit < 0)
        {
            limit = in_list.Count;
        }

        int i = 0;

        foreach (T value in in_list)
        {
            if (i >= limit)
            {
                return false;
            }

            if (item.Equals(value)) 
            {
                return true;
            }

            i++;
        }
        
        return false;
    }

    public static bool Contains<T>(List<T> in_list, T item)
    {
        return Contains<T>(ref in_list, item, -1, false);
    }

    public static bool Contains<T>(ref List<T> in_list, T item, bool init)
    {
        return Contains(ref in_list, item, -1, init);
    }

    /// <summary>
    /// Key test that treats a null dictionary as empty, creating it when init is set.
    /// </summary>
    public static bool Contains<T,U>(ref Dictionary<T,U> in_dict, T in_key, bool init)
    {
        if (in_dict == null)
        {
            if (init)
            {
                in_dict = new Dictionary<T,U>();
            }

            return false;
        }
        return in_dict.ContainsKey(in_key);
    }

    /// <summary>
    /// Determines if all values in subsetTest are contained in baseList
    /// </summary>
    public static bool IsSubset<T>(List<T> baseList, List<T> subsetTest)
    {
        // An empty subsetTest counts as a subset, and duplicates in it need only one match each in
        // baseList.
        for (int i = 0; i < subsetTest.Count; i++)
        {
            if (!ArrayFunc.Contains(baseList, subsetTest[i]))
            {
                return false;
            }
        }

        return true;
    }

    public static void RemoveNulls<T>(List<T> inList) where T:UnityEngine.Object
    {
        // Walks backwards so RemoveAt never shifts an index still to be visited.
        for (int index = inList.Count - 1; index >= 0; index--)
        {
            // Unity's overloaded == on UnityEngine.Object is also true for destroyed objects, so
            // those are removed too.
            if (inList[index] == null)
            {
                inList.RemoveAt(index);
            }
        }
    }

    /// <summary>
    /// Keeps the items whose flag is true, in order; the first pass counts them to size the result
    /// exactly, the second copies. validIndicies must be at least as long as array.
    /// </summary>
    public static T[] CleanUpArray<T>(T[] array, bool[] validIndicies)
    {
        int newLength = 0;

        for (int index = 0; index < array.Length; index++)
        {
            if (validIndicies[index])
            {
                newLength++;    
            }
        }

        T[] newArray = new T[newLength];
        int newArrayIndex = 0;

        for (int index = 0; index < array.Length; index++)
        {
            if (validIndicies[index])
            {
                newArray[newArrayIndex] = array[index];
                newArrayIndex++;
            }
        }

        return newArray;
    }

    /// <summary>
    /// Copies a clamped slice, so out-of-range start or count shrink the result instead of
    /// throwing.
    /// </summary>
    public static T[] GetRange<T>(T[] inArray, int start, int count)
    {
        start = Math.Max(0, Math.Min(start, inArray.Length));

        // For 5 items, start 3 and count 10 give start 3 and count 2; start 7 clamps to 5 and
        // count to 0, yielding an empty array.
        count = Math.Max(Math.Min(count, inArray.Length - start), 0);

        T[] outArray = new T[count];

        //copy in
        Array.Copy(inArray, start, outArray, 0, count);

        return outArray;
    }

    /// <summary>
    /// Returns arrayA followed by the items of arrayB whose flag in validBIndicies is set, or all
    /// of arrayB when ignoreValid is true or the flags are null. validBCount sizes the tail, so it
    /// has to equal the number of set flags.
    /// </summary>
    public static T[] CombineArray<T>(T[] arrayA, T[] arrayB, bool[] validBIndicies, int validBCount, bool ignoreValid)
    {
        if  (arrayA == null && arrayB == null)
        {
            return null;
        }

        if ((arrayA == null || arrayA.Length == 0) && (arrayB == null || arrayB.Length == 0))
        {
            return new T[0];
        }

        // When one side is null or empty the other array itself is returned, not a copy, so later
        // writes to the result reach the caller's array.
        if (arrayA == null || arrayA.Length == 0)
        {
            return arrayB;
        }

        if (arrayB == null || arrayB.Length == 0)
        {
            return arrayA;
        }

        int numBaseIndex = arrayA.Length;

        if (ignoreValid || validBIndicies == null)
        {
            validBCount = arrayB.Length;
        }

        T[] combined = new T[arrayA.Length + validBCount];

        Array.Copy(arrayA, combined, numBaseIndex);

        int numValidIndex = 0;

        for (int index = 0; index < arrayB.Length; index++)
        {
            if (ignoreValid || validBIndicies == null || validBIndicies[index])
            {
                NullHelper.Assert((arrayA.Length + numValidIndex >= combined.Length));
                combined[arrayA.Length + numValidIndex] = arrayB[index];
                numValidIndex++;
            }
        }

        return combined;
    }

    public static T[] CombineArray<T>(T[] arrayA, T[] arrayB, bool[] validBIndicies, int validBCount)
    {
        return CombineArray(arrayA, arrayB, validBIndicies, validBCount, false);
    }

    /// <summary>
    /// Counts the set flags to size the result, so validBIndicies must not be null here.
    /// </summary>
    public static T[] CombineArray<T>(T[] arrayA, T[] arrayB, bool[] validBIndicies)
    {
        int validBCount = 0;

        for (int index = 0; index < validBIndicies.Length; index++)
        {
            if (validBIndicies[index])
            {
                validBCount++;
            }
        }

        return CombineArray(arrayA, arrayB, validBIndicies, validBCount, false);
    }

    /// <summary>
    /// Concatenates both arrays whole; ignoreValid replaces the count of 0 with arrayB's length.
    /// </summary>
    public static T[] CombineArray<T>(T[] arrayA, T[] arrayB)
    {
        bool[] validBIndicies = null;
        int validBCount = 0;
        return CombineArray(arrayA, arrayB, validBIndicies, validBCount, true);
    }

    /// <summary>
    /// Returns a new array with objB at the end, or just the one-item array when arrayA is null or
    /// empty.
    /// </summary>
    public static T[] AddToArray<T>(T[] arrayA, T objB)
    {
        return CombineArray(arrayA, new T[]{ objB });
    }

    public static T[] AddToArrayStart<T>(T[] arrayA, T objB)
    {
        return CombineArray(new T[]{ objB }, arrayA);
    }

    /// <summary>
    /// Copies all but the first item into a new array; null gives null, and zero or one item gives
    /// an empty array.
    /// </summary>
    public static T[] TrimFirst<T>(T[] inArray)
    {
        T[] newArray = new T[0];

        if (inArray == null)
        {
            return null;
        }
        
        if (inArray.Length <= 1)
        {
            return newArray;
        }

        newArray = new T[inArray.Length -  1];

        for (int i = 1; i < inArray.Length; i++)
        {
            newArray[i - 1] = inArray[i];
        }
        
        return newArray;
    }

    /// <summary>
    /// Strict &lt; keeps the first index on ties; an empty array returns 0, which is not a valid
    /// index there.
    /// </summary>
    public static int MinIndex(float[] array) 
    {
        int minIndex = 0;
    
        for (int index = 1; index < array.Length; index++)
        {
            if (array[index] < array[minIndex]) 
            {
                minIndex = index;
            }
        }

        return minIndex;
    }

    /// <summary>
    /// Returns the per-axis minimum in [0] and maximum in [1]; these need not be elements of the
    /// array, as (0,5) and (5,0) give (0,0) and (5,5). The array must not be empty.
    /// </summary>
    public static Vector2[] GetMinMax(Vector2[] array) 
    {
        Vector2[] values = new Vector2[]{array[0], array[0]};
    
        for (int index = 1; index < array.Length; index++)
        {
            values[0] = new Vector2(Mathf.Min(values[0].x, array[index].x), Mathf.Min(values[0].y, array[index].y)); 
            values[1] = new Vector2(Mathf.Max(values[1].x, array[index].x), Mathf.Max(values[1].y, array[index].y)); 
        }

        return values;
    }

    public static Vector3[] GetMinMax(Vector3[] array) 
    {
        Vector3[] values = new Vector3[]{array[0], array[0]};
    
        for (int index = 1; index < array.Length; index++)
        {
            values[0] = new Vector3(Mathf.Min(values[0].x, array[index].x), Mathf.Min(values[0].y, array[index].y), Mathf.Min(values[0].z, array[index].z)); 
            values[1] = new Vector3(Mathf.Max(values[1].x, array[index].x), Mathf.Max(values[1].y, array[index].y), Mathf.Max(values[1].z, array[index].z)); 
        }

        return values;
    }

    /// <summary>
    /// Per-axis maximum, as in GetMinMax.
    /// </summary>
    public static Vector3 GetMax(Vector3[] array) 
    {
        Vector3 value = array[0];
    
        for (int index = 1; index < array.Length; index++)
        {
            value = new Vector3(Mathf.Max(value.x, array[index].x), Mathf.Max(value.y, array[index].y), Mathf.Max(value.z, array[index].z)); 
        }

        return value;
    }

    public static Vector3 GetMin(Vector3[] array) 
    {
        Vector3 value = array[0];
    
        for (int index = 1; index < array.Length; index++)
        {
            value = new Vector3(Mathf.Min(value.x, array[index].x), Mathf.Min(value.y, array[index].y), Mathf.Min(value.z, array[index].z)); 
        }

        return value;
    }

    /// <summary>
    /// Strict &gt; keeps the first index of the largest value.
    /// </summary>
    public static int MaxIndex(float[] array) 
    {
        int maxIndex = 0;

        for (int index = 1; index < array.Length; index++)
        {
            if (array[index] > array[maxIndex]) 
            {
                maxIndex = index;
            }
        }

        return maxIndex;
    }

    public static int MinIndex(int[] array) 
    {
        int minIndex = 0;

        for (int index = 1; index < array.Length; index++)
        {
            if (array[index] < array[minIndex]) 
            {
                minIndex = index;
            }
        }

        return minIndex;
    }

    public static int MaxIndex(int[] array) 
    {
        int maxIndex = 0;

        for (int index = 1; index < array.Length; index++)
        {
            if (array[index] > array[maxIndex]) 
            {
                maxIndex = index;
            }
        }

        return maxIndex;
    }

    /// <summary>
    /// Arithmetic sequence: count 4, start 10, step 3 gives 10, 13, 16, 19.
    /// </summary>
    public static int[] NewSequenceArray(int count, int startValue, int step) 
    {
        int[] array = new int[count];

        for (int index = 0; index < count; index++)
        {    
            array[index] = startValue + (index * step);
        }

        return array;
    }

    /// <summary>
    /// Gives 0, 1, 2 up to count - 1.
    /// </summary>
    public static int[] NewSequenceArray(int count) 
    {
        int startValue = 0;
        int step = 1;

        return NewSequenceArray(count, startValue, step);
    }

    public static void GetFilled<T>(int count, T fillValue, out T[] result)
    {
        result = new T[count];
        ArrayFunc.Fill(ref result, fillValue);
    }

    public static void GetFilled<T>(int count, T fillValue, out List<T> result)
    {
        result = new List<T>(count);
        // The list gets count default slots first because Fill only overwrites existing entries
        // and would otherwise leave it empty.
        result.AddRange(new T[count]);
        ArrayFunc.Fill(ref result, fillValue);
    }
}
