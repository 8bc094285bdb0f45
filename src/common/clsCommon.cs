/*
 * Parses with the invariant culture, so "1.5" gives 1.5 on any locale; null or unreadable text
 * gives 0.
 */
using System.Globalization;

namespace common
{
    /// <summary>
    /// 共通処理
    /// </summary>
    public static class clsCommon
    {
        /// <summary>
        /// 文字列を数値に変換（変換できなければ0）
        /// </summary>
        public static double StringToDouble(string _value)
        {
            return double.TryParse(_value, NumberStyles.Float, CultureInfo.InvariantCulture, out double dValue) ? dValue : 0d;
        }
    }
}
