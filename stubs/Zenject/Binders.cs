// Stand-in for Zenject (dependency injection): the bindings a DiContainer keeps and the fluent
// binder chain (Bind<T>().WithId(..).FromInstance(..)/FromComponentInNewPrefab(..)/FromFactory<F>()
// .AsSingle().NonLazy()).
using System;

namespace Zenject
{
    /// <summary>One Bind call: the contract types it answers and its one value (every binding is single).</summary>
    internal sealed class Binding
    {
        public readonly DiContainer Owner;
        public readonly Type[] Contracts;
        public object Id;
        public object Value;                 // FromInstance, or what Make made
        public Func<object> Make;            // sets Value before injecting what it made: circular fields work
        public bool NonLazy;

        public Binding(DiContainer owner, Type[] contracts)
        {
            Owner = owner;
            Contracts = contracts;
        }

        public object Get() => Value ?? Make();
    }

    public class ScopeBinder
    {
        internal readonly Binding Binding;

        internal ScopeBinder(Binding binding)
        {
            Binding = binding;
        }

        /// <summary>One instance, shared by every contract of the binding (as every binding here is).</summary>
        public ScopeBinder AsSingle()
        {
            return this;
        }

        /// <summary>Resolve the binding once right after the install, before Initialize().</summary>
        public void NonLazy()
        {
            Binding.NonLazy = true;
        }
    }

    public class FromBinderNonGeneric : ScopeBinder
    {
        internal FromBinderNonGeneric(Binding binding) : base(binding)
        {
        }

        public ScopeBinder FromInstance(object instance)
        {
            Binding.Value = instance;
            return this;
        }
    }

    public class ConcreteIdBinderGeneric<TContract> : FromBinderNonGeneric
    {
        internal ConcreteIdBinderGeneric(Binding binding) : base(binding)
        {
        }

        public ConcreteIdBinderGeneric<TContract> WithId(object id)
        {
            Binding.Id = id;
            return this;
        }

        /// <summary>
        /// Instantiates the prefab through the container (injected before Awake, at the scene root) and
        /// gives its TContract component.
        /// </summary>
        public ScopeBinder FromComponentInNewPrefab(UnityEngine.GameObject prefab)
        {
            Binding.Make = () =>
            {
                Binding.Owner.CloneInjected(prefab, clone => Binding.Value = clone.GetComponentInChildren<TContract>(true));
                return Binding.Value;
            };
            return this;
        }

        /// <summary>The container makes (and injects) a TFactory and takes the value from its Create().</summary>
        public ScopeBinder FromFactory<TFactory>() where TFactory : IFactory<TContract>, new()
        {
            Binding.Make = () =>
            {
                var factory = new TFactory();
                Binding.Owner.Inject(factory);
                return Binding.Value = factory.Create();
            };
            return this;
        }
    }
}
