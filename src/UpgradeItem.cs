/// <summary>
/// A coin upgrade: its booster, for one agent slot, or for every slot when slot is 0.
/// </summary>
public class UpgradeItem {
    public int slot;
    public Booster booster;
}
