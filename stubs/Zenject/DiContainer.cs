// Stand-in for Zenject (dependency injection): DiContainer, a reflection container. It keeps the
// bindings of one context, resolves through its parent (a scene's container asks the ProjectContext's
// one), constructs and injects plain classes, and instantiates prefabs injecting them before Awake.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using GameObject = UnityEngine.GameObject;
using Component = UnityEngine.Component;
using MonoBehaviour = UnityEngine.MonoBehaviour;
using Transform = UnityEngine.Transform;
using UObject = UnityEngine.Object;

namespace Zenject
{
    public class DiContainer
    {
        // Objects injected once already (by any container): the scene sweep and FromInstance skip them.
        static ConditionalWeakTable<object, object> injected = new ConditionalWeakTable<object, object>();
        static readonly object Mark = new object();

        readonly DiContainer parent;
        readonly List<Binding> bindings = new List<Binding>();
        Dictionary<(Type, object), List<Binding>> index;      // rebuilt after a change
        readonly Dictionary<Type, object> singles = new Dictionary<Type, object>();   // by concrete type
        readonly List<object> made = new List<object>();     // singles this container made, in order
        readonly HashSet<Type> constructing = new HashSet<Type>();

        /// <summary>Where prefabs go when no parent is given: null is the scene root.</summary>
        internal Transform DefaultParent;

        public DiContainer() : this(null)
        {
        }

        public DiContainer(DiContainer parentContainer)
        {
            parent = parentContainer;
        }

        public DiContainer ParentContainer => parent;

        internal static void ResetStatics()
        {
            injected = new ConditionalWeakTable<object, object>();
        }

        // ---- Binding --------------------------------------------------------------------------

        public ConcreteIdBinderGeneric<TContract> Bind<TContract>()
        {
            return new ConcreteIdBinderGeneric<TContract>(AddBinding(typeof(TContract)));
        }

        public ConcreteIdBinderNonGeneric Bind(params Type[] contracts)
        {
            if (contracts == null || contracts.Length == 0)
                throw new ZenjectException("Bind needs at least one contract type");
            return new ConcreteIdBinderNonGeneric(AddBinding(contracts));
        }

        /// <summary>Binds T and every interface of T (IInitializable, IDisposable too) to T.</summary>
        public FromBinderNonGeneric BindInterfacesAndSelfTo<T>()
        {
            return BindInterfacesAndSelfTo(typeof(T));
        }

        public FromBinderNonGeneric BindInterfacesAndSelfTo(Type type)
        {
            var binding = AddBinding(new[] { type }.Concat(type.GetInterfaces()).ToArray());
            binding.ConcreteType = type;
            return new FromBinderNonGeneric(binding);
        }

        public IdScopeBinder BindInstance<TContract>(TContract instance)
        {
            var binding = AddBinding(typeof(TContract));
            new FromBinderNonGeneric(binding).FromInstance(instance);
            return new IdScopeBinder(binding);
        }

        public bool HasBinding<TContract>()
        {
            return HasBinding(typeof(TContract));
        }

        public bool HasBinding(Type contract, object id = null)
        {
            for (var c = this; c != null; c = c.parent)
                if (c.Lookup(contract, id) != null)
                    return true;
            return false;
        }

        Binding AddBinding(params Type[] contracts)
        {
            var binding = new Binding(this, contracts);
            bindings.Add(binding);
            index = null;
            return binding;
        }

        internal void SetId(Binding binding, object id)
        {
            binding.Id = id;
            index = null;
        }

        List<Binding> Lookup(Type contract, object id)
        {
            if (index == null)
            {
                index = new Dictionary<(Type, object), List<Binding>>();
                foreach (var binding in bindings)
                    foreach (var c in binding.Contracts)
                    {
                        if (!index.TryGetValue((c, binding.Id), out var list))
                            index[(c, binding.Id)] = list = new List<Binding>();
                        list.Add(binding);
                    }
            }
            return index.TryGetValue((contract, id), out var found) ? found : null;
        }

        // ---- Resolving ------------------------------------------------------------------------

        public TContract Resolve<TContract>()
        {
            return (TContract)Resolve(typeof(TContract));
        }

        public object Resolve(Type contract)
        {
            return ResolveId(contract, null);
        }

        public TContract ResolveId<TContract>(object id)
        {
            return (TContract)ResolveId(typeof(TContract), id);
        }

        public object ResolveId(Type contract, object id)
        {
            TryResolve(new InjectSpec(contract, new InjectAttribute { Id = id }), null, out var value);
            return value;
        }

        /// <summary>The bound value, or null when nothing is bound.</summary>
        public TContract TryResolve<TContract>() where TContract : class
        {
            return (TContract)TryResolve(typeof(TContract));
        }

        public object TryResolve(Type contract)
        {
            TryResolve(new InjectSpec(contract, new InjectAttribute { Optional = true }), null, out var value);
            return value;
        }

        /// <summary>Every value bound to the contract (without id) here and in the parent containers.</summary>
        public List<TContract> ResolveAll<TContract>()
        {
            var all = new List<TContract>();
            for (var c = this; c != null; c = c.parent)
            {
                var list = c.Lookup(typeof(TContract), null);
                if (list != null)
                    all.AddRange(list.ToList().Select(b => (TContract)b.Owner.Provide(b, typeof(TContract), null)));
            }
            return all;
        }

        /// <summary>
        /// Finds the binding here or in a parent; false when nothing is bound and the spec is optional,
        /// a ZenjectException naming the type and the requesting class when it is not.
        /// </summary>
        bool TryResolve(InjectSpec spec, Type requester, out object value)
        {
            for (var c = this; c != null; c = c.parent)
            {
                var list = c.Lookup(spec.Type, spec.Id);
                if (list == null)
                    continue;
                if (list.Count > 1)
                    throw new ZenjectException($"Found {list.Count} bindings for {Describe(spec)}{Requested(requester)}"
                        + " where one was expected");
                value = list[0].Owner.Provide(list[0], spec.Type, requester);
                return true;
            }
            if (spec.Type == typeof(DiContainer) && spec.Id == null)
            {
                value = this;
                return true;
            }
            value = null;
            if (spec.Optional)
                return false;
            throw new ZenjectException($"Unable to resolve {Describe(spec)}{Requested(requester)}");
        }

        static string Describe(InjectSpec spec)
        {
            return $"'{NameOf(spec.Type)}'" + (spec.Id == null ? "" : $" with id '{spec.Id}'");
        }

        static string Requested(Type requester)
        {
            return requester == null ? "" : $" while injecting '{NameOf(requester)}'";
        }

        static string NameOf(Type type)
        {
            if (!type.IsGenericType)
                return type.FullName ?? type.Name;
            var name = type.Name.Substring(0, type.Name.IndexOf('`'));
            return $"{name}<{string.Join(", ", type.GetGenericArguments().Select(NameOf))}>";
        }

        /// <summary>The value of one binding, made in this (its owner) container.</summary>
        object Provide(Binding binding, Type contract, Type requester)
        {
            if (binding.Kind == ProviderKind.Instance)
            {
                if (binding.Instance != null)
                    InjectOnce(binding.Instance);
                return binding.Instance;
            }
            var concrete = binding.ConcreteFor(contract);
            if (binding.Single && singles.TryGetValue(concrete, out var single))
                return single;

            switch (binding.Kind)
            {
                case ProviderKind.Construct:
                {
                    var obj = Construct(concrete, requester);
                    Register(binding, concrete, obj);     // before its fields: circular fields work
                    InjectMembers(obj);
                    return obj;
                }
                case ProviderKind.Factory:
                {
                    var factory = Instantiate(binding.FactoryType);
                    var create = typeof(IFactory<>).MakeGenericType(concrete).GetMethod("Create");
                    var obj = create.Invoke(factory, BindingFlags.DoNotWrapExceptions, null, null, null);
                    Register(binding, concrete, obj);
                    return obj;
                }
                default:
                {
                    Component component = null;
                    CloneInjected(binding.Prefab, null, clone =>
                    {
                        component = clone.GetComponentsInChildren<Component>(true).FirstOrDefault(concrete.IsInstanceOfType);
                        if (component == null)
                            throw new ZenjectException(
                                $"Prefab '{binding.Prefab.name}' has no '{NameOf(concrete)}' component{Requested(requester)}");
                        Register(binding, concrete, component);
                    });
                    return component;
                }
            }
        }

        void Register(Binding binding, Type concrete, object obj)
        {
            if (!binding.Single)
                return;
            singles[concrete] = obj;
            made.Add(obj);
        }

        object Construct(Type concrete, Type requester)
        {
            if (concrete.IsAbstract || concrete.IsInterface || concrete.ContainsGenericParameters)
                throw new ZenjectException($"Cannot construct '{NameOf(concrete)}' (abstract or interface; bind it "
                    + $"To<...>() a concrete type){Requested(requester)}");
            if (typeof(Component).IsAssignableFrom(concrete))
                throw new ZenjectException($"Component '{NameOf(concrete)}' cannot be constructed: bind it with "
                    + $"FromInstance or FromComponentInNewPrefab{Requested(requester)}");
            if (!constructing.Add(concrete))
                throw new ZenjectException($"Circular constructor dependency on '{NameOf(concrete)}'{Requested(requester)}");
            try
            {
                var constructor = InjectInfo.ConstructorOf(concrete);
                var args = InjectInfo.Parameters(constructor).Select(p => Value(p, concrete)).ToArray();
                return constructor.Invoke(BindingFlags.DoNotWrapExceptions, null, args, null);
            }
            finally
            {
                constructing.Remove(concrete);
            }
        }

        object Value(InjectSpec spec, Type requester)
        {
            if (TryResolve(spec, requester, out var value))
                return value;
            return spec.Type.IsValueType ? Activator.CreateInstance(spec.Type) : null;
        }

        // ---- Creating and injecting -----------------------------------------------------------

        /// <summary>Constructs a plain class (constructor arguments resolved) and injects it.</summary>
        public T Instantiate<T>()
        {
            return (T)Instantiate(typeof(T));
        }

        public object Instantiate(Type type)
        {
            var obj = Construct(type, null);
            InjectMembers(obj);
            return obj;
        }

        /// <summary>Injects the [Inject] fields, properties and methods of an existing object.</summary>
        public void Inject(object injectable)
        {
            if (injectable == null)
                throw new ZenjectException("Inject was given null");
            InjectMembers(injectable);
        }

        internal void InjectOnce(object injectable)
        {
            if (!injected.TryGetValue(injectable, out _))
                InjectMembers(injectable);
        }

        void InjectMembers(object target)
        {
            injected.AddOrUpdate(target, Mark);
            var requester = target.GetType();
            var info = InjectInfo.For(requester);
            foreach (var (spec, set) in info.Members)
                if (TryResolve(spec, requester, out var value))
                    set(target, value);
            foreach (var (method, parameters) in info.Methods)
            {
                var args = parameters.Select(p => Value(p, requester)).ToArray();
                method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
            }
        }

        /// <summary>A copy of the prefab whose MonoBehaviours (inactive ones too) are injected before their Awake.</summary>
        public GameObject InstantiatePrefab(UObject prefab)
        {
            return InstantiatePrefab(prefab, null);
        }

        public GameObject InstantiatePrefab(UObject prefab, Transform parentTransform)
        {
            var go = prefab as GameObject ?? (prefab as Component)?.gameObject;
            if (go == null)
                throw new ZenjectException("InstantiatePrefab was given no prefab");
            return CloneInjected(go, parentTransform, null);
        }

        public GameObject InstantiatePrefabResource(string resourcePath)
        {
            return InstantiatePrefabResource(resourcePath, null);
        }

        public GameObject InstantiatePrefabResource(string resourcePath, Transform parentTransform)
        {
            var prefab = UnityEngine.Resources.Load<GameObject>(resourcePath);
            if (prefab == null)
                throw new ZenjectException($"No prefab at resource path '{resourcePath}'");
            return CloneInjected(prefab, parentTransform, null);
        }

        public T InstantiatePrefabForComponent<T>(UObject prefab, Transform parentTransform = null)
        {
            var clone = InstantiatePrefab(prefab, parentTransform);
            var component = clone.GetComponentsInChildren<Component>(true).OfType<T>().FirstOrDefault();
            if (component == null)
                throw new ZenjectException($"Prefab '{prefab.name}' has no '{NameOf(typeof(T))}' component");
            return component;
        }

        /// <summary>AddComponent, then inject (as Zenject, the component's Awake runs first on an active object).</summary>
        public T InstantiateComponent<T>(GameObject gameObject) where T : Component
        {
            return (T)InstantiateComponent(typeof(T), gameObject);
        }

        public Component InstantiateComponent(Type componentType, GameObject gameObject)
        {
            var component = gameObject.AddComponent(componentType);
            InjectMembers(component);
            return component;
        }

        /// <summary>
        /// Deactivates the original while it is copied so the copy is inactive (Awake deferred), injects
        /// every MonoBehaviour of the copy, then activates it when the original was active.
        /// </summary>
        GameObject CloneInjected(GameObject prefab, Transform parentTransform, Action<GameObject> beforeInject)
        {
            var target = parentTransform != null ? parentTransform : DefaultParent != null ? DefaultParent : null;
            bool wasActive = prefab.activeSelf;
            if (wasActive)
                prefab.SetActive(false);
            GameObject clone;
            try
            {
                clone = target != null ? UObject.Instantiate(prefab, target) : UObject.Instantiate(prefab);
            }
            finally
            {
                if (wasActive)
                    prefab.SetActive(true);
            }
            beforeInject?.Invoke(clone);
            foreach (var behaviour in clone.GetComponentsInChildren<MonoBehaviour>(true))
                InjectMembers(behaviour);
            if (wasActive)
                clone.SetActive(true);
            return clone;
        }

        // ---- What a context runs after its install ---------------------------------------------

        /// <summary>Injects the FromInstance / BindInstance values bound here that nobody injected yet.</summary>
        internal void InjectBoundInstances()
        {
            foreach (var binding in bindings.ToList())
                if (binding.Kind == ProviderKind.Instance && binding.Instance != null)
                    InjectOnce(binding.Instance);
        }

        internal void ResolveNonLazy()
        {
            foreach (var binding in bindings.ToList())
                if (binding.NonLazy)
                    Provide(binding, binding.Contracts[0], null);
        }

        /// <summary>Initialize() of every IInitializable bound here, once each, in binding order.</summary>
        internal void InitializeAll()
        {
            var done = new HashSet<object>(ReferenceEqualityComparer.Instance);
            foreach (var binding in bindings.ToList())
            {
                if (!binding.MayBeInitializable())
                    continue;
                var contract = binding.Contracts.Contains(typeof(IInitializable)) ? typeof(IInitializable)
                    : binding.Contracts.First(c => typeof(IInitializable).IsAssignableFrom(binding.ConcreteFor(c)));
                if (Provide(binding, contract, null) is IInitializable initializable && done.Add(initializable))
                    initializable.Initialize();
            }
        }

        /// <summary>Dispose() of the IDisposable singletons this container made, last made first.</summary>
        internal void DisposeAll()
        {
            for (int i = made.Count - 1; i >= 0; i--)
                if (made[i] is IDisposable disposable && !(made[i] is UObject))
                {
                    try
                    {
                        disposable.Dispose();
                    }
                    catch (Exception e)
                    {
                        UnityEngine.Debug.LogException(e);
                    }
                }
            made.Clear();
            singles.Clear();
        }
    }
}
