/// <summary>
/// A Facebook friend: name, and whether the friend plays the game.
/// </summary>
public class FBPlayer {
    public string Name;
    public bool Playing;
}
