// Stand-in for the Fabric SDK for Unity (Fabric): the game imports this namespace but uses nothing from it.
// One internal placeholder type, because a namespace without types does not exist for `using`.
namespace Fabric
{
    internal static class NamespacePlaceholder { }
}
