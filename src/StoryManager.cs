/*
 * Shows a story on screen when StoryService raises StoryStarted, and drives the NPC and player
 * avatar animations and talk audio as the sequence's Step changes. Every spawned comment item is
 * kept in m_currentStoryItems and destroyed when the next story starts or the current one ends.
 * Step subscriptions are attached to the first comment item, so destroying the items also cancels
 * them. When a story ends, the NPC is hidden one second later unless another story starts within
 * that second.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using System.Linq;
using Zenject;

public class StoryManager : MonoBehaviour
{
	[Inject] private StoryService storyService;
	[Inject] private GameInstantiator instantiator;
	[Inject] private PlayerData player;

	[SerializeField] private GameObject StoryItemPlayerPrefab;
	[SerializeField] private GameObject StoryItemNPCPrefab;
	[SerializeField] private GameObject StoryOptionPrefab;
	[SerializeField] private Transform StoryOptionNode;
	[SerializeField] private Transform StoryItemPlayerNode;
	[SerializeField] private Transform StoryItemNPCNode;

	[SerializeField] private Animator SceneAnimator;

	[SerializeField] private AvatarManager AvatarManager;

	/// <summary>
	/// Holds every item spawned for the running story; cleanUpStoryElements destroys them and
	/// empties the list.
	/// </summary>
	private List<GameObject> m_currentStoryItems = new List<GameObject>();
	private OtherAvatarController m_npc;
	/// <summary>
	/// Holds the name of the clip now playing. Empty means nothing is playing, so
	/// stopCurrentCommentAudio sends no stop event.
	/// </summary>
	private string m_currentAudioClip = string.Empty;

	private const float REPLYPAUSE = 1.0f;

	private void Start()
	{
		// The NPC avatar is created once, reused for every story, and only switched on and off.
		m_npc = AvatarManager.CreateSuperstarAvatar();
		m_npc.gameObject.SetActive(false);

		storyService.StoryStarted.Subscribe(css =>
		{
			setupStorySequence(css);
		}).AddTo(this);

		storyService.StoryStarted.Subscribe(_ =>
		{
			m_npc.gameObject.SetActive(true);
			SceneAnimator.SetTrigger("NPCEnter");
		}).AddTo(this);

		storyService.StoryEnded.Subscribe(_ =>
		{
			cleanUpStoryElements();
			SceneAnimator.SetTrigger("NPCExit");
			m_npc.StopAnimation();
			// TakeUntil cancels the hide if a new story starts within the second, so the NPC that
			// was just shown again stays visible.
			Observable.Timer(TimeSpan.FromSeconds(1.0)).TakeUntil(storyService.StoryStarted).Subscribe(__ =>
			{
				m_npc.gameObject.SetActive(false);
			}).AddTo(this);
		}).AddTo(this);
	}

	private void setupStorySequence(StorySequence ss)
	{
		// Clears items left from an earlier story before building the new ones.
		cleanUpStoryElements();

		// initial Comment
		var start = instantiator.Instantiate(StoryItemNPCPrefab);
		start.GetComponent<CommentItem>().SetupStoryComment(ss, ss.Start, 0.0f, 2.0f); // init comment must have a fixed amount of time displayed as the Player Options may not be set up yet
		start.transform.SetParent(StoryItemNPCNode, false);
		m_currentStoryItems.Add(start);

		// Counts from 1 so i can be passed as the option number; i-1 indexes the list.
		for (var i = 1; i <= ss.DialogueOptions.Count; i++)
		{
			var option = instantiator.Instantiate(StoryOptionPrefab); // uninteractable box
			option.GetComponent<StoryOptionItem>().Setup(ss, ss.DialogueOptions[i-1].Item1, i);
			option.transform.SetParent(StoryOptionNode, false);
			m_currentStoryItems.Add(option);

			var reply = instantiator.Instantiate(StoryItemNPCPrefab);
			reply.GetComponent<CommentItem>().SetupStoryComment(ss, ss.DialogueOptions[i-1].Item2, 1.0f, 1.5f);
			reply.transform.SetParent(StoryItemNPCNode, false);
			m_currentStoryItems.Add(reply);
		}

		for (var i = 1; i <= ss.EndDialogue.Count; i++)
		{
			// Any ending speaker other than the NPC uses the player prefab and the player node.
			var endPrefab = (ss.EndDialogue[i-1].Character == StoryCharacter.NPC) ? StoryItemNPCPrefab : StoryItemPlayerPrefab;
			var endNode = (ss.EndDialogue[i-1].Character == StoryCharacter.NPC) ? StoryItemNPCNode : StoryItemPlayerNode;
			var endComment = instantiator.Instantiate(endPrefab);
			endComment.GetComponent<CommentItem>().SetupStoryComment(ss, ss.EndDialogue[i-1], 0.0f, 1.5f);
			endComment.transform.SetParent(endNode, false);
			m_currentStoryItems.Add(endComment);
		}

		bindAnimationsForStory(ss, start);
	}

	private void bindAnimationsForStory(StorySequence ss, GameObject start)
	{
		// Skips NONE steps, which are the EMPTY comment at the start and end. Option screens,
		// replies and all other steps each get their own animation handling.
		ss.Step.Where(step => step.State != StorySequenceState.NONE).TakeUntil(storyService.StoryEnded).Subscribe(step =>
		{
			if (step.State == StorySequenceState.OPTIONS) { // player options are for both characters at the same time
				bindAnimationForOptionsStep(start);
			} else if (step.State == StorySequenceState.REPLY1 || 
				step.State == StorySequenceState.REPLY2 ||
				step.State == StorySequenceState.REPLY3 ) {
				bindAnimationForReplyStep(ss, step, start);
			} else {
				bindAnimationsForStep(ss, step, start);
			}
		}).AddTo(start); // automatically unsubscribes once these become destroyed
	}

	private void bindAnimationsForStep(StorySequence ss, StoryComment step, GameObject g)
	{
		// For a PLAYER step this gives NPC_Listening and Avatar_Talking, and the sound uses the
		// player's avatar gender.
		var npcState = (step.Character != StoryCharacter.NPC) ? "NPC_Listening" : "NPC_Talking";
		var playerState = (step.Character != StoryCharacter.NPC) ? "Avatar_Talking" : "Avatar_Listening";
		m_npc.TriggerAnimation(npcState, true);
		AvatarManager.TriggerPlayerAvatarClip(playerState, true);
		triggerCommentAudio( step.Character != StoryCharacter.NPC ? player.Avatar : m_npc.avatar, step.TalkAnimationSound );

		// Fires when Step moves to a different comment, which cancels this timer. Without it, an
		// old step's timeout would reset animations and audio that belong to the new step.
		var stopCommentObservable = ss.Step.Where(s => s != step).Select(_ => false); // may not get here due to player choosing another option
		// TalkAnimationLength comes from the text length set in StoryService, so longer lines keep
		// the talking pose longer.
		Observable.Timer(TimeSpan.FromSeconds(step.TalkAnimationLength)).TakeUntil(stopCommentObservable).Subscribe(_ =>
		{
			stopCurrentCommentAudio();
			if (step.Character == StoryCharacter.NPC) {
				m_npc.TriggerAnimation("NPC_Listening", true);
			} else {
				AvatarManager.TriggerPlayerAvatarClip("Avatar_Listening", true);
			}
		}).AddTo(g); // destroyed by cleanUpStoryElements which happens when new step becomes active, otherwise new animations can come in after & clash
	}

	private void bindAnimationForOptionsStep(GameObject g)
	{
		m_npc.TriggerAnimation("NPC_Listening", true);
		AvatarManager.TriggerPlayerAvatarClip("Avatar_Listening", true);
		// Stops any clip still playing from an earlier step.
		stopCurrentCommentAudio(); // e.g. when going back to a previous question
	}

	private void bindAnimationForReplyStep(StorySequence ss, StoryComment step, GameObject g)
	{
		// The player avatar voices the chosen option for REPLYPAUSE seconds. After that,
		// bindAnimationsForStep plays the reply comment with its own speaker.
		AvatarManager.TriggerPlayerAvatarClip("Avatar_Talking", true);
		m_npc.TriggerAnimation("NPC_Listening", true);
		triggerCommentAudio(player.Avatar, "Gibberish");

		// Cancelled if the step changes before the pause ends, so the reply animation never starts
		// for a step that is no longer current.
		Observable.Timer(TimeSpan.FromSeconds(REPLYPAUSE)).TakeUntil(ss.Step.Where(s => s != step)).Subscribe(__ =>
		{
			bindAnimationsForStep(ss, step, g);
		}).AddTo(g);
	}

	private void triggerCommentAudio(Avatar avatar, string commentSound)
	{
		// Stops the previous clip first, so at most one comment clip plays at a time.
		stopCurrentCommentAudio();

		// Any gender other than MALE maps to "Female". For example, a female avatar with
		// "GibberishShort" queues "FemaleGibberishShort".
		var gender = (avatar.gender == Avatar.Gender.MALE) ? "Male" : "Female";
		m_currentAudioClip = string.Concat(gender, commentSound);
		AudioController.Instance.QueueEvent (new AudioEvent (m_currentAudioClip, AUDIOEVENTACTION.Play));
	}

	private void stopCurrentCommentAudio()
	{
		if (!string.IsNullOrEmpty(m_currentAudioClip)) {
			AudioController.Instance.QueueEvent (new AudioEvent (m_currentAudioClip, AUDIOEVENTACTION.Stop));
			m_currentAudioClip = string.Empty;
		}
	}

	private void cleanUpStoryElements()
	{
		for (var i = 0; i < m_currentStoryItems.Count; i++)
		{
			m_currentStoryItems[i].DestroyAndNotify();
		}
		m_currentStoryItems.Clear();
	}
}
