/*
 * Non-generic serializable subclass so a BigDouble reactive value can be serialized.
 */
using UniRx;
using System;

namespace Big
{
    [Serializable]
    public class BigDoubleReactiveProperty : ReactiveProperty<BigDouble>
    {
        public BigDoubleReactiveProperty(BigDouble initial) : base(initial) { }
    }
}
