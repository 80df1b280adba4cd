/*
 * Drives one row of a level list. SetupLevelItem fills in the texts and three copies of the
 * activity icon. It binds the row's visibility flags to the player's live level number, and every
 * subscription is tied to this component's lifetime. A Completed badge flashes when the player
 * moves past this level, and SetBigger turns on for an upcoming level when the runner's current
 * activity matches it and every level between has the same activity.
 */
using Zenject;
using UnityEngine;
using System.Linq;
using UnityEngine.Events;
using UniRx;
using System;
using UnityEngine.UI;

public class LevelItem : MonoBehaviour {
    
    [SerializeField]
    private Text LevelNumberText;
    
    [SerializeField]
    private Text StageNumberText;
    
    [SerializeField]
    private GameObject StageActive;
    
    [SerializeField]
    private Transform ActivityNode;
    
    [SerializeField]
    private Transform ActivityNode2;
    
    [SerializeField]
    private Transform ActivityNode3;
    
    [SerializeField]
    private GameObject Completed;
    
    [SerializeField]
    private GameObject UnCompleted;
    
    [SerializeField]
    private GameObject SetBigger;
    
    [SerializeField]
    private Text ActivityNameText;
    
    // LevelData
    private LevelData ld;
    
    // Game Objects to instantiate and deistantiate
    private GameObject m_icon;
    private GameObject m_icon2;
    private GameObject m_icon3;

    [Inject]
    private PlayerData player;
    
    [Inject]
    private GameInstantiator instantiator;
    
    [Inject]
    private LevelRunner levelRunner;

    [Inject]
    private UIState uiState;

    [Inject]
    private LocalizationService loc;
    
    public void SetupLevelItem(LevelData ld, string activity) {
        this.ld = ld;
        // Set Text
        LevelNumberText.text = ld.Level.ToString();

        ActivityNameText.text = loc.Text("activities." + activity);

        // set icon activity
        SetActivityIcons(activity);

        // Shows the player's current stage out of this level's stage count. For example, stage 3
        // of 5 becomes "<size=100>3</size>/5", which enlarges the first number when rich text is
        // on.
        player.Level.StageNumber.Select(sn => "<size=100>" + sn + "</size>/" + ld.Stages).SubscribeToText(StageNumberText).AddTo(this);

        // subscribe to player.level.LevelNumber
        player.Level.LevelNumber.Select( lvl => lvl == ld.Level ).SubscribeToActive(StageActive).AddTo(this);
        // StageActive is shown only while the player is on exactly this level, and UnCompleted
        // only while the player is below it.
        player.Level.LevelNumber.Select( lvl => lvl < ld.Level  ).SubscribeToActive(UnCompleted).AddTo(this);

        // Applies only if the player has not already passed this level. The first value above
        // ld.Level shows Completed once. For example, with this item at level 4 and the player at
        // 4, reaching 5 triggers it.
        if (player.Level.LevelNumber.Value <= ld.Level) {
            player.Level.LevelNumber.Where( lvl => lvl > ld.Level ).Take(1).Subscribe( _ => {
                Completed.SetActive(true);
                // Completed hides on whichever comes first: a 2-second delay, or a menu opening
                // whose parent menu is not Agents.
                Observable.Merge(
                    Observable.Return(true).Delay(TimeSpan.FromSeconds(2)),
                    uiState.MenuOrParentMenuOpen.Where(isOpen => isOpen && uiState.ParentMenuOpen.Value != Menu.Agents)
                ).TakeUntilDestroy(this).Take(1).Subscribe(__ => {
                    Completed.SetActive(false);
                }).AddTo(this); 
            }).AddTo(this);
        }   
    
        // The filter re-reads the player's level on each activity change, because the player may
        // have caught up since setup.
        if (player.Level.LevelNumber.Value < ld.Level) {
            levelRunner.CurrentActivity.Where(ca => ld.Level > player.Level.LevelNumber.Value).Where(ca => activity == ca).Where( ca => checkContinuousActivityStreak(ca) ).Subscribe( ca => {
                SetBigger.SetActive(true);
            }).AddTo(this);
        }
    }

    /// <summary>
    /// Returns true when every level from ld.Level down to the player's level plus one uses
    /// activity ca. For example, with the player at 2 and this item at 5, it checks levels 5, 4 and
    /// 3. If the player's level is not below ld.Level, the loop never runs and the result is true.
    /// </summary>
    private bool checkContinuousActivityStreak(string ca) {
        bool contStreak = true;

        // iterate through all prior levels
        for (int i = (int)ld.Level; i > player.Level.LevelNumber.Value; --i ) {
            if ( levelRunner.getActivity(i) != ca ) {
                contStreak = false;
                break;
            }
        }

        return contStreak;
    }
    
    /// <summary>
    /// Destroying the previous icons first keeps repeated setup calls from stacking them. The same
    /// themed prefab path is instantiated three times, once for each activity node.
    /// </summary>
    private void SetActivityIcons(string activity) {
        if (m_icon != null) Destroy(m_icon);
        if (m_icon2 != null) Destroy(m_icon2);
        if (m_icon3 != null) Destroy(m_icon3);

        m_icon = instantiator.Instantiate("Activities/" + player.StreamingTheme.Value + "/" + activity);
        m_icon.transform.SetParent(ActivityNode, false);
        
        m_icon2 = instantiator.Instantiate("Activities/" + player.StreamingTheme.Value + "/" + activity);
        m_icon2.transform.SetParent(ActivityNode2, false);
        
        m_icon3 = instantiator.Instantiate("Activities/" + player.StreamingTheme.Value + "/" + activity);
        m_icon3.transform.SetParent(ActivityNode3, false);
    }
}
