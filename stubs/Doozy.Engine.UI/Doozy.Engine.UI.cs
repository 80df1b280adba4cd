// Stand-in for Doozy UI Manager (Doozy.Engine.UI): the game imports this namespace but uses nothing from it.
// One internal placeholder type, because a namespace without types does not exist for `using`.
namespace Doozy.Engine.UI
{
    internal static class NamespacePlaceholder { }
}
