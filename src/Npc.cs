/*
 * Holds one NPC's name, gender, skin color and the item name for each equipped type. It keeps the
 * given dictionary by reference.
 */
using System.Collections.Generic;
using UnityEngine;

public class Npc
{
	public string Name;

	public Avatar.Gender Gender;

	public Color SkinColor;

	public Dictionary<EquippableItemType, string> Items;

	public Npc(string name, Avatar.Gender gender, Color skinColor, Dictionary<EquippableItemType, string> items)
	{
		Name = name;
		Gender = gender;
		SkinColor = skinColor;
		Items = items;
	}
}
