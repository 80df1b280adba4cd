namespace TinyLife
{
    /// <summary>
    /// Reads the coin upgrade table.
    /// </summary>
    public class UpgradeParser
    {
        /// <summary>
        /// The coin upgrades in the order they are bought.
        /// </summary>
        public CycledUpgrade parseCoinUpgrades()
        {
            return new CycledUpgrade();
        }
    }
}
