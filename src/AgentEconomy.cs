/*
 * Per-slot economy numbers: unlock cost, investment cost and its growth, starting profit and time.
 */
using Big;

public class AgentEconomy
{
    public int slot;
    public BigDouble unlockCost;
    public BigDouble investInitialCost;
    public float investCostMultiplier;
    public BigDouble initialProfit;
    public long initialTime;
}
