public static class StringExt
{
    /// <summary>
    /// Undoes JSON string escaping (\" \\ \/ \b \f \n \r \t \uXXXX) of a text that was stored
    /// escaped, such as JSON kept inside a JSON string; a text without escapes stays as it is.
    /// </summary>
    public static string JSONUnescape(this string s)
    {
        var pos = 0;
        return s == null ? null : JSONObject.Unescape(s, ref pos, false);
    }
}
