/*
 * Fills in one boss-level entry from level data, a boss texture, a tier icon and a name. Its
 * button is enabled only while the player's boss level is available, and a click enters the boss
 * level through the level runner. The boss image gets its own material copy that carries the
 * supplied texture.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UnityEngine.Events;
using Big;


/// <summary>
/// Handles the pre-UI of boss level.
/// </summary>
public class BossLevelItem : MonoBehaviour {
	
	/*** UI references ***/
	// texts
	[SerializeField] private Text LevelNumberText;
	// GameObject
	[SerializeField] private GameObject LevelBoss;
	// Button
	[SerializeField] private Button Button;
	[SerializeField] private Text BossName;
	[SerializeField] private Transform LeaderboardTierNode;

	// dependencies
	private PlayerData player;
	private LevelRunner levelRunner;

	public void SetupBossLevelItem(LevelData ld, Texture tex, PlayerData p, LevelRunner lr, GameObject tierIcon, string name) {
		LevelNumberText.text = ld.Level.ToString ();
		BossName.text = name;
		player = p;
		levelRunner = lr;
		// Passing false keeps the icon's local layout instead of its world position under the tier
		// node.
		tierIcon.transform.SetParent(LeaderboardTierNode, false);

		player.Level.BossLevelAvailable.SubscribeToInteractable (Button).AddTo(this);
		Button.OnClickAsObservable ().Subscribe (_ => {
			levelRunner.enterBossLevel();
		}).AddTo(this);

		Image image = LevelBoss.GetComponent<Image>();
		// The copy lets the texture change apply only to this image, not to a material other
		// images may share.
		Material bossMaterial = new Material(image.material);
		bossMaterial.SetTexture("_MainTex", tex);
		image.material = bossMaterial;

	}
}
