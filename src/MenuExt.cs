public static class MenuExt
{
    /// <summary>
    /// Parent menus are the screens the others open over: None, Agents, Fametube, Map, Wardrobe
    /// and StorySequence.
    /// </summary>
    public static bool isParentMenu(this Menu menu)
    {
        switch (menu)
        {
            case Menu.None:
            case Menu.Agents:
            case Menu.Fametube:
            case Menu.Map:
            case Menu.Wardrobe:
            case Menu.StorySequence:
                return true;
            default:
                return false;
        }
    }
}
