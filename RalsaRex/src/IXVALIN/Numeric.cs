using System;
using System.Globalization;

namespace IXVALIN
{
    /// <summary>
    /// Converts the text values the station and the settings files carry. A value that does not
    /// convert gives 0 or false.
    /// </summary>
    public static class Numeric
    {
        /// <summary>
        /// "True" in any case and any non-zero number are true; "", "0", "False" and other text
        /// are false.
        /// </summary>
        public static bool ToBool(string value)
        {
            bool b;
            if (Boolean.TryParse(value, out b))
                return b;
            return ToDouble(value) != 0;
        }

        public static string FromBool(bool value)
        {
            return value ? "1" : "0";
        }

        public static int ToInt(string value)
        {
            int i;
            if (Int32.TryParse(value, out i))
                return i;
            return 0;
        }

        public static double ToDouble(string value)
        {
            double d;
            if (Double.TryParse(value, out d))
                return d;
            return 0;
        }

        public static double ToDouble(string value, NumberStyles style, IFormatProvider provider)
        {
            double d;
            if (Double.TryParse(value, style, provider, out d))
                return d;
            return 0;
        }

        /// <summary>
        /// Read with the invariant culture, so "14025.0" from a DX cluster is a number everywhere.
        /// </summary>
        public static bool IsNumeric(string value)
        {
            double d;
            return Double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out d);
        }
    }
}
