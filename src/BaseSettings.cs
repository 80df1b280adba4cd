/// <summary>
/// Base of the game's settings.
/// </summary>
[System.Serializable]
public class BaseSettings {
}
