/// <summary>
/// Serializable record that pairs an agent id with the slot it occupies.
/// </summary>
[System.Serializable]
public class Agent
{
    public string id;
    public int slot;
}
