using System;
using System.Globalization;

namespace Big
{
    /// <summary>
    /// A number of any size: a mantissa (numerator, in [1,10) or 0, with its sign) times 10 to the
    /// power of exponent. A value that a double holds (exponent -300 to 300) also keeps that double,
    /// so small values calculate exactly as doubles do; only beyond that range does the arithmetic
    /// run on mantissa and exponent. ToString() gives "22.5" or "1.5e400", which TryParse reads back.
    /// </summary>
    [Serializable]
    public struct BigDouble : IComparable<BigDouble>, IEquatable<BigDouble>
    {
        private const long DoubleRange = 300;

        public readonly double numerator;
        public readonly long exponent;

        // The exact value while |exponent| <= DoubleRange, NaN beyond (default(BigDouble) is 0).
        private readonly double value;

        private static readonly double[] powersOf10 = buildPowersOf10();

        public BigDouble(double value)
        {
            if (double.IsNaN(value) || double.IsInfinity(value))
                throw new ArgumentOutOfRangeException(nameof(value), value, "BigDouble takes finite numbers only");
            if (value == 0)
            {
                numerator = 0; exponent = 0; this.value = 0; // also turns -0 into 0
                return;
            }
            // Subnormal doubles are lifted first so the mantissa division below cannot overflow.
            var shift = Math.Abs(value) < 1e-290 ? 300L : 0L;
            var v = shift > 0 ? value * 1e300 : value;
            var e = (long)Math.Floor(Math.Log10(Math.Abs(v)));
            var m = scale(v, -e);
            if (Math.Abs(m) >= 10) m = scale(v, -(++e));
            else if (Math.Abs(m) < 1) m = scale(v, -(--e));
            numerator = m;
            exponent = e - shift;
            this.value = Math.Abs(exponent) <= DoubleRange ? value : double.NaN;
        }

        private BigDouble(double numerator, long exponent)
        {
            this.numerator = numerator;
            this.exponent = exponent;
            value = double.NaN;
        }

        private bool IsSmall => !double.IsNaN(value);

        /// <summary>
        /// numerator * 10^exponent for any numerator, normalised.
        /// </summary>
        private static BigDouble From(double numerator, long exponent)
        {
            if (numerator == 0) return new BigDouble(0);
            var shift = (long)Math.Floor(Math.Log10(Math.Abs(numerator)));
            var m = scale(numerator, -shift);
            var e = exponent + shift;
            if (Math.Abs(m) >= 10) { m /= 10; e++; }
            else if (Math.Abs(m) < 1) { m *= 10; e--; }
            // Back into a double's range through the mantissa's shortest digits, so 4.44e401 / 1e300
            // gives exactly 4.44e101.
            return Math.Abs(e) <= DoubleRange
                ? new BigDouble(double.Parse(m.ToString("R", CultureInfo.InvariantCulture) + "E" + e, CultureInfo.InvariantCulture))
                : new BigDouble(m, e);
        }

        private static bool fitsDouble(double r) => Math.Abs(r) >= 1e-300 && Math.Abs(r) < 1e300;

        public static implicit operator BigDouble(double value) => new BigDouble(value);
        public static implicit operator BigDouble(float value) => new BigDouble(value);
        public static implicit operator BigDouble(int value) => new BigDouble(value);
        public static implicit operator BigDouble(long value) => new BigDouble(value);

        public static BigDouble operator +(BigDouble a, BigDouble b)
        {
            if (a.IsSmall && b.IsSmall) return new BigDouble(a.value + b.value);
            if (a.numerator == 0) return b;
            if (b.numerator == 0) return a;
            if (a.exponent < b.exponent) (a, b) = (b, a);
            if (a.exponent - b.exponent > 17) return a;
            return From(a.numerator + scale(b.numerator, b.exponent - a.exponent), a.exponent);
        }

        public static BigDouble operator -(BigDouble a, BigDouble b)
        {
            return a + (b.IsSmall ? new BigDouble(-b.value) : new BigDouble(-b.numerator, b.exponent));
        }

        public static BigDouble operator *(BigDouble a, BigDouble b)
        {
            if (a.numerator == 0 || b.numerator == 0) return new BigDouble(0);
            if (a.IsSmall && b.IsSmall && fitsDouble(a.value * b.value)) return new BigDouble(a.value * b.value);
            return From(a.numerator * b.numerator, a.exponent + b.exponent);
        }

        public static BigDouble operator /(BigDouble a, BigDouble b)
        {
            if (b.numerator == 0) throw new DivideByZeroException();
            if (a.numerator == 0) return a;
            if (a.IsSmall && b.IsSmall && fitsDouble(a.value / b.value)) return new BigDouble(a.value / b.value);
            return From(a.numerator / b.numerator, a.exponent - b.exponent);
        }

        public static bool operator ==(BigDouble a, BigDouble b) => a.Equals(b);
        public static bool operator !=(BigDouble a, BigDouble b) => !a.Equals(b);
        public static bool operator <(BigDouble a, BigDouble b) => a.CompareTo(b) < 0;
        public static bool operator <=(BigDouble a, BigDouble b) => a.CompareTo(b) <= 0;
        public static bool operator >(BigDouble a, BigDouble b) => a.CompareTo(b) > 0;
        public static bool operator >=(BigDouble a, BigDouble b) => a.CompareTo(b) >= 0;

        public int CompareTo(BigDouble other)
        {
            if (IsSmall && other.IsSmall) return value.CompareTo(other.value);
            int sign = Math.Sign(numerator), otherSign = Math.Sign(other.numerator);
            if (sign != otherSign) return sign.CompareTo(otherSign);
            if (exponent != other.exponent) return sign * exponent.CompareTo(other.exponent);
            return numerator.CompareTo(other.numerator);
        }

        public bool Equals(BigDouble other)
        {
            return IsSmall && other.IsSmall ? value == other.value
                : numerator == other.numerator && exponent == other.exponent;
        }

        public override bool Equals(object obj) => obj is BigDouble other && Equals(other);

        public override int GetHashCode() => IsSmall ? value.GetHashCode() : HashCode.Combine(numerator, exponent);

        public static BigDouble Max(BigDouble a, BigDouble b) => a >= b ? a : b;

        public static BigDouble Min(BigDouble a, BigDouble b) => a <= b ? a : b;

        /// <summary>
        /// value^power by repeated squaring; exact as Math.Pow while the result fits a double.
        /// </summary>
        public static BigDouble Pow(BigDouble value, long power)
        {
            if (value.IsSmall && fitsDouble(Math.Pow(value.value, power))) return new BigDouble(Math.Pow(value.value, power));
            if (power < 0) return new BigDouble(1) / Pow(value, -power);
            // (m * 10^e)^power = m^power * 10^(e * power): only the mantissa is multiplied.
            var shift = value.exponent * power;
            BigDouble result = 1;
            for (BigDouble square = value.numerator; power > 0; power >>= 1, square *= square)
            {
                if ((power & 1) == 1) result *= square;
            }
            return From(result.numerator, result.exponent + shift);
        }

        /// <summary>
        /// Rounded down to the given number of decimals (1.159 -> 1.15 with 2).
        /// </summary>
        public BigDouble Floor(int decimals) => roundTo(decimals, Math.Floor);

        /// <summary>
        /// Rounded to the given number of decimals; values too large to have digits there stay as
        /// they are.
        /// </summary>
        public BigDouble RoundSmall(int decimals) => roundTo(decimals, Math.Round);

        private BigDouble roundTo(int decimals, Func<double, double> round)
        {
            // No digit at that decimal place (every value beyond a double's range, too): nothing to round.
            if (exponent + decimals >= 17) return this;
            decimals = Math.Min(decimals, (int)DoubleRange);
            var x = IsSmall ? scale(value, decimals) : Math.Sign(numerator) * 1e-10; // tiny: below one unit there
            // Undoes the error of the scaling itself, e.g. 1.15 * 100 = 114.99999999999999.
            var whole = Math.Round(x);
            if (Math.Abs(x - whole) <= 2 * (Math.BitIncrement(Math.Abs(x)) - Math.Abs(x))) x = whole;
            return new BigDouble(scale(round(x), -decimals));
        }

        public double ToDouble() => IsSmall ? value : exponent < 0 ? 0 : numerator * double.PositiveInfinity;

        public float ToFloat() => (float)ToDouble();

        /// <summary>
        /// Truncated toward zero, limited to the int range.
        /// </summary>
        public int ToInt() => (int)Math.Clamp(Math.Truncate(ToDouble()), int.MinValue, int.MaxValue);

        /// <summary>
        /// Truncated toward zero, limited to the long range.
        /// </summary>
        public long ToLong()
        {
            var d = Math.Truncate(ToDouble());
            return d >= long.MaxValue ? long.MaxValue : d <= long.MinValue ? long.MinValue : (long)d;
        }

        /// <summary>
        /// The value for saving and reading back: "22.5", "1E+20", or mantissa and exponent
        /// beyond a double's range, "1.5e400".
        /// </summary>
        public override string ToString()
        {
            return IsSmall ? value.ToString("R", CultureInfo.InvariantCulture)
                : numerator.ToString("R", CultureInfo.InvariantCulture) + "e" + exponent.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The value for display, as BigString shows it ("1.23K").
        /// </summary>
        public string ToString(int decimals) => BigString.ToString(this, decimals);

        /// <summary>
        /// Reads a number in invariant notation ("1000", "22.5", "1.5e3", "1.5e400").
        /// </summary>
        public static bool TryParse(string s, out BigDouble result)
        {
            result = default(BigDouble);
            if (string.IsNullOrWhiteSpace(s)) return false;
            s = s.Trim();
            var style = NumberStyles.Float;
            if (double.TryParse(s, style, CultureInfo.InvariantCulture, out var d) && !double.IsInfinity(d) && !double.IsNaN(d)
                && (d != 0 || !hasNonZeroDigit(s)))
            {
                result = new BigDouble(d);
                return true;
            }
            // Beyond a double's range: mantissa and exponent on their own.
            var e = s.IndexOfAny(new[] { 'e', 'E' });
            if (e > 0 && double.TryParse(s.Substring(0, e), style, CultureInfo.InvariantCulture, out var m)
                && long.TryParse(s.Substring(e + 1), NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out var exp)
                && !double.IsInfinity(m) && !double.IsNaN(m))
            {
                result = From(m, exp);
                return true;
            }
            return false;
        }

        private static bool hasNonZeroDigit(string s)
        {
            var e = s.IndexOfAny(new[] { 'e', 'E' });
            foreach (var c in e < 0 ? s : s.Substring(0, e))
            {
                if (c >= '1' && c <= '9') return true;
            }
            return false;
        }

        // v * 10^power, through correctly rounded powers of ten (in two steps beyond +-300).
        private static double scale(double v, long power)
        {
            while (power > DoubleRange) { v *= 1e300; power -= DoubleRange; }
            while (power < -DoubleRange) { v /= 1e300; power += DoubleRange; }
            return power >= 0 ? v * powersOf10[power] : v / powersOf10[-power];
        }

        private static double[] buildPowersOf10()
        {
            var p = new double[DoubleRange + 1];
            for (var i = 0; i < p.Length; i++) p[i] = double.Parse("1e" + i, CultureInfo.InvariantCulture);
            return p;
        }
    }
}
