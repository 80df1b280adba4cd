// Stand-in for Unity IAP (UnityEngine.Purchasing): the game imports this namespace but uses nothing from it.
// One internal placeholder type, because a namespace without types does not exist for `using`.
namespace UnityEngine.Purchasing
{
    internal static class NamespacePlaceholder { }
}
