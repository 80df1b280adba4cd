/*
 * Queues AudioController events when the player changes location, when a boss stage returns to a
 * normal one, and when the open menu changes to or from the boss fight or the prestige entry.
 */
using UnityEngine;
using UniRx;
using Zenject;
using System;
using System.Linq;
using System.Runtime.CompilerServices;


    public class MusicService : IInitializable {

        [Inject]
        private PlayerData player;
        [Inject]
        private LevelRunner levelRunner;
        [Inject]
        private UIState uiState;
		[Inject(Id="Root")]
		public GameObject root;

        public void Initialize() {

			// A location change plays the player's StreamingTheme, not the location name.
			player.Location.Select(_ => player.StreamingTheme.Value).Subscribe(TriggerThemeAudio).AddTo(root);

			levelRunner.TriggeredStageTransitions.Where(lt => lt.Previous.Type == LevelType.boss && lt.Current.Type == LevelType.normal)
				.Subscribe(_ => TriggerThemeAudio(player.StreamingTheme.Value)).AddTo(root);

			uiState.MenuOpen.Where(m => m == Menu.BossActive).Subscribe(_ => AudioController.Instance.QueueEvent(new AudioEvent("BossfightAmbient", AUDIOEVENTACTION.Play))).AddTo(root);
			// Pairwise detects leaving BossActive so the ambient sound can be stopped.
			uiState.MenuOpen.Pairwise().Where(m => m.Previous == Menu.BossActive).Subscribe(_ => AudioController.Instance.QueueEvent(new AudioEvent("BossfightAmbient", AUDIOEVENTACTION.Stop))).AddTo(root);

			uiState.MenuOpen.Where(m => m == Menu.PrestigeEntry).Subscribe(_ => TriggerThemeAudio("Prestige")).AddTo(root);
        }

		private void TriggerThemeAudio(string theme){
			// For example, "Prestige" queues "PrestigeEnter" and then "PrestigeAmbient".
			AudioController.Instance.QueueEvent(new AudioEvent(theme + "Enter", AUDIOEVENTACTION.Play));
			AudioController.Instance.QueueEvent(new AudioEvent(theme + "Ambient", AUDIOEVENTACTION.Play));
		}
    }
