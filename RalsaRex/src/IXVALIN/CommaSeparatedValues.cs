using System;

namespace IXVALIN
{
    /// <summary>
    /// Lists kept as one string of comma-separated elements, e.g. "TX,TXd,Test".
    /// </summary>
    public static class CommaSeparatedValues
    {
        /// <summary>
        /// Matches whole elements only: "TX,TXd" contains "TXd" and "TX", "TXd" does not contain
        /// "TX".
        /// </summary>
        public static bool Contains(string csv, string item)
        {
            return Array.IndexOf(Split(csv), item) >= 0;
        }

        /// <summary>
        /// An empty string gives no elements.
        /// </summary>
        public static string[] Split(string csv)
        {
            if (csv.Length == 0)
                return new string[0];
            return csv.Split(',');
        }

        public static string[] ToStringArray(string csv)
        {
            return Split(csv);
        }

        /// <summary>
        /// Zero-based; an index past the last element gives "".
        /// </summary>
        public static string ElementAt(string csv, int index)
        {
            string[] items = Split(csv);
            if (index >= 0 && index < items.Length)
                return items[index];
            return "";
        }

        public static int Count(string csv)
        {
            return Split(csv).Length;
        }
    }
}
