// Stand-in for DOTween (DG.Tweening): the game imports this namespace but uses nothing from it.
// One internal placeholder type, because a namespace without types does not exist for `using`.
namespace DG.Tweening
{
    internal static class NamespacePlaceholder { }
}
