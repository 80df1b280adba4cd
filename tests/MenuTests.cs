/*
 * Checks menus in the Main scene. Opening each menu must show exactly the MenuOpener and
 * ParentMenuOpener panels that list it or its parent. The Escape key closes the child menu, then
 * the parent, then toggles the quit popup, whose quit button saves before quitting. Texts are
 * looked up in the player's language with an English fallback, and the boss fight's music replaces
 * the theme's until the fight ends.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

// Menus in the running Main scene (UIState, MenuOpener, ParentMenuOpener), the back key
// (AndroidBackButtonForToggle, AndroidQuitButton, MainSaver), the texts and the music.
public class MenuTests
{
    static UIState Start()
    {
        Play.Main();
        return GameHost.Resolve<UIState>();
    }

    /// <summary>
    /// Queues Escape and runs 0.2 seconds so the key press is handled.
    /// </summary>
    static void Back()
    {
        EngineHost.QueueKeyPress(KeyCode.Escape);
        EngineHost.Run(0.2f, 0.1f);
    }

    [Fact]
    public void OpeningAMenuShowsExactlyThePanelsThatListIt()
    {
        UIState ui = Start();
        Menu parent = ui.ParentMenuOpen.Value;
        // The child menus first: then each parent menu must close the child menu open before it.
        foreach (Menu menu in Enum.GetValues(typeof(Menu)).Cast<Menu>().Reverse())
        {
            ui.OpenMenu(menu);
            if (menu.isParentMenu()) parent = menu;
            Assert.Equal(parent, ui.ParentMenuOpen.Value);
            foreach (MenuOpener o in Play.All<MenuOpener>())
                Assert.True(o.menus.Contains(menu) == o.gameObject.activeSelf, menu + ": " + o.name);
            foreach (ParentMenuOpener o in Play.All<ParentMenuOpener>())
                Assert.True(o.menus.Contains(parent) == o.gameObject.activeSelf, menu + ": " + o.name);
        }
    }

    [Fact]
    public void BackClosesTheChildMenuThenTheParentMenuThenAsksToQuit()
    {
        UIState ui = Start();
        ui.OpenMenu(Menu.Agents);
        // CrossPromo is opened as a child menu on top of Agents.
        ui.OpenMenu(Menu.CrossPromo);
        Back();
        Assert.Equal(Menu.None, ui.MenuOpen.Value);
        Assert.Equal(Menu.Agents, ui.ParentMenuOpen.Value);
        Back();
        Assert.Equal(Menu.None, ui.ParentMenuOpen.Value);
        Assert.Equal(Menu.None, ui.MenuOpen.Value);
        // Back opens the quit popup each time that nothing is open, and closes it.
        foreach (Menu menu in new[] { Menu.AndroidQuitPopup, Menu.None, Menu.AndroidQuitPopup })
        {
            Back();
            Assert.Equal(menu, ui.MenuOpen.Value);
        }
        // Only the quit button quits; the popup alone does not.
        Assert.False(EngineHost.QuitRequested);

        // Play.Log captures the log during the click, which must include the save made for
        // app_quit.
        Assert.Contains("Saving (app_quit)", Play.Log(() => EngineHost.Click(GameObject.Find("QuitButton"))));
        Assert.True(EngineHost.QuitRequested);
    }

    [Theory]
    [InlineData(null, "activities.Boxing", "Boxing")]
    [InlineData("de", "activities.Boxing", "Boxen")]
    [InlineData("de", "core.comment1.parameterX1", "Only 7 likes to go!")] // no German text: English
    [InlineData("de", "no.such.key", "no.such.key")]
    public void TextIsTheKeysTextInThePlayersLanguage(string language, string key, string text)
    {
        Start();
        GameHost.Resolve<PlayerData>().Language = language;
        Assert.Equal(text, GameHost.Resolve<LocalizationService>().Text(key, 7));
    }

    [Fact]
    public void TheBossFightPlaysItsMusicInsteadOfTheThemeUntilItEnds()
    {
        PlayerData player = BossTests.StartFight();
        AudioController audio = AudioController.Instance;
        string theme = player.StreamingTheme.Value + "Ambient";
        Assert.True(audio.Sources["BossfightAmbient"].isPlaying);
        Assert.False(audio.Sources[theme].isPlaying);

        // Turning music off mutes the boss track rather than stopping it, and sets the Music value
        // to 0.
        player.MusicOn.Value = false;
        EngineHost.Run(0.3f, 0.1f);
        Assert.True(audio.Sources["BossfightAmbient"].mute);
        Assert.Equal(0f, audio.Values["Music"]);

        // Ending the stage opens BossComplete and stops the boss track; six seconds later the
        // theme plays again.
        GameHost.Find<DebugManager>().CompleteStage();
        EngineHost.Step(0.1f);
        Assert.Equal(Menu.BossComplete, GameHost.Resolve<UIState>().MenuOpen.Value);
        Assert.False(audio.Sources["BossfightAmbient"].isPlaying);
        EngineHost.Run(6f, 0.1f);
        Assert.True(audio.Sources[theme].isPlaying);
    }
}
