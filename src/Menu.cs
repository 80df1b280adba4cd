/// <summary>
/// The game's menus. None (the default) is no menu; None, Agents, Fametube, Map, Wardrobe and
/// StorySequence are parent menus (MenuExt.isParentMenu), the others open over them.
/// </summary>
public enum Menu
{
    None = 0,
    Agents,
    Fametube,
    Map,
    Wardrobe,
    StorySequence,
    AndroidQuitPopup,
    BossInit,
    BossActive,
    BossComplete,
    BossLevelFail,
    CatAdEntry,
    CharacterCreation,
    CrossPromo,
    NotEnoughGems,
    PrestigeEntry,
    PrestigeBreakdown,
    PrestigeGoLive,
    TutorialFirstPrestigePopup,
    TutorialFirstPrestigeComplete,
    TutorialGoLive
}
