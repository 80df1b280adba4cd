/*
 * Loads every story when it is injected, fills each comment's localised text and talk timing, and
 * starts specific stories when the player's progress meets set conditions. startStory sets the
 * current sequence, raises StoryStarted, and raises StoryEnded once Step returns to a NONE state.
 * The end handler records the id in StoriesSeen, resets the menus and clears the current sequence,
 * which lets another story start. It also exposes where the next unseen superstar story takes
 * place.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using System.Linq;
using System.Runtime.CompilerServices;
using Zenject;

public class StoryService : IInitializable
{
	[Inject] private UIState uiState;
	[Inject(Id="Root")] private GameObject root;
	[Inject] private LocalizationService loc;
	[Inject] private PlayerData player;

	public Dictionary<string, StorySequence> Stories;
	public Subject<StorySequence> StoryStarted;
	public Subject<StorySequence> StoryEnded;
	public IObservable<string> NextSuperStarStoryLocation;
	private StorySequence m_currentStorySequence = StorySequence.EMPTY;

	public const string BEACH_GYM_STORY_AFTER_PRESTIGE = "Story.superstarbeachgym.1";

	public StoryService()
	{
		StoryStarted = new Subject<StorySequence>();
		StoryEnded = new Subject<StorySequence>();
	}

	[Inject]
	private void Init()
	{
		// Init is the injection method, so Stories is filled before Initialize subscribes anything
		// that calls startStory.
		Stories = StoryConfigParser.parse();

		foreach (var s in Stories)
		{
			var ss = s.Value;
			var ssStart = loc.Text(ss.Start.LocID);
			ss.Start.SetupTalkAnimation(ssStart, getTalkAnimationLength(ssStart), getTalkAnimationSound(ssStart));

			for (var i = 0; i < ss.DialogueOptions.Count; i++) {
				var dialogueOption = ss.DialogueOptions[i];
				var optionOne = loc.Text(dialogueOption.Item1.LocID);
				var optionTwo = loc.Text(dialogueOption.Item2.LocID);
				dialogueOption.Item1.SetupTalkAnimation(optionOne, getTalkAnimationLength(optionOne), getTalkAnimationSound(optionOne));
				dialogueOption.Item2.SetupTalkAnimation(optionTwo, getTalkAnimationLength(optionTwo), getTalkAnimationSound(optionTwo));
			}

			for (var i = 0; i < ss.EndDialogue.Count; i++) {
				var end = ss.EndDialogue[i];
				var endStr = loc.Text(end.LocID);
				end.SetupTalkAnimation(endStr, getTalkAnimationLength(endStr), getTalkAnimationSound(endStr));
			}
		}

		// location logic depends on longterm unlock stories
		NextSuperStarStoryLocation = player.StoriesSeen.ObserveCountChanged(true).Select(_ => getSuperStarStoryLocation()).DistinctUntilChanged(); 
	}

	public void Initialize()
	{
		StoryEnded.Subscribe(ss =>
		{
			// The Contains check keeps the id from being added twice when a story is replayed.
			if (!player.StoriesSeen.Contains(ss.id))
			{
				player.StoriesSeen.Add(ss.id);
			}

			uiState.MenuOpen.Value = Menu.None;
			uiState.ParentMenuOpen.Value = Menu.None;
			// Resetting the current sequence lets startStory accept the next story.
			m_currentStorySequence = StorySequence.EMPTY;
		}).AddTo(root);

		StoryStarted.Subscribe(_ =>
		{
			uiState.MenuOpen.Value = Menu.None;
			uiState.ParentMenuOpen.Value = Menu.StorySequence;
		}).AddTo(root);


		if (!player.StoriesSeen.Contains(PRESTIGE_INTRO_STORY)) {
			// Fires once, when the lifetime bosses beaten reaches exactly 4 and the story is
			// unseen. It then waits until no menu is open and the parent menu is None or Agents,
			// waits one more frame, and starts the story.
			player.LifeTimeBossesBeat.Where(ltb => ltb == 4 && !player.StoriesSeen.Contains(PRESTIGE_INTRO_STORY))
				.Take(1)
				.SelectMany(_ => uiState.MenuOpen.CombineLatest(uiState.ParentMenuOpen, (m,pm) => m == Menu.None && (pm == Menu.None || pm == Menu.Agents))
					.Where(nones => nones).DelayFrame(1, FrameCountType.Update).Take(1)).Subscribe(_ =>
				{
					startStory(PRESTIGE_INTRO_STORY);
				}).AddTo(root);
		}

		if (!player.StoriesSeen.Contains(PRESTIGE_AVAIL_STORY)) {
			// Same pattern as the intro story, triggered at 6 bosses.
			player.LifeTimeBossesBeat.Where(ltb => ltb == 6 && !player.StoriesSeen.Contains(PRESTIGE_AVAIL_STORY))
				.Take(1)
				.SelectMany(_ => uiState.MenuOpen.CombineLatest(uiState.ParentMenuOpen, (m,pm) => m == Menu.None && (pm == Menu.None || pm == Menu.Agents))
					.Where(nones => nones).DelayFrame(1, FrameCountType.Update).Take(1)).Subscribe(_ =>
				{
					startStory(PRESTIGE_AVAIL_STORY);
				}).AddTo(root);
		}

		if (!player.StoriesSeen.Contains(BEACH_GYM_STORY_AFTER_PRESTIGE))
		{
			// Fires once, the first time the streaming theme becomes "Gym" while this story is
			// unseen, and starts it one second later.
			player.StreamingTheme.Where(st => st == "Gym" && !player.StoriesSeen.Contains(BEACH_GYM_STORY_AFTER_PRESTIGE)).Take(1).Delay(TimeSpan.FromSeconds(1.0)).TakeUntilDestroy(root).Subscribe(_ =>
			{
				startStory(BEACH_GYM_STORY_AFTER_PRESTIGE);

				// show user to prestige as there are no agents open to them
				StoryEnded.Take(1).Delay(TimeSpan.FromSeconds(1.0)).TakeUntilDestroy(root).Subscribe(__ =>
				{
					// Runs one second after the next StoryEnded following that start.
					uiState.MenuOpen.Value = Menu.TutorialFirstPrestigeComplete;
				}).AddTo(root);
			}).AddTo(root);
		}
	}

	public const string PRESTIGE_INTRO_STORY = "Story.prestigeintro";
	public const string PRESTIGE_AVAIL_STORY = "Story.prestigeavailable";

	/// <summary>
	/// Returns Nightclub_1 until both prestige stories are seen, then Gym_1 until the beach gym
	/// story is seen, and an empty string after that.
	/// </summary>
	private string getSuperStarStoryLocation() {
		if (!player.StoriesSeen.Contains(PRESTIGE_INTRO_STORY) || !player.StoriesSeen.Contains(PRESTIGE_AVAIL_STORY)) {
			return "Nightclub_1";
		} else if (!player.StoriesSeen.Contains(BEACH_GYM_STORY_AFTER_PRESTIGE)) {
			return "Gym_1";
		}

		return string.Empty;
	}

	private void startStory(string id)
	{
		// Ignores unknown ids and any request made while a story is running; EMPTY is checked by
		// reference.
		if (Stories.ContainsKey(id) && m_currentStorySequence == StorySequence.EMPTY)
		{
			m_currentStorySequence = Stories[id];
			m_currentStorySequence.StartSequence();
			StoryStarted.OnNext(m_currentStorySequence);

			// StartSequence has already set Step to Start, so the value replayed on subscribe is
			// not NONE. Take(1) ends this watch after the first NONE.
			m_currentStorySequence.Step.Where(step => step.State == StorySequenceState.NONE).Select(_ => true).Take(1).Subscribe(_ =>
			{
				StoryEnded.OnNext(m_currentStorySequence);
			}).AddTo(root);
		}
	}

	private float getTalkAnimationLength(string s)
	{
		// A 30-character line lasts 30/20 = 1.5 s; any line under 10 characters gets the 0.5 s
		// floor.
		return Math.Max(0.5f, s.Length/20.0f);
	}

	private string getTalkAnimationSound(string s)
	{
		var l = s.Length;
		// Up to 19 characters gives GibberishShort, 20–49 gives Gibberish, and 50 or more gives
		// GibberishLong.
		if (l < 20) return "GibberishShort";
		if (l < 50) return "Gibberish";
		return "GibberishLong";
	}
}
