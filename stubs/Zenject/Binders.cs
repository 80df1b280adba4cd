// Stand-in for Zenject (dependency injection): the bindings a DiContainer keeps and the fluent
// binder chain (Bind<T>().WithId(..).To<TImpl>().FromInstance(..)/FromComponentInNewPrefab(..)/
// FromFactory<F>().AsSingle()/AsTransient().NonLazy()).
using System;
using System.Collections.Generic;

namespace Zenject
{
    internal enum ProviderKind { Construct, Instance, Prefab, Factory }

    /// <summary>One Bind call: the contract types it answers and how it makes its value.</summary>
    internal sealed class Binding
    {
        public readonly DiContainer Owner;
        public readonly List<Type> Contracts;
        public object Id;
        public Type ConcreteType;            // null: each contract is its own concrete type
        public ProviderKind Kind = ProviderKind.Construct;
        public object Instance;              // FromInstance
        public UnityEngine.GameObject Prefab;   // FromComponentInNewPrefab
        public Type FactoryType;             // FromFactory
        public bool Single;                  // AsSingle (default: transient)
        public bool NonLazy;

        public Binding(DiContainer owner, IEnumerable<Type> contracts)
        {
            Owner = owner;
            Contracts = new List<Type>(contracts);
        }

        public Type ConcreteFor(Type contract) => ConcreteType ?? contract;

        /// <summary>The binding might give an IInitializable that Initialize() must reach.</summary>
        public bool MayBeInitializable()
        {
            if (Contracts.Contains(typeof(IInitializable)))
                return true;
            if (!Single && Kind != ProviderKind.Instance)
                return false;
            foreach (var contract in Contracts)
                if (typeof(IInitializable).IsAssignableFrom(ConcreteFor(contract)))
                    return true;
            return false;
        }
    }

    public class NonLazyBinder
    {
        internal readonly Binding Binding;

        internal NonLazyBinder(Binding binding)
        {
            Binding = binding;
        }

        /// <summary>Resolve the binding once right after the install, before Initialize().</summary>
        public void NonLazy()
        {
            Binding.NonLazy = true;
        }
    }

    public class ScopeBinder : NonLazyBinder
    {
        internal ScopeBinder(Binding binding) : base(binding)
        {
        }

        /// <summary>One instance per concrete type in this container, shared by every contract bound to it.</summary>
        public NonLazyBinder AsSingle()
        {
            Binding.Single = true;
            return this;
        }

        /// <summary>A new instance each time it is resolved (the default).</summary>
        public NonLazyBinder AsTransient()
        {
            Binding.Single = false;
            return this;
        }
    }

    /// <summary>BindInstance(x) gives this: an id may still be set.</summary>
    public class IdScopeBinder : ScopeBinder
    {
        internal IdScopeBinder(Binding binding) : base(binding)
        {
        }

        public ScopeBinder WithId(object id)
        {
            Binding.Owner.SetId(Binding, id);
            return this;
        }
    }

    public class FromBinderNonGeneric : ScopeBinder
    {
        internal FromBinderNonGeneric(Binding binding) : base(binding)
        {
        }

        public ScopeBinder FromInstance(object instance)
        {
            Binding.Kind = ProviderKind.Instance;
            Binding.Instance = instance;
            if (instance != null)
                Binding.ConcreteType = instance.GetType();
            return this;
        }

        /// <summary>
        /// Instantiates the prefab through the container (injected before Awake, at the scene root, or
        /// under the ProjectContext for project bindings) and gives its component of the concrete type.
        /// </summary>
        public ScopeBinder FromComponentInNewPrefab(UnityEngine.Object prefab)
        {
            Binding.Kind = ProviderKind.Prefab;
            Binding.Prefab = prefab as UnityEngine.GameObject ?? (prefab as UnityEngine.Component)?.gameObject;
            if (ReferenceEquals(Binding.Prefab, null))
                throw new ZenjectException(
                    $"FromComponentInNewPrefab for '{Binding.Contracts[0].Name}' was given no prefab");
            return this;
        }
    }

    public class FromBinderGeneric<TContract> : FromBinderNonGeneric
    {
        internal FromBinderGeneric(Binding binding) : base(binding)
        {
        }

        public ScopeBinder FromInstance(TContract instance)
        {
            return base.FromInstance(instance);
        }

        /// <summary>The container makes (and injects) a TFactory and takes the value from its Create().</summary>
        public ScopeBinder FromFactory<TFactory>() where TFactory : IFactory<TContract>
        {
            Binding.Kind = ProviderKind.Factory;
            Binding.FactoryType = typeof(TFactory);
            return this;
        }
    }

    public class ConcreteBinderGeneric<TContract> : FromBinderGeneric<TContract>
    {
        internal ConcreteBinderGeneric(Binding binding) : base(binding)
        {
        }

        public FromBinderGeneric<TConcrete> To<TConcrete>() where TConcrete : TContract
        {
            Binding.ConcreteType = typeof(TConcrete);
            return new FromBinderGeneric<TConcrete>(Binding);
        }
    }

    public class ConcreteIdBinderGeneric<TContract> : ConcreteBinderGeneric<TContract>
    {
        internal ConcreteIdBinderGeneric(Binding binding) : base(binding)
        {
        }

        public ConcreteBinderGeneric<TContract> WithId(object id)
        {
            Binding.Owner.SetId(Binding, id);
            return this;
        }
    }

    public class ConcreteBinderNonGeneric : FromBinderNonGeneric
    {
        internal ConcreteBinderNonGeneric(Binding binding) : base(binding)
        {
        }

        public FromBinderNonGeneric To<TConcrete>()
        {
            return To(typeof(TConcrete));
        }

        public FromBinderNonGeneric To(Type concrete)
        {
            foreach (var contract in Binding.Contracts)
                if (!contract.IsAssignableFrom(concrete))
                    throw new ZenjectException($"'{concrete.Name}' cannot be bound to '{contract.Name}'");
            Binding.ConcreteType = concrete;
            return this;
        }
    }

    public class ConcreteIdBinderNonGeneric : ConcreteBinderNonGeneric
    {
        internal ConcreteIdBinderNonGeneric(Binding binding) : base(binding)
        {
        }

        public ConcreteBinderNonGeneric WithId(object id)
        {
            Binding.Owner.SetId(Binding, id);
            return this;
        }
    }
}
