/*
 * Converts NPCs between tab-separated rows, Npc objects and Avatar objects. LoadNpcs reads one
 * resource per gender and skips its header row. NpcsToString writes rows in the column order
 * LineToNpc reads.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

public class NpcParser
{
	public static List<Npc> LoadNpcs(Avatar.Gender gender)
	{
		return (from line in TSVParser.parser.parseResource("items/npcs_" + gender.ToString().ToLowerInvariant()).Skip(1)
			select LineToNpc(line, gender)).ToList();
	}

	/// <summary>
	/// Reads column 0 as the name, column 1 as a hex skin color and column 2 as comma-separated
	/// Type:item pairs.
	/// </summary>
	private static Npc LineToNpc(string[] line, Avatar.Gender gender)
	{
		string name = line.asString(0, line.toError<string>()).Trim();
		Color skinColor = EquippableItemParser.HexToColor(line.asString(1, line.toError<string>()).Trim());
		string itemList = line.asString(2, line.toError<string>()).Trim();
		Dictionary<EquippableItemType, string> items = new Dictionary<EquippableItemType, string>();
		// Empty entries, such as one left by a trailing comma, are dropped. "Hat:cap,Shirt:tee,"
		// gives two items.
		IEnumerable<string> itemEntries = (from entry in itemList.Split(',')
			where entry.Length > 0
			select entry).ToList();
		foreach (string item in itemEntries)
		{
			string[] parts = item.Split(':');
			// A duplicate type makes Add throw. So does an entry with no colon or an unknown type
			// name.
			items.Add((EquippableItemType)System.Enum.Parse(typeof(EquippableItemType), parts[0]), parts[1]);
		}
		return new Npc(name, gender, skinColor, items);
	}

	public static string NpcsToString(List<Npc> npcs)
	{
		StringBuilder tsv = new StringBuilder();
		tsv.AppendLine("Name\tGender\tSkinColor\tItems");
		foreach (Npc npc in npcs)
		{
			// Items whose value is null or empty are left out of the row.
			string[] itemEntries = (from item in npc.Items
				where item.Value != null && item.Value.Length > 0
				select item.Key.ToString() + ":" + item.Value).ToArray();
			tsv.AppendLine(npc.Name + "\t" + EquippableItemParser.ColorToHex(npc.SkinColor) + "\t" + string.Join(",", itemEntries));
		}
		return tsv.ToString();
	}

	public static Avatar NpcToAvatar(Npc npc)
	{
		return new Avatar(npc.Name, npc.Gender, npc.SkinColor, npc.Items);
	}
}
