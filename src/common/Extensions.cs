/*
 * Small string and sequence helpers: a format test for ASIN codes, an int parse that falls back to
 * a default, and a lazy splitter into fixed-size lists.
 */
using System.Collections.Generic;
using System.Linq;

namespace common
{
    /// <summary>
    /// 拡張メソッド
    /// </summary>
    public static class Extensions
    {
        /// <summary>
        /// ASIN形式（英大文字・数字10桁）か
        /// </summary>
        public static bool IsAsin(string _value)
        {
            // Only ASCII upper-case letters and digits pass, so lower-case text, a 13-digit code
            // or null all give false.
            return _value != null && _value.Length == 10 && _value.All(c => (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9'));
        }

        /// <summary>
        /// 数値に変換（変換できなければ既定値）
        /// </summary>
        public static int ToInt(this string _value, int _default)
        {
            // Parses with the current culture; null, "", "12.5" and values beyond int range all
            // give the default.
            return int.TryParse(_value, out int iValue) ? iValue : _default;
        }

        /// <summary>
        /// 指定件数ずつに分割（順序は保持）
        /// </summary>
        public static IEnumerable<List<T>> Chunks<T>(this IEnumerable<T> _source, int _size)
        {
            var lstChunk = new List<T>(_size);
            foreach (var item in _source)
            {
                lstChunk.Add(item);
                if (lstChunk.Count == _size)
                {
                    yield return lstChunk;
                    // Each full chunk is handed out and then replaced by a new list, so a caller
                    // may keep the lists it got; 5 items with size 2 give [1,2], [3,4], [5].
                    lstChunk = new List<T>(_size);
                }
            }
            // The trailing partial chunk; an empty source yields nothing at all.
            if (lstChunk.Count > 0) yield return lstChunk;
        }
    }
}
