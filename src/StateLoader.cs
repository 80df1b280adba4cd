/*
 * Rebuilds the slot list from saved JSON. Each saved entry becomes a SlotState, and each economy
 * agent whose slot has no saved entry gets a fresh state at level 0.
 */
using System.Collections.Generic;
using System.Linq;
using Zenject;

public class StateLoader
{
    [Inject] private Economies economies;

    public List<SlotState> LoadSlotStates(JSONObject json)
    {
        var actives = json.list.Select(bs => parseSlotState(bs));
        // An agent counts as saved when any parsed entry has its slot, whichever agent that entry
        // names.
        var inactives = economies.Agents.Where(b => actives.FirstOrDefault(a => a.Slot == b.slot) == null).Select(b =>
        {
            var s = new SlotState();
            s.Slot = b.slot;
            s.Agent = agent(b.id);
            return s;
        }).ToList();
        // Saved states come first, in JSON order, followed by unsaved ones in economy order.
        return actives.Concat(inactives).ToList();
    }

    public SlotState parseSlotState(JSONObject json, SlotState state = null)
    {
        // Passing an existing state updates it in place and keeps its reactive properties and
        // their subscribers.
        state = state == null ? new SlotState() : state;
        state.Slot = json.asInt("Slot", JSONExtracting.toError<int>(json));
        // An id that matches no agent gives a null Agent, because Find returns null when nothing
        // matches.
        state.Agent = json.asCustom("Agent", f => agent(f.str), JSONExtracting.toError<Agent>(json));
        state.InvestmentLevel.Value = json.asLong("InvestmentLevel", () => 0);
        state.UnlockedTimes.Value = json.asLong("UnlockedTimes", () => 0);
        return state;
    }

    private Agent agent(string id)
    {
        return economies.Agents.Find(s => s.id == id);
    }
}
