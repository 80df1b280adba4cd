using System.Globalization;

namespace Big
{
    /// <summary>
    /// Short display of big numbers: below a thousand the number itself, above it 1 to 999 of a
    /// short-scale unit: K, M, B, T, then aa, ab, ... zz, then "e" and the power of ten
    /// ("12.3e2031"). Digits beyond the given decimals are cut off, not rounded, and trailing
    /// zeros are dropped: 1234 -> "1.23K", 999 -> "999", 1500000 -> "1.5M".
    /// </summary>
    public static class BigString
    {
        private static readonly string[] suffixes = { "", "K", "M", "B", "T" };

        public static string ToString(BigDouble value, int decimals = 0)
        {
            if (value < 0) return "-" + ToString(0 - value, decimals);
            var group = value.exponent < 3 ? 0 : value.exponent / 3;
            var shown = group == 0 ? value : new BigDouble(value.numerator * System.Math.Pow(10, value.exponent % 3));
            var format = decimals > 0 ? "0." + new string('#', decimals) : "0";
            var number = shown.Floor(decimals).ToDouble().ToString(format, CultureInfo.InvariantCulture);
            return number + suffix(group);
        }

        private static string suffix(long group)
        {
            if (group < suffixes.Length) return suffixes[group];
            var n = group - suffixes.Length;
            if (n < 26 * 26) return new string(new[] { (char)('a' + n / 26), (char)('a' + n % 26) });
            return "e" + (group * 3).ToString(CultureInfo.InvariantCulture);
        }
    }
}
