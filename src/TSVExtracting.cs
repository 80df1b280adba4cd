using System;
using System.Globalization;
using Big;

/// <summary>
/// Typed readers of a table row's cells. Each returns onError(cell) when the cell is missing
/// (cell null), empty (except for strings) or does not parse as the type (invariant culture).
/// </summary>
public static class TSVExtracting
{
    public static string asString(this string[] line, int index, Func<string, string> onError)
    {
        var cell = cellAt(line, index);
        return cell != null ? cell : onError(cell);
    }

    public static bool asBool(this string[] line, int index, Func<string, bool> onError)
    {
        return asCustom(line, index, parseBool, onError);
    }

    public static int asInt(this string[] line, int index, Func<string, int> onError)
    {
        return asCustom(line, index, cell => int.Parse(cell, NumberStyles.Integer, CultureInfo.InvariantCulture), onError);
    }

    public static long asLong(this string[] line, int index, Func<string, long> onError)
    {
        return asCustom(line, index, cell => long.Parse(cell, NumberStyles.Integer, CultureInfo.InvariantCulture), onError);
    }

    public static float asFloat(this string[] line, int index, Func<string, float> onError)
    {
        return asCustom(line, index, cell => float.Parse(cell, NumberStyles.Float, CultureInfo.InvariantCulture), onError);
    }

    public static BigDouble asBigDouble(this string[] line, int index, Func<string, BigDouble> onError)
    {
        return asCustom(line, index, cell => BigDouble.TryParse(cell, out var value) ? value : throw new FormatException(cell), onError);
    }

    /// <summary>
    /// One of T's names, exactly.
    /// </summary>
    public static T asEnum<T>(this string[] line, int index, Func<string, T> onError) where T : struct, Enum
    {
        return asCustom(line, index, cell => Enum.IsDefined(typeof(T), cell) ? Enum.Parse<T>(cell) : throw new FormatException(cell), onError);
    }

    /// <summary>
    /// The trimmed cell turned into a T by parser; an exception from parser counts as unparsable.
    /// </summary>
    public static T asCustom<T>(this string[] line, int index, Func<string, T> parser, Func<string, T> onError)
    {
        var cell = cellAt(line, index);
        if (string.IsNullOrWhiteSpace(cell)) return onError(cell);
        T value;
        try
        {
            value = parser(cell.Trim());
        }
        catch (Exception e) when (e is FormatException || e is ArgumentException || e is OverflowException)
        {
            return onError(cell);
        }
        return value;
    }

    /// <summary>
    /// An onError for the readers above that throws, naming the row.
    /// </summary>
    public static Func<string, T> toError<T>(this string[] line)
    {
        return cell => throw new FormatException("Bad " + typeof(T).Name + " cell " + (cell == null ? "(missing)" : "'" + cell + "'")
            + " in row: " + string.Join("\t", line ?? new string[0]));
    }

    private static string cellAt(string[] line, int index)
    {
        return line != null && index >= 0 && index < line.Length ? line[index] : null;
    }

    // true/false in any case, or 1/0.
    private static bool parseBool(string cell)
    {
        return cell == "1" || (cell != "0" && bool.Parse(cell));
    }
}
