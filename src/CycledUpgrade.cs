using System.Collections.Generic;
using System.Linq;

namespace TinyLife
{
    /// <summary>
    /// The coin upgrades in the order they are bought: the initial ones, then the cycled ones
    /// over and over (forever, unless there are none). The player owns the first CoinUpgrades of
    /// them (owned(level)).
    /// </summary>
    public class CycledUpgrade
    {
        public UpgradeItem[] initialUpgrades = new UpgradeItem[0];
        public UpgradeItem[] cycledUpgrades = new UpgradeItem[0];

        public IEnumerable<UpgradeItem> upgradeItems()
        {
            return initialUpgrades.Concat(cycledUpgrades.InfiniteCycle());
        }
    }
}
