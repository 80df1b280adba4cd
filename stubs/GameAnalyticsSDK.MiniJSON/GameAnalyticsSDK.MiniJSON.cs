// Stand-in for the GameAnalytics SDK's MiniJSON (GameAnalyticsSDK.MiniJSON): the game imports this namespace but uses nothing from it.
// One internal placeholder type, because a namespace without types does not exist for `using`.
namespace GameAnalyticsSDK.MiniJSON
{
    internal static class NamespacePlaceholder { }
}
