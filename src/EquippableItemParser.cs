using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

/// <summary>
/// Reads the wardrobe item catalogues and the colours written in the item and NPC tables.
/// </summary>
public static class EquippableItemParser
{
    /// <summary>
    /// The catalogue of a gender is items/items_female or items/items_male: id, type, name, icon
    /// animation, attachments ("slot:region:atlas", comma-separated), colours (mainR, shadowR,
    /// mainG, shadowG, mainB, shadowB as hex; missing ones stay clear), tags, price in gems,
    /// unlock TierID (W1 when empty) and disabled slots.
    /// </summary>
    public const string TABLE = "items/items_";

    /// <summary>
    /// "RRGGBB" or "RRGGBBAA" hex; without alpha the colour is opaque.
    /// </summary>
    public static Color HexToColor(string hex)
    {
        float[] channels = new float[] { 1f, 1f, 1f, 1f };
        for (int i = 0; i < hex.Length / 2; i++)
        {
            channels[i] = int.Parse(hex.Substring(i * 2, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture) / 255f;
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
        return TSVParser.parser.parseResource(TABLE + gender.ToString().ToLowerInvariant()).Skip(1)
            .Select(lineToItem)
            .ToDictionary(item => item.id);
    }

    /// <summary>
    /// Every tag the item catalogues use.
    /// </summary>
    public static List<string> ParseItemTags()
    {
        return ParseEquippableItems(Avatar.Gender.FEMALE).Values.Concat(ParseEquippableItems(Avatar.Gender.MALE).Values)
            .SelectMany(item => item.tags)
            .Distinct()
            .ToList();
    }

    private static EquippableItemData lineToItem(string[] line)
    {
        string[] hex = cells(line, 5);
        Func<int, Color> color = i => i < hex.Length ? HexToColor(hex[i]) : Color.clear;
        CustomColors colors = new CustomColors(color(0), color(1), color(2), color(3), color(4), color(5));
        // The region names the attachment.
        EquippableItemAttachment[] attachments = cells(line, 4)
            .Select(a => a.Split(':'))
            .Select(a => (EquippableItemAttachment)new SpineAtlasRegionAttachment(a[1], a[0], a[1], a[2], false, colors))
            .ToArray();
        return new EquippableItemData(
            line.asString(0, line.toError<string>()).Trim(),
            line.asEnum(1, line.toError<EquippableItemType>()),
            line.asString(2, line.toError<string>()).Trim(),
            line.asString(3, line.toError<string>()).Trim(),
            attachments,
            cells(line, 6).ToList(),
            line.asLong(7, _ => 0L),
            line.asEnum(8, _ => TierID.W1),
            cells(line, 9));
    }

    // The comma-separated entries of a cell; none for a missing or empty cell.
    private static string[] cells(string[] line, int index)
    {
        return line.asString(index, _ => string.Empty).Split(',').Select(c => c.Trim()).Where(c => c.Length > 0).ToArray();
    }

    private static int toByte(float channel)
    {
        return (int)Math.Round(Math.Min(1f, Math.Max(0f, channel)) * 255f);
    }
}
