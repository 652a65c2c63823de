/*
 * Turns bools into 1 or 0 and encodes a bool list as its count, a colon and one digit per value,
 * so [true,false,true] becomes "3:101", while null or empty becomes "-".
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public static class BoolHelper
{
    static private string listSplitter = ":";
    static private string nullList = "-";

    public static int AsBinary(this bool value)
    {
        return value ? 1 : 0;
    }

    public static string AsBinary(this List<bool> value)
    {
        string result = string.Empty;

        for (int index = 0; index < value.Count; index++)
        {
            result += value[index].AsBinary();
        }

        return result;
    }

    public static bool FromBinary(this int value)
    {
        return (value > 0) ? true : false;
    }

    static public string ListToBinaryString(List<bool> value)
    {
        if (value == null || value.Count == 0)
        {
            return nullList;
        }

        return string.Format("{0}{1}{2}", value.Count, listSplitter, value.AsBinary());
    }

    /// <summary>
    /// Decoding returns null for "-", a wrong part count or a length mismatch, and an empty list
    /// when there is no colon; any character other than '1' reads as false. An empty list encodes
    /// to "-" and so decodes to null.
    /// </summary>
    static public List<bool> ListFromBinaryString(string value)
    {
        if (value == nullList)
        {
            return null;
        }

        string[] countAndValues = value.Split(listSplitter.ToCharArray());

        if (countAndValues.Length == 1)
        {
            return new List<bool>();
        }

        if (countAndValues.Length != 2)
        {
            return null;
        }

        int count = int.Parse(countAndValues[0]);

        if (countAndValues[1].Length != count)
        {
            return null;
        }

        List<bool> bits = new List<bool>(count);

        for (int index = 0; index < countAndValues[1].Length; index++)
        {
            bits.Add((countAndValues[1][index] == '1') ? true : false);
        }

        return bits;
    }
}
