using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

public class NpcParser
{
	/// <summary>
	/// Reads items/npcs_&lt;gender&gt;, skipping the header row. Every row gets the requested
	/// gender.
	/// </summary>
	public static List<Npc> LoadNpcs(Avatar.Gender gender)
	{
		return (from line in TSVParser.parser.parseResource("items/npcs_" + gender.ToString().ToLowerInvariant()).Skip(1)
			select LineToNpc(line, gender)).ToList();
	}

	private static Npc LineToNpc(string[] line, Avatar.Gender gender)
	{
		string text = line.asString(0, line.toError<string>()).Trim();
		Color skinColor = EquippableItemParser.HexToColor(line.asString(1, line.toError<string>()).Trim());
		string text2 = line.asString(2, line.toError<string>()).Trim();
		Dictionary<EquippableItemType, string> dictionary = new Dictionary<EquippableItemType, string>();
		// Empty entries are dropped, so a trailing comma or an empty cell gives an NPC with no
		// items.
		IEnumerable<string> enumerable = (from i in text2.Split(',')
			where i.Length > 0
			select i).ToList();
		foreach (string item in enumerable)
		{
			string[] array = item.Split(':');
			// Each entry is "Type:id". A duplicate type throws in Add, and an unknown type name
			// throws in Enum.Parse.
			dictionary.Add((EquippableItemType)System.Enum.Parse(typeof(EquippableItemType), array[0]), array[1]);
		}
		return new Npc(text, gender, skinColor, dictionary);
	}

	public static string NpcsToString(List<Npc> npcs)
	{
		StringBuilder stringBuilder = new StringBuilder();
		// The header names a Gender column, but rows contain only name, colour and items. The
		// loader skips the header and does not read gender from rows.
		stringBuilder.AppendLine("Name\tGender\tSkinColor\tItems");
		foreach (Npc npc in npcs)
		{
			string[] value = (from i in npc.Items
				where i.Value != null && i.Value.Length > 0
				select i.Key.ToString() + ":" + i.Value).ToArray();
			stringBuilder.AppendLine(npc.Name + "\t" + EquippableItemParser.ColorToHex(npc.SkinColor) + "\t" + string.Join(",", value));
		}
		return stringBuilder.ToString();
	}

	public static Avatar NpcToAvatar(Npc npc)
	{
		return new Avatar(npc.Name, npc.Gender, npc.SkinColor, npc.Items);
	}
}
