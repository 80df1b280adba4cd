/*
 * Holds one slot's saved state: its number, agent, investment level and unlock count. Active is
 * derived from the investment level.
 */
using UniRx;

[System.Serializable]
public class SlotState
{
    public int Slot;
    public Agent Agent;

    public LongReactiveProperty InvestmentLevel = new LongReactiveProperty(0);
    public LongReactiveProperty UnlockedTimes = new LongReactiveProperty(0);
    public ReadOnlyReactiveProperty<bool> Active;

    public SlotState()
    {
        // Active turns true once InvestmentLevel rises above 0, and it emits only when that value
        // changes.
        Active = InvestmentLevel.Select(l => l > 0).DistinctUntilChanged().ToReadOnlyReactiveProperty();
    }

    public JSONObject toJSON()
    {
        var json = new JSONObject();
        json.AddField("Slot", Slot);
        json.AddField("Agent", Agent?.id);
        // Counters at 0 are left out of the JSON. StateLoader reads an absent counter back as 0.
        if (InvestmentLevel.Value > 0)
            json.AddField("InvestmentLevel", InvestmentLevel.Value);
        if (UnlockedTimes.Value > 0)
            json.AddField("UnlockedTimes", UnlockedTimes.Value);
        return json;
    }
}
