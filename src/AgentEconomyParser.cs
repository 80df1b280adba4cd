/*
 * Reads two tab-separated resources into lists, economy rows from "agent_economies" and
 * slot-to-agent rows from "agent_mapping". Each drops the header row and reads cells by fixed
 * column, with a per-line error fallback for any missing or unparsable cell.
 */
using System.Collections.Generic;
using System.Linq;

public class AgentEconomyParser
{
    public static List<AgentEconomy> parseEconomies()
    {
        // Skip(1) drops the header row, and each remaining line yields one AgentEconomy in file
        // order.
        var table = TSVParser.parser.parseResource("agent_economies").Skip(1);

        var result = table.Select(line =>
        {
            var e                   = new AgentEconomy();
            // Columns 0 to 5 hold the slot, unlock cost, initial investment cost, cost multiplier,
            // initial profit and initial time.
            e.slot                  = line.asInt(0, TSVExtracting.toError<int>(line));
            e.unlockCost            = line.asBigDouble(1, TSVExtracting.toError<Big.BigDouble>(line));
            e.investInitialCost     = line.asBigDouble(2, TSVExtracting.toError<Big.BigDouble>(line));
            e.investCostMultiplier  = line.asFloat(3, TSVExtracting.toError<float>(line));
            e.initialProfit         = line.asBigDouble(4, TSVExtracting.toError<Big.BigDouble>(line));
            e.initialTime           = line.asLong(5, TSVExtracting.toError<long>(line));
            return e;
        }).ToList();

        return result;
    }

    public static List<Agent> parseAgents()
    {
        var result = TSVParser.parser.parseResource("agent_mapping").Skip(1).Select(line =>
        {
            var a = new Agent();
            // In agent_mapping the id is in column 1 and the slot is in column 0.
            a.id = line.asString(1, TSVExtracting.toError<string>(line));
            a.slot = line.asInt(0, TSVExtracting.toError<int>(line));
            return a;
        }).ToList();

        return result;
    }
}
