using System;
using System.Collections.Generic;
using Big;
using UniRx;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Zenject;

public class DebugManager : MonoBehaviour
{
    [Inject]
    private SaveLoad m_IO;

    [Inject]
    private PlayerData player;

    [Inject]
    private GameService game;

    [Inject]
    private RewardService rewards;

    [Inject]
    private AchievementService achis;

    public GameObject DebugButtons;

    public Dropdown LanguageDropdown;

    public GameObject ResetAchisButton;

    public Text FPSText;

    [Inject]
    private GameSettings gameSettings;

    [Inject]
    private UIState uiState;

    [Inject]
    private PlayFabClient playFabClient;

    [Inject]
    private PlayFabSaveLoad pfSaveLoad;

    [Inject]
    private PlayerDataLoader playerDataLoader;

    [Inject]
    private FacebookService facebookService;

    [Inject]
    private LevelRunner levelRunner;

    [Inject]
    private TutorialService tutorialService;

    [Inject]
    private void Init()
    {
        DebugButtons.SetActive(gameSettings.DebugBuild);
    }

    private void Start()
    {
        // With no saved language the last dropdown entry is selected; a saved language not in the
        // options gives FindIndex -1.
        LanguageDropdown.value = (game.Player.Language != null && !(game.Player.Language == string.Empty)) ? LanguageDropdown.options.FindIndex((Dropdown.OptionData od) => od.text == game.Player.Language) : (LanguageDropdown.options.Count - 1);
        ResetAchisButton.SetActive(false);
    }

    public void LanguageDropDownChanged()
    {
        // The "Default" entry maps to a null language, matching the null check used when the
        // dropdown is filled in Start.
        string lang = (LanguageDropdown.captionText.text != "Default") ? LanguageDropdown.captionText.text : null;
        ChangeLanguage(lang);
    }

    public void AddCoins(long times)
    {
        // Grants three times current coins per step, at least 50; for example 1,000 coins and
        // times 2 gives 2 * 3,000 = 6,000.
        BigDouble amount = times * BigDouble.Max(50L, player.Coins.Value * 3L);
        rewards.GiveReward(new Reward
        {
            Type = RewardType.addToCoins,
            Amount = amount
        }, IncomeType.Debug);
    }

    public void AddFollowers(long times)
    {
        // Raising followers to 1 first makes the 30% base below start from at least 1.
        if (player.Followers.Value < 1)
        {
            player.Followers.Value = 1;
        }
        // The product is capped at int.MaxValue, so a large count of followers or a large
        // multiplier cannot grant more than 2,147,483,647 in one call.
        double amount = Math.Min((int)times * Math.Max(50.0, player.Followers.Value * 0.3), 2147483647.0);
        rewards.GiveReward(new Reward
        {
            Type = RewardType.addToFollowers,
            Amount = amount
        }, IncomeType.Debug);
    }

    public void AddGems(long times)
    {
        // The float math loses precision on large gem counts; 1,000 gems and times 1 gives 300,
        // while below about 167 gems the floor of 50 applies.
        long amount = (long)(times * Mathf.Max(50f, player.Gems.Value * 0.3f));
        rewards.GiveReward(new Reward
        {
            Type = RewardType.addToGems,
            Amount = amount
        }, IncomeType.Debug);
    }

    public void AddLikes(long times)
    {
        // The amount is scaled from prestige likes, not current likes, so this and
        // AddPrestigeLikes grant the same amount.
        BigDouble amount = times * BigDouble.Max(50L, player.PrestigeLikes.Value * 5.0);
        rewards.GiveReward(new Reward
        {
            Type = RewardType.addToLikes,
            Amount = amount
        }, IncomeType.Debug);
    }

    public void AddPrestigeLikes(long times)
    {
        BigDouble amount = times * BigDouble.Max(50L, player.PrestigeLikes.Value * 5.0);
        rewards.GiveReward(new Reward
        {
            Type = RewardType.addToPrestigeLikes,
            Amount = amount
        }, IncomeType.Debug);
    }

    public void debugAddProfitsFrom30s()
    {
        DBGProfitsFromSeconds(30L);
    }

    public void debugAdd2h()
    {
        DBGProfitsFromSeconds(7200L);
    }

    public void debugAdd1d()
    {
        DBGProfitsFromSeconds(86400L);
    }

    public void debugAdd1w()
    {
        DBGProfitsFromSeconds(604800L);
    }

    private void DBGProfitsFromSeconds(long secs)
    {
        // Prestige likes equal earnings per second times the elapsed seconds; coins are that
        // figure scaled by coins per like and the idle multiplier.
        BigDouble likes = game.TotalEarningsPerSecond.Value * secs;
        BigDouble coins = likes * gameSettings.CoinsPerLike * gameSettings.IdleCoinMultiplier;
        rewards.GiveReward(new Reward
        {
            Type = RewardType.addToPrestigeLikes,
            Amount = likes
        }, IncomeType.Debug);
        rewards.GiveReward(new Reward
        {
            Type = RewardType.addToCoins,
            Amount = coins
        }, IncomeType.Debug);
    }

    public void DBGCompletePrestigeBossReq()
    {
        // Fills the prestige boss list up to six entries and adds nothing when six or more are
        // already present.
        int missing = Math.Max(0, Avatar.MaxPrestigeBosses - player.PrestigeBosses.Count);
        for (int i = 0; i < missing; i++)
        {
            player.PrestigeBosses.Add(new Avatar());
        }
    }

    public void ResetSave()
    {
        BaseData baseData = playerDataLoader.Create();
        Dictionary<string, JSONObject> groupedJson = playerDataLoader.getGroupedJson(baseData);
        Dictionary<string, int> statistics = new Dictionary<string, int>();
        statistics.Add("Followers", 0);
        statistics.Add("SaveFileVersion", 0);
        statistics.Add("LoginTimeSeconds", 0);
        // The server data is overwritten with fresh defaults before the reload, so the next start
        // reads the reset save instead of the old one.
        playFabClient.UpdatePlayerData(groupedJson, statistics, GameSettings.SAVE_FILE_VERSION).Subscribe(delegate
        {
            // The project context is destroyed before the Initialize scene loads, so bindings are
            // rebuilt from the reset data.
            RXExt.DestroyAndNotify((FindObjectOfType(typeof(ProjectContext)) as ProjectContext).gameObject);
            SceneManager.LoadScene("Initialize");
        }).AddTo(this);
    }

    public void OpenAllSlots()
    {
        player.SlotStates.ForEach(delegate(SlotState state)
        {
            state.InvestmentLevel.Value = Math.Max(state.InvestmentLevel.Value, 1L);
            state.UnlockedTimes.Value = Math.Max(state.UnlockedTimes.Value, 1L);
        });
        // The open menu is reassigned on the next frame so that views bound to it rebuild and show
        // the newly unlocked slots.
        Menu menuOpen = uiState.MenuOpen.Value;
        Observable.NextFrame().Subscribe(delegate
        {
            uiState.MenuOpen.Value = menuOpen;
        }).AddTo(this);
    }

    public void SkipTutorial()
    {
        tutorialService.SkipAllTutorials();
    }

    public void SkipOneTutorial()
    {
        tutorialService.NextTutorialStep();
    }

    public void ChangeLanguage(string lang)
    {
        // Saving and reloading Main happens only when the language really changes, which avoids a
        // reload loop when Start sets the dropdown value.
        if (lang != game.Player.Language)
        {
            game.Player.Language = lang;
            m_IO.Save(game.Player, "change_Language");
            SceneManager.LoadScene("Main");
        }
    }

    public void ResetAchievements()
    {
        achis.ResetAchievements();
    }

    public void SetCharacterName(string name)
    {
        playFabClient.UpdateUserDisplayName(name).CatchIgnore((WWWErrorException e) =>
        {
        }).Subscribe(delegate(JSONObject res)
        {
            // The name comes from the server response; on a request error nothing is emitted and
            // the local name stays as it was.
            player.Avatar.DisplayName.Value = res.asString("DisplayName", () => string.Empty);
        }).AddTo(this);
    }

    public void SwitchGender()
    {
        player.Avatar.gender = ((player.Avatar.gender == Avatar.Gender.boy) ? Avatar.Gender.girl : Avatar.Gender.boy);
        // Equipped items are cleared because they belong to the previous gender.
        player.Avatar.EquippedItems.Clear();
        pfSaveLoad.SaveToCloud(player).Subscribe(delegate
        {
            SceneManager.LoadScene(0);
        }).AddTo(this);
    }

    public void LoginToFacebook()
    {
        facebookService.Login("Debug");
    }

    public void CompleteStage()
    {
        // Grants exactly the likes still missing for the current stage.
        BigDouble amount = levelRunner.CurrentData.Value.LikesToCompleteStage - player.BufferedLikes.Value;
        rewards.GiveReward(new Reward
        {
            Type = RewardType.addToLikes,
            Amount = amount
        }, IncomeType.Debug);
    }

    public void SwitchLocation()
    {
    }

    public void ToggleFPS()
    {
        FPSText.gameObject.SetActive(!FPSText.gameObject.activeInHierarchy);
    }
}
