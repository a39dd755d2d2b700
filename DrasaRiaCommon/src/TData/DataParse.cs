/*
 * Converts database or text values to decimal or int, returning 0 for null, DBNull or text that
 * does not parse.
 */
using System;

namespace DrasaRia.TData
{
    /// <summary>
    /// 数据库值的转换; 空值或无法转换时为 0
    /// </summary>
    public class DataParse
    {
        public static decimal GetDecimal(object value)
        {
            decimal result = 0;
            if (value != null && value != DBNull.Value)
            {
                // Uses invariant culture with Float style: "1.5" and "1e2" give 1.5 and 100, while
                // "1,5" and "1,000" fail and leave 0.
                decimal.TryParse(value.ToString(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out result);
            }
            return result;
        }

        /// <summary>
        /// 转换后保留 decimals 位小数
        /// </summary>
        public static decimal GetDecimal(object value, int decimals)
        {
            // Math.Round defaults to banker's rounding: 2.345 with 2 decimals gives 2.34, and
            // 2.355 gives 2.36.
            return Math.Round(GetDecimal(value), decimals);
        }

        public static int GetInt(object value)
        {
            int result = 0;
            if (value != null && value != DBNull.Value)
            {
                // Uses the current culture and integer style, so "12.0" or "12.5" returns 0 rather
                // than 12.
                int.TryParse(value.ToString(), out result);
            }
            return result;
        }
    }
}
