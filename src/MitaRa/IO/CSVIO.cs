using UnityEngine;
using System;
using System.Collections.Generic;

namespace MitaRa.IO 
{
    /** 
     * Class to read tab separated data files
     */
    public static class CSVIO
    {
        /// <summary>
        /// Despite the CSV name, fields are split on tabs.
        /// </summary>
        private const char delimiter = '\t';

        /**
         * Given a file name we read the corresponding data file.
         * The rowStart and colStart are 0 index based on index 0 not counting headers
         *          so data = 1 2 3   row 0 colStart 0 will produce column 1
         *                    4 5 6
         *                    7 8 9
         * 
         * Also assumption is being made that all rows have the same column count (must
         * at least be greater then colStart for a row to count). Header row should be
         * excluded through rowStart.
         * 
         * @param file - file name
         * @param rowStart - which row to start at
         * @param colStart - which column to start at
         * @return - 2D vector of data
         */
        public static List<List<string>> Read(string p_file, int p_rowStart, int p_colStart)
        {
            return Read(p_file, p_rowStart, p_colStart, string.Empty);
        }

        public static List<List<string>> ReadString(string p_data, int p_rowStart, int p_colStart)
        {
            List<List<string>> data = new List<List<string>>();

            if (p_data == string.Empty)
            {
                return data;
            }

            // Splits on both \n and \r, so CRLF text yields blank rows between lines. Those are
            // skipped below.
            string[] rows = p_data.Split("\n\r".ToCharArray());

            if (rows.Length <= p_rowStart)
            {
                return data;
            }

            // Begin parsing each row
            for (int r = p_rowStart; r < rows.Length; ++r)
            {
                // Blank lines are skipped but still counted by p_rowStart, because the row offset
                // is applied before skipping.
                if (rows[r] == string.Empty)
                {
                    continue;
                }

                string[] cols = rows[r].Split(delimiter);

                if (cols.Length <= p_colStart)
                {
                    continue;
                }

                List<string> row = new List<string>();

                bool isEmpty = true;

                for (int column = p_colStart; column < cols.Length; column++)
                {                    
                    string value = cols[column];

                    // Only cells that begin with a quote are cleaned. Other cells keep their
                    // surrounding spaces.
                    if (value.StartsWith("\""))
                    {
                        value = CSVHelper.CleanString(value);
                    }

                    isEmpty = isEmpty && (value == string.Empty);

                    row.Add(value);
                }
                
                // Rows where every cell from p_colStart onward is empty are dropped.
                if (isEmpty)
                {
                    continue;
                }

                data.Add(row);
            }

            return data;
        }

        /// <summary>
        /// p_stripExt removes that many trailing characters from the name without checking that
        /// they match.
        /// </summary>
        public static List<List<string>> Read(string p_file, int p_rowStart, int p_colStart, string p_stripExt)
        {
            if (p_stripExt != string.Empty)
            {
                p_file = p_file.Substring(0,p_file.Length - p_stripExt.Length);
            }

            return ReadString(FileIO.Read(p_file), p_rowStart, p_colStart);
        }
    }
}
