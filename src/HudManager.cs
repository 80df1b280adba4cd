using System;

public static class HudManager
{
    /// <summary>
    /// A timer's text: "mm:ss" under an hour, "hh:mm:ss" from an hour on (4 hours: "04:00:00");
    /// fractions of a second are cut off, negative times show "00:00".
    /// </summary>
    public static string formatSeconds(float seconds)
    {
        var t = TimeSpan.FromSeconds(Math.Max(0, Math.Floor(seconds)));
        return t.TotalHours >= 1 ? ((int)t.TotalHours).ToString("00") + t.ToString(@"\:mm\:ss") : t.ToString(@"mm\:ss");
    }
}
