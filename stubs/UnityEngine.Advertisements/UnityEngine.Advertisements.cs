// Stand-in for Unity Ads (UnityEngine.Advertisements): the game imports this namespace but uses nothing from it.
// One internal placeholder type, because a namespace without types does not exist for `using`.
namespace UnityEngine.Advertisements
{
    internal static class NamespacePlaceholder { }
}
