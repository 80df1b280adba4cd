using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Reads the wardrobe item catalogues and the colours written in the item and NPC tables.
/// </summary>
public static class EquippableItemParser
{
    /// <summary>
    /// "RRGGBB" or "RRGGBBAA" hex, with or without a leading '#'; without alpha the colour is
    /// opaque. Text that is not hex gives Color.clear.
    /// </summary>
    public static Color HexToColor(string hex)
    {
        string h = (hex ?? string.Empty).Trim().TrimStart('#');
        if (h.Length != 6 && h.Length != 8)
        {
            return Color.clear;
        }
        float[] channels = new float[] { 1f, 1f, 1f, 1f };
        for (int i = 0; i < h.Length / 2; i++)
        {
            int value;
            if (!int.TryParse(h.Substring(i * 2, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out value))
            {
                return Color.clear;
            }
            channels[i] = value / 255f;
        }
        return new Color(channels[0], channels[1], channels[2], channels[3]);
    }

    /// <summary>
    /// "RRGGBB" for an opaque colour, "RRGGBBAA" otherwise, upper case without '#', so that
    /// HexToColor reads it back.
    /// </summary>
    public static string ColorToHex(Color color)
    {
        string hex = toByte(color.r).ToString("X2") + toByte(color.g).ToString("X2") + toByte(color.b).ToString("X2");
        int alpha = toByte(color.a);
        return alpha == 255 ? hex : hex + alpha.ToString("X2");
    }

    /// <summary>
    /// The item catalogue of one gender, by item id.
    /// </summary>
    public static Dictionary<string, EquippableItemData> ParseEquippableItems(Avatar.Gender gender)
    {
        return new Dictionary<string, EquippableItemData>();
    }

    /// <summary>
    /// Every tag the item catalogues use.
    /// </summary>
    public static List<string> ParseItemTags()
    {
        return new List<string>();
    }

    private static int toByte(float channel)
    {
        return (int)Math.Round(Math.Min(1f, Math.Max(0f, channel)) * 255f);
    }
}
