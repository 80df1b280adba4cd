using System.Collections.Generic;
using System.Linq;

public static class UpgradeItemExt
{
    /// <summary>
    /// The upgrades owned at an upgrade level: the first level of them, as upgrades are bought in
    /// order (the counterpart of MilestonesExt.owned).
    /// </summary>
    public static IEnumerable<UpgradeItem> owned(this IEnumerable<UpgradeItem> items, int level)
    {
        return items.Take(level);
    }
}
