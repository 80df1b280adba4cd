/// <summary>
/// Saving the player; PlayFabSaveLoad is the one the project binds.
/// </summary>
public interface SaveLoad
{
    void Save(PlayerData player, string reason);
}
