using System;
using UniRx;

/// <summary>
/// The menus on screen: one parent menu (None, Agents, Fametube, Map, Wardrobe, StorySequence)
/// and one child menu above it, plus the boss level state and the UI event streams.
/// </summary>
public class UIState
{
    public ReactiveProperty<Menu> MenuOpen = new ReactiveProperty<Menu>(Menu.None);
    public ReactiveProperty<Menu> ParentMenuOpen = new ReactiveProperty<Menu>(Menu.None);
    public ReactiveProperty<UILevelState> LevelState = new ReactiveProperty<UILevelState>(UILevelState.NONE);

    public Subject<NotificationBanner> Notifications = new Subject<NotificationBanner>();
    public Subject<AdService.V2PShowResult> FailedAds = new Subject<AdService.V2PShowResult>();
    public Subject<ParticleEventType> ParticleEvent = new Subject<ParticleEventType>();

    /// <summary>
    /// True while a child menu or a parent menu other than None is open.
    /// </summary>
    public IObservable<bool> MenuOrParentMenuOpen;

    public UIState()
    {
        MenuOrParentMenuOpen = MenuOpen.CombineLatest(ParentMenuOpen, (m, pm) => m != Menu.None || pm != Menu.None)
            .DistinctUntilChanged();
    }

    /// <summary>
    /// A parent menu replaces the open parent menu and closes the child menu; any other menu opens
    /// as the child menu over the current parent menu.
    /// </summary>
    public void OpenMenu(Menu menu)
    {
        if (menu.isParentMenu())
        {
            MenuOpen.Value = Menu.None;
            ParentMenuOpen.Value = menu;
        }
        else
        {
            MenuOpen.Value = menu;
        }
    }

    /// <summary>
    /// Closes the child menu; the parent menu stays open.
    /// </summary>
    public void CloseMenus(string reason)
    {
        MenuOpen.Value = Menu.None;
    }

    /// <summary>
    /// Closes the child menu, then the parent menu.
    /// </summary>
    public void CloseParentMenu(string reason)
    {
        MenuOpen.Value = Menu.None;
        ParentMenuOpen.Value = Menu.None;
    }
}
