/*
 * Reads the "storyconfig" tab-separated resource and turns each data row into a StorySequence,
 * keyed by its id. A row holds an id, three flags saying which player options exist, and three
 * speaker names for the ending lines. The two helpers build localisation keys by adding suffixes
 * such as ".o1", ".r1" and ".e1" to the id. StoryService calls parse once and then fills in each
 * comment's text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UniRx;

public class StoryConfigParser
{
	public static Dictionary<string, StorySequence> parse()
	{
		var storediags = TSVParser.parser.parseResource("storyconfig");
		var storylist = storediags.Skip(1).Select(line =>
		{ // Skip the first record as it contains headers
			var id_str = TSVExtracting.asString(line, 0, TSVExtracting.toError<string>(line));
			var initComment = new StoryComment(StorySequenceState.START, id_str, StoryCharacter.NPC);

			var o1 = TSVExtracting.asBool(line, 1, v => false);
			var o2 = TSVExtracting.asBool(line, 2, v => false);
			var o3 = TSVExtracting.asBool(line, 3, v => false);
			var dialogue = getDialogue(id_str, o1, o2, o3);

			var end_1_str = TSVExtracting.asString(line, 4, TSVExtracting.toError<string>(line));
			var end_2_str = TSVExtracting.asString(line, 5, TSVExtracting.toError<string>(line));
			var end_3_str = TSVExtracting.asString(line, 6, TSVExtracting.toError<string>(line));
			// An empty cell becomes "NONE" so getEnding drops that ending. Any other text must
			// exactly match a StoryCharacter name, or Enum.Parse throws; for example, "NPC" gives
			// StoryCharacter.NPC.
			var end_1 = (StoryCharacter)System.Enum.Parse(typeof(StoryCharacter), string.IsNullOrEmpty(end_1_str) ? "NONE":end_1_str);
			var end_2 = (StoryCharacter)System.Enum.Parse(typeof(StoryCharacter), string.IsNullOrEmpty(end_2_str) ? "NONE":end_2_str);
			var end_3 = (StoryCharacter)System.Enum.Parse(typeof(StoryCharacter), string.IsNullOrEmpty(end_3_str) ? "NONE":end_3_str);
			var end = getEnding(id_str, end_1, end_2, end_3);

			return new StorySequence(id_str, initComment, dialogue, end);
		}).ToList();

		// ToDictionary throws on a repeated id, so every row's id must be unique.
		return storylist.ToDictionary(s => s.id, s => s);
	}

	/// <summary>
	/// Each set flag adds a pair of a player option and the NPC reply. The list is packed, so flags
	/// false, true, true give two entries, and index 0 holds the ".o2"/".r2" pair.
	/// </summary>
	private static List<Tuple<StoryComment,StoryComment>> getDialogue(string id, bool o1, bool o2, bool o3)
	{
		var list = new List<Tuple<StoryComment, StoryComment>>();
		if (o1)
			list.Add(new Tuple<StoryComment, StoryComment>(new StoryComment(StorySequenceState.OPTIONS, id + ".o1", StoryCharacter.PLAYER), new StoryComment(StorySequenceState.REPLY1, id+".r1", StoryCharacter.NPC)));
		if (o2)
			list.Add(new Tuple<StoryComment, StoryComment>(new StoryComment(StorySequenceState.OPTIONS, id + ".o2", StoryCharacter.PLAYER), new StoryComment(StorySequenceState.REPLY2, id+".r2", StoryCharacter.NPC)));
		if (o3)
			list.Add(new Tuple<StoryComment, StoryComment>(new StoryComment(StorySequenceState.OPTIONS, id + ".o3", StoryCharacter.PLAYER), new StoryComment(StorySequenceState.REPLY3, id+".r3", StoryCharacter.NPC)));

		return list;
	}

	/// <summary>
	/// Each ending keeps its column's state and suffix, and the parsed character is its speaker.
	/// NONE columns are skipped and the list is packed the same way as the options.
	/// </summary>
	private static List<StoryComment> getEnding(string id, StoryCharacter e1, StoryCharacter e2, StoryCharacter e3)
	{
		var list = new List<StoryComment>();
		if (e1 != StoryCharacter.NONE)
			list.Add(new StoryComment(StorySequenceState.END1, id + ".e1", e1));
		if (e2 != StoryCharacter.NONE)
			list.Add(new StoryComment(StorySequenceState.END2, id + ".e2", e2));
		if (e3 != StoryCharacter.NONE)
			list.Add(new StoryComment(StorySequenceState.END3, id + ".e3", e3));
		return list;
	}
}
