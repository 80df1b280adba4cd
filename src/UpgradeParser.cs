using System.Linq;

namespace TinyLife
{
    /// <summary>
    /// Reads the coin upgrade table.
    /// </summary>
    public class UpgradeParser
    {
        /// <summary>
        /// The coin upgrades in the order they are bought. Columns of coin_upgrades: cycled (0 for
        /// the initial upgrades, 1 for the repeated ones), slot (0 for every slot), booster.
        /// </summary>
        public CycledUpgrade parseCoinUpgrades()
        {
            var items = TSVParser.parser.parseResource("coin_upgrades").Skip(1).Select(line => new
            {
                cycled = line.asInt(0, line.toError<int>()) == 1,
                item = new UpgradeItem
                {
                    slot = line.asInt(1, line.toError<int>()),
                    booster = line.asCustom<Booster>(2, Booster.parseBooster, line.toError<Booster>())
                }
            }).ToList();

            return new CycledUpgrade
            {
                initialUpgrades = items.Where(i => !i.cycled).Select(i => i.item).ToArray(),
                cycledUpgrades = items.Where(i => i.cycled).Select(i => i.item).ToArray()
            };
        }
    }
}
