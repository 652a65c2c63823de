/*
 * Parses single cells of the tab-separated tables into floats, percentages, ints, bools, enums and
 * semicolon-separated lists, falling back to a caller-supplied default for null, empty or
 * unparsable text instead of throwing. The one-argument overloads pass defaults of 0, false or a
 * new empty list. CleanString strips surrounding quotes and whitespace, and SplitString cuts on
 * ';'.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace MitaRa.IO
{
    public static class CSVHelper
    {
        public static float ParseFloatPercentage(string inString, out bool percentageFlag)
        {
            return ParseFloatPercentage(inString, 0, out percentageFlag);
        }

        public static float ParseFloatPercentage(string inString, float defValue, out bool percentageFlag)
        {
            percentageFlag = false;

            // A trailing % marks a percentage: "50%" gives 0.5 with the flag set. The default is
            // divided too, so "%" alone yields defValue / 100.
            if (inString.EndsWith("%"))
            {
                percentageFlag = true;

                inString = inString.TrimEnd(new char[] { '%' });
                return ParseFloat(inString, defValue) / 100;
            }

            return ParseFloat(inString, defValue);
        }

        public static float ParseFloat(string inString)
        {
            return ParseFloat(inString, 0);
        }

        public static float ParseFloat(string inString, float defValue)
        {
            if (inString == null || inString.Length == 0)
            {
                return defValue;
            }

            float result;

            // The tables write a decimal point whatever the machine's culture.
            if (!float.TryParse(inString, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out result))
            {
                result = defValue;
            }

            return result;
        }

        public static string ParseString(string inString)
        {
            return inString;
        }

        /// <summary>
        /// Replaces each occurrence of the given marker with a real line break; null or empty gives
        /// an empty string.
        /// </summary>
        public static string ParseString(string inString, string newLine)
        {
            if (inString == null || inString.Length == 0)
            {
                return string.Empty;
            }

            return inString.Replace(newLine, "\n");
        }

        public static int ParseInt(string inString)
        {
            return ParseInt(inString, 0);
        }

        public static int ParseInt(string inString, int defValue)
        {
            if (inString == null || inString.Length == 0)
            {
                return defValue;
            }

            int result;

            // Unlike ParseFloat this uses the current culture and integer style, so "1,000" or
            // "2.5" falls back to defValue.
            if (!int.TryParse(inString, out result))
            {
                result = defValue;
            }

            return result;
        }

        public static List<int> ParseIntList(string inString)
        {
            return ParseIntList(inString, new List<int>());
        }

        /// <summary>
        /// Each ';'-separated piece goes through ParseInt with default 0, so "1;x;3" gives [1,0,3]
        /// and an empty piece also becomes 0.
        /// </summary>
        public static List<int> ParseIntList(string inString, List<int> defValue)
        {
            if (inString == null || inString.Length == 0)
            {
                return defValue;
            }

            string[] nums = inString.Split(";".ToCharArray());
            if (nums.Length == 0)
            {
                return defValue;
            }

            List<int> result = new List<int>();

            for (int i = 0; i < nums.Length; i++)
            {
                result.Add(ParseInt(nums[i]));
            }

            return result;
        }

        public static List<string> ParseStringList(string inString)
        {
            return ParseStringList(inString, new List<string>());
        }

        /// <summary>
        /// Empty pieces are dropped, so "a;;b" gives [a,b] and ";" gives an empty list rather than
        /// defValue.
        /// </summary>
        public static List<string> ParseStringList(string inString, List<string> defValue)
        {
            if (inString == null || inString.Length == 0)
            {
                return defValue;
            }

            string[] nums = inString.Split(";".ToCharArray());
            if (nums.Length == 0)
            {
                return defValue;
            }

            List<string> result = new List<string>();

            for (int i = 0; i < nums.Length; i++)
            {
                string str = nums[i];
                if (str == null || str.Length == 0)
                {
                    continue;
                }
                result.Add(str);
            }

            return result;
        }

        public static bool ParseBool(string inString)
        {
            return ParseBool(inString, false);
        }

        public static bool ParseBool(string inString, bool defValue)
        {
            if (inString == null || inString.Length == 0)
            {
                return defValue;
            }

            bool result;

            // bool.TryParse accepts only true or false in any letter case, so "1" or "yes" gives
            // defValue.
            if (!bool.TryParse(inString, out result))
            {
                result = defValue;
            }

            return result;
        }

        /// <summary>
        /// Matches the text against the member names ignoring case, then returns the value at the
        /// same position, relying on GetNames and GetValues listing members in the same order.
        /// Numeric text matches no name and returns defValue.
        /// </summary>
        public static T StringToEnum<T>(string inString, bool ignoreCase, T defValue)
        {
            if (inString == null || inString.Length == 0)
            {
                return defValue;
            }

            string[] names = Enum.GetNames(typeof(T));
            Array vals = Enum.GetValues(typeof(T));

            for (int i = 0; i < names.Length; i++)
            {
                if (names[i].Equals(inString, StringComparison.CurrentCultureIgnoreCase))
                {
                    return (T)vals.GetValue(i);
                }
            }

            return defValue;
        }

        public static List<string> CleanAndSplitString(string inString)
        {
            return SplitString(CleanString(inString));
        }

        public static string CleanString(string inString)
        {
            // Whitespace is trimmed first, then quotes, spaces, tabs and line breaks from both
            // ends, so a quoted "abc" becomes abc while inner quotes stay.
            return inString.Trim().Trim(" \"\t\n\r".ToCharArray());
        }

        /// <summary>
        /// Splits on ';' and skips pieces that do not parse with the invariant culture, so
        /// "1.5;x;2" gives [1.5,2], where ParseIntList would keep a 0 instead.
        /// </summary>
        public static List<float> SplitFloat(string inString)
        {
            List<float> floats = new List<float>();

            List<string> strFloats = SplitString(inString);
            if (strFloats.Count == 0)
            {
                return floats;
            }

            foreach (string strFloat in strFloats)
            {
                float f;
                if (!float.TryParse(strFloat, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out f))
                {
                    continue;
                }
                floats.Add(f);
            }

            return floats;
        }

        public static List<string> SplitString(string inString)
        {
            // Handled separately because Split on an empty string returns one empty piece.
            if (inString.Length == 0)
            {
                return new List<string>();
            }

            return new List<string>(inString.Split(';'));
        }
    }
}
