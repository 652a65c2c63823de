/*
 * Holds one row of string values, keeping null in place of an empty list so that Count reports 0
 * and Values returns null until something is added. Add skips null and empty strings and creates
 * the list on first use.
 */
using System.Collections;
using System.Collections.Generic;

namespace MitaRa.IO
{
    public class CSVData
    {
        private List<string> values;

        public CSVData(List<string> inValues)
        {
            values = null;

            if (inValues == null || inValues.Count == 0)
            {
                return;
            }

            // The caller's list instance is stored, not copied, so changes through either
            // reference show in both.
            values = inValues;
        }

        public int Count
        {
            get { return values == null ? 0 : values.Count; }
        }

        public IEnumerable<string> Values
        {
            get { return values == null ? null : (IEnumerable<string>)values; }
        }

        public void Add(string inValue)
        {
            if (inValue == string.Empty || inValue == null)
            {
                return;
            }

            if (values == null)
            {
                values = new List<string>();
            }

            values.Add(inValue);
        }
    }
}
