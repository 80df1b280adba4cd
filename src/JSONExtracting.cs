using System;
using Big;

/// <summary>
/// Typed readers of a JSON object's fields: each returns onError() when the field is missing or
/// holds a value of another type. A BigDouble is a JSON number or a string in BigDouble's own
/// notation ("1.5e400", as BigDouble.ToString() prints it).
/// </summary>
public static class JSONExtracting
{
    public static bool asBool(this JSONObject json, string key, Func<bool> onError)
    {
        var field = json?.GetField(key);
        return field != null && field.IsBool ? field.b : onError();
    }

    public static float asFloat(this JSONObject json, string key, Func<float> onError)
    {
        var field = json?.GetField(key);
        return field != null && field.IsNumber ? field.f : onError();
    }

    /// <summary>
    /// A whole number in the int range (30 and 30.0 both read as 30).
    /// </summary>
    public static int asInt(this JSONObject json, string key, Func<int> onError)
    {
        var field = json?.GetField(key);
        return field != null && field.IsNumber && wholeNumber(field, int.MinValue, int.MaxValue, out var value) ? (int)value : onError();
    }

    public static long asLong(this JSONObject json, string key, Func<long> onError)
    {
        var field = json?.GetField(key);
        return field != null && field.IsNumber && wholeNumber(field, long.MinValue, long.MaxValue, out var value) ? value : onError();
    }

    public static string asString(this JSONObject json, string key, Func<string> onError)
    {
        var field = json?.GetField(key);
        return field != null && field.IsString ? field.str : onError();
    }

    public static BigDouble asBigDouble(this JSONObject json, string key, Func<BigDouble> onError)
    {
        var field = json?.GetField(key);
        if (field != null && field.IsNumber) return field.useInt ? new BigDouble(field.i) : new BigDouble(field.n);
        return field != null && field.IsString && BigDouble.TryParse(field.str, out var value) ? value : onError();
    }

    /// <summary>
    /// The field when it is of the expected type; otherwise an empty JSON value of that type, so
    /// that reading on from it gives each reader's default.
    /// </summary>
    public static JSONObject asJSONObject(this JSONObject json, string key, JSONObject.Type expectedType)
    {
        var field = json?.GetField(key);
        return field != null && field.type == expectedType ? field : JSONObject.Create(expectedType);
    }

    /// <summary>
    /// The field turned into a T by parser; onError() when the field is missing or null.
    /// </summary>
    public static T asCustom<T>(this JSONObject json, string key, Func<JSONObject, T> parser, Func<T> onError)
    {
        var field = json?.GetField(key);
        return field != null && !field.IsNull ? parser(field) : onError();
    }

    /// <summary>
    /// An onError for the readers above that throws, naming the object that lacked the field.
    /// </summary>
    public static Func<T> toError<T>(this JSONObject json)
    {
        return () => throw new FormatException("Missing or invalid " + typeof(T).Name + " field in JSON: " + json);
    }

    private static bool wholeNumber(JSONObject number, long min, long max, out long value)
    {
        if (number.useInt)
        {
            value = number.i;
            return value >= min && value <= max;
        }
        value = (long)number.n;
        return Math.Floor(number.n) == number.n && number.n >= min && number.n <= max;
    }
}
