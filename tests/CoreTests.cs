/*
 * Checks the game's number and data-parsing types by direct calls, with no scene running.
 * BigDouble arithmetic, powers, rounding, conversions and ordering are tested across exponents far
 * beyond a double's limit of about 1.8e308. BigString's suffixed text is checked next, then
 * JSONObject parsing, printing, rejection of malformed text and typed readers with fallbacks, and
 * the per-cell readers on string arrays. Every textual number goes through Big, so a bad
 * InlineData fails loudly instead of becoming a default value. The tests share no state.
 */
using System;
using System.Globalization;
using Big;
using Xunit;

/// <summary>
/// The game's own core types: BigDouble and BigString, JSONObject with JSONExtracting, and the
/// TSV tables with TSVExtracting.
/// </summary>
public class CoreTests
{
    /// <summary>
    /// Asserts that TryParse succeeded, so the caller only ever gets a parsed value, and the
    /// message names the string that failed.
    /// </summary>
    static BigDouble Big(string s)
    {
        Assert.True(BigDouble.TryParse(s, out var value), "not a number: " + s);
        return value;
    }

    /// <summary>
    /// Each row is a, op, b and the expected result. 4.44e101 * 1e300 lands at exponent 401, where
    /// a double would be infinity. 1 - 1e400 shows the small operand vanishing. 0.1 + 0.2 shows
    /// that small values keep double rounding.
    /// </summary>
    [Theory]
    [InlineData("4.44e101", '*', "1e300", "4.44e401")]
    [InlineData("4.44e401", '/', "1e300", "4.44e101")]
    [InlineData("1e400", '-', "1", "1e400")]
    [InlineData("1", '-', "1e400", "-1e400")]
    [InlineData("1e400", '-', "1e400", "0")]
    [InlineData("5e399", '+', "5e399", "1e400")]
    [InlineData("1e-200", '*', "1e-200", "1e-400")]
    [InlineData("0.1", '+', "0.2", "0.30000000000000004")]
    [InlineData("109", '*', "1", "109")]
    public void ArithmeticIsRightAcrossExponents(string a, char op, string b, string expected)
    {
        // Any op character other than '+', '-' or '*' falls through to division.
        var result = op == '+' ? Big(a) + Big(b) : op == '-' ? Big(a) - Big(b) : op == '*' ? Big(a) * Big(b) : Big(a) / Big(b);

        Assert.Equal(Big(expected), result);
        // Equality alone could accept a differently normalised value, so the exponents must match
        // too; for example, 5e399 + 5e399 must carry into the exponent of 1e400.
        Assert.Equal(Big(expected).exponent, result.exponent);
        // Within a double's range the result is the double's, to the last bit.
        if (Math.Abs(result.exponent) < 300)
            Assert.Equal(double.Parse(expected, CultureInfo.InvariantCulture), result.ToDouble());
    }

    [Fact]
    public void PowAndRoundingKeepTheirDigits()
    {
        // 1.5² = 2.25, and 10 * 2.25 = 22.5, with an int on the left of the BigDouble product.
        Assert.Equal(new BigDouble(22.5), 10 * BigDouble.Pow(1.5, 2));
        Assert.Equal(Big("1e400"), BigDouble.Pow(10, 400));
        // Floor(2) must keep 1.15 even though 1.15 has no exact double form. For -1.151 it rounds
        // toward minus infinity, giving -1.16 rather than -1.15.
        Assert.Equal(new BigDouble(1.15), new BigDouble(1.15).Floor(2));
        Assert.Equal(new BigDouble(-1.16), new BigDouble(-1.151).Floor(2));
        // 9007199254740991 is 2^53 - 1, the largest integer a double holds exactly, so it must
        // survive the round trip to long.
        Assert.Equal(9007199254740991L, new BigDouble(9007199254740991L).ToLong());
        // A value past int's range saturates at int.MaxValue.
        Assert.Equal(int.MaxValue, Big("1e400").ToInt());
    }

    /// <summary>
    /// Rows cover equal exponents compared by mantissa (2e400 vs 1.5e400), negatives where the
    /// larger magnitude is smaller, a negative against a tiny positive, and 2.5 vs 2.50, which are
    /// equal.
    /// </summary>
    [Theory]
    [InlineData("2e400", "1.5e400", 1)]
    [InlineData("-1e400", "-9e399", -1)]
    [InlineData("-1e400", "1e-400", -1)]
    [InlineData("1e300", "1e301", -1)]
    [InlineData("2.5", "2.50", 0)]
    public void ComparisonOrdersAcrossExponents(string a, string b, int expected)
    {
        // CompareTo may return any magnitude, so only its sign is compared, and each operator must
        // agree with it.
        Assert.Equal(expected, Math.Sign(Big(a).CompareTo(Big(b))));
        Assert.Equal(expected > 0, Big(a) > Big(b));
        Assert.Equal(expected <= 0, Big(a) <= Big(b));
        Assert.Equal(expected == 0, Big(a) == Big(b));
    }

    /// <summary>
    /// 999999.999 must show 999.99K, so digits are cut rather than rounded up to a next suffix.
    /// 1e2100 falls back to exponent form. Negatives keep their sign before the suffix.
    /// </summary>
    [Theory]
    [InlineData("1234", 2, "1.23K")]
    [InlineData("999", 2, "999")]
    [InlineData("999999.999", 2, "999.99K")]
    [InlineData("1e2100", 0, "1e2100")]
    [InlineData("4.44e401", 2, "444ey")]
    [InlineData("-1234567", 2, "-1.23M")]
    public void BigStringShowsSuffixedNumbers(string value, int decimals, string expected)
    {
        Assert.Equal(expected, BigString.ToString(Big(value), decimals));
    }

    [Theory]
    [InlineData("{ \"a\" : 1, \"b\" : [true, null, \"x\\\"y\\u00e9\"], \"c\": {\"d\": -2.5e3} }", "{\"a\":1,\"b\":[true,null,\"x\\\"yé\"],\"c\":{\"d\":-2500}}")]
    [InlineData("[638000000000000001, 0.1, \"tab\\tline\\n\"]", "[638000000000000001,0.1,\"tab\\tline\\n\"]")]
    [InlineData(" {} ", "{}")]
    public void JsonPrintsWhatItParsed(string json, string expected)
    {
        Assert.Equal(expected, new JSONObject(json).ToString());
        // Parsing the printed text again must print the same text.
        Assert.Equal(expected, new JSONObject(expected).ToString());
    }

    /// <summary>
    /// The rows are: empty input, an unclosed object, a member without a value, a missing comma, an
    /// unterminated string, and content after a complete value.
    /// </summary>
    [Theory]
    [InlineData("")]
    [InlineData("{")]
    [InlineData("{\"a\":}")]
    [InlineData("[1 2]")]
    [InlineData("\"open")]
    [InlineData("[1] 2")]
    public void InvalidJsonThrows(string json)
    {
        Assert.Throws<FormatException>(() => JSONObject.Create(json));
    }

    [Fact]
    public void JsonReadersFallBackOnMissingOrOtherTypes()
    {
        var json = new JSONObject("{\"n\":30.0,\"s\":\"x\",\"t\":638000000000000001,\"big\":\"1.5e400\"}");

        // 30.0 reads as the int 30, but the string "x" yields the fallback instead of failing.
        Assert.Equal(30, json.asInt("n", () => -1));
        Assert.Equal(-1, json.asInt("s", () => -1));
        Assert.Equal("d", json.asString("missing", () => "d"));
        Assert.Equal(638000000000000001L, json.asLong("t", () => 0));
        Assert.Equal(Big("1.5e400"), json.asBigDouble("big", () => 0));
        // The fallback from toError throws, and its message quotes the JSON, here checked for the
        // "s" member.
        var e = Assert.Throws<FormatException>(() => json.asInt("missing", json.toError<int>()));
        Assert.Contains("\"s\":\"x\"", e.Message);
    }

    [Fact]
    public void TsvRowGivesGoodCellsAndReportsBadOnes()
    {
        var row = new[] { "7", "x", "1.5e400", "addToCoins" };

        Assert.Equal(7, row.asInt(0, _ => -1));
        string seen = null;
        // The fallback receives the raw cell text.
        Assert.Equal(-2, row.asInt(1, cell => { seen = cell; return -2; }));
        Assert.Equal("x", seen);
        // An index past the row's end gives the fallback a null cell.
        Assert.Equal(-3, row.asInt(9, cell => cell == null ? -3 : -1));
        Assert.Equal(Big("1.5e400"), row.asBigDouble(2, _ => 0));
        Assert.Equal(RewardType.addToCoins, row.asEnum<RewardType>(3, _ => RewardType.none));
        var e = Assert.Throws<FormatException>(() => row.asLong(1, row.toError<long>()));
        // The error message shows the row's cells joined by tabs.
        Assert.Contains("7\tx", e.Message);
    }
}
