/*
 * Holds the data for a story. StoryComment is one line: its state, localisation key and speaker,
 * plus text and talk timing that are filled in later. StorySequence holds the opening comment, the
 * option and reply pairs, and the endings. Its reactive Step is what NextState moves forward and
 * what the manager and service watch.
 */
using System.Collections.Generic;
using UniRx;
using System;

public enum StoryCharacter { NONE, PLAYER, NPC };

public class StoryComment
{
	public StorySequenceState State;
	public string LocID;
	public StoryCharacter Character;
	public string LocalizedComment;
	/// <summary>
	/// These defaults apply until SetupTalkAnimation overrides them.
	/// </summary>
	public float TalkAnimationLength = 1.0f;
	public string TalkAnimationSound = "Gibberish";

	public StoryComment(StorySequenceState sss, string c, StoryCharacter sc)
	{
		State = sss;
		LocID = c;
		Character = sc;
	}

	public void SetupTalkAnimation(string localisedString, float length, string sound)
	{
		LocalizedComment = localisedString;
		TalkAnimationLength = length;
		TalkAnimationSound = sound;
	}

	/// <summary>
	/// A single shared sentinel with state NONE. When Step holds it, no line is active; setting
	/// Step to it ends the story.
	/// </summary>
	public static StoryComment EMPTY = new StoryComment(StorySequenceState.NONE, string.Empty, StoryCharacter.NONE);
}

public class StorySequence
{
	public string id;
	public StoryComment Start;
	public List<Tuple<StoryComment, StoryComment>> DialogueOptions;
	public List<StoryComment> EndDialogue;
	/// <summary>
	/// Starts at EMPTY. A ReactiveProperty sends its current value to each new subscriber.
	/// </summary>
	public ReactiveProperty<StoryComment> Step = new ReactiveProperty<StoryComment>(StoryComment.EMPTY);

	public StorySequence() { }
	public StorySequence(string storyID, StoryComment sc, List<Tuple<StoryComment, StoryComment>> dialogue, List<StoryComment> end)
	{
		id = storyID;
		Start = sc;
		DialogueOptions = dialogue;
		EndDialogue = end;
	}

	public void StartSequence()
	{
		Step.Value = Start;
	}

	/// <summary>
	/// Steps through the story: NONE goes to Start, START goes to the first option, and OPTIONS
	/// with option 1–3 goes to reply option-1. From a reply with option 0 it goes to the first
	/// ending, from END1 to the second and from END2 to the third; anything else goes to EMPTY. A
	/// non-zero option outside OPTIONS leaves Step unchanged.
	/// </summary>
	public void NextState(int option = 0)
	{
		if (Step.Value.State == StorySequenceState.NONE)
		{
			Step.Value = Start;
		}
		else if (Step.Value.State == StorySequenceState.START)
		{
			// Needs at least one dialogue option. Every option has the OPTIONS state, so the first
			// one stands for the whole choice screen.
			Step.Value = DialogueOptions[0].Item1;
		}
		else if (option != 0) // option is 1, 2 or 3
		{
			if (Step.Value.State == StorySequenceState.OPTIONS)
			{
				switch(option) {
				case 1:
					Step.Value = DialogueOptions[0].Item2;
					break;
				case 2:
					Step.Value = DialogueOptions[1].Item2;
					break;
				case 3:
					Step.Value = DialogueOptions[2].Item2;
					break;
				default:
					// Values other than 1, 2 and 3 throw; a chosen option also needs that many
					// entries in DialogueOptions.
					throw new SystemException("Invalid option index "+ option + " for dialogue option.");
				}
			}
		}
		else
		{
			if (EndDialogue.Count > 0 && (Step.Value.State == StorySequenceState.REPLY1 || Step.Value.State == StorySequenceState.REPLY2 || Step.Value.State == StorySequenceState.REPLY3))
			{
				Step.Value = EndDialogue[0];
			}
			else if (Step.Value.State == StorySequenceState.END1 && EndDialogue.Count > 1)
			{
				Step.Value = EndDialogue[1];
			}
			else if (Step.Value.State == StorySequenceState.END2 && EndDialogue.Count > 2)
			{
				Step.Value = EndDialogue[2];
			}
			else
			{
				Step.Value = StoryComment.EMPTY;
			}
		}
	}

	/// <summary>
	/// A sentinel sequence whose fields are left unset; StoryService uses it to mean no story is
	/// running.
	/// </summary>
	static public StorySequence EMPTY= new StorySequence();
}
