// Stand-in for Zenject (dependency injection): DiContainer, a reflection container. It keeps the
// bindings of one context, resolves through its parent (a scene's container asks the ProjectContext's
// one), constructs and injects plain classes, and instantiates prefabs injecting them before Awake.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using GameObject = UnityEngine.GameObject;
using MonoBehaviour = UnityEngine.MonoBehaviour;
using UObject = UnityEngine.Object;

namespace Zenject
{
    public class DiContainer
    {
        const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic
            | BindingFlags.DeclaredOnly;

        // Per type: the [Inject] fields and the [Inject] methods, base class ones first.
        static readonly Dictionary<Type, ((FieldInfo Field, InjectAttribute Inject)[] Fields, MethodInfo[] Methods)> Members
            = new Dictionary<Type, ((FieldInfo, InjectAttribute)[], MethodInfo[])>();

        readonly DiContainer parent;
        readonly List<Binding> bindings = new List<Binding>();

        internal DiContainer(DiContainer parentContainer)
        {
            parent = parentContainer;
        }

        // ---- Binding --------------------------------------------------------------------------

        public ConcreteIdBinderGeneric<TContract> Bind<TContract>()
        {
            return new ConcreteIdBinderGeneric<TContract>(AddBinding(typeof(TContract), typeof(TContract)));
        }

        public FromBinderNonGeneric Bind(params Type[] contracts)
        {
            return new FromBinderNonGeneric(AddBinding(contracts[0], contracts));
        }

        /// <summary>Binds T and every interface of T (IInitializable too) to one T.</summary>
        public FromBinderNonGeneric BindInterfacesAndSelfTo<T>()
        {
            return new FromBinderNonGeneric(AddBinding(typeof(T), typeof(T).GetInterfaces().Prepend(typeof(T)).ToArray()));
        }

        /// <summary>A binding that, unless told otherwise, constructs the concrete type and injects it.</summary>
        Binding AddBinding(Type concrete, params Type[] contracts)
        {
            var binding = new Binding(this, contracts);
            binding.Make = () =>
            {
                var obj = binding.Value = Activator.CreateInstance(concrete);
                Inject(obj);
                return obj;
            };
            bindings.Add(binding);
            return binding;
        }

        // ---- Resolving ------------------------------------------------------------------------

        public TContract Resolve<TContract>()
        {
            return (TContract)Resolve(typeof(TContract), null);
        }

        /// <summary>The value bound here or in a parent (the container itself for DiContainer).</summary>
        object Resolve(Type contract, object id)
        {
            for (var c = this; c != null; c = c.parent)
                foreach (var binding in c.bindings)
                    if (Equals(binding.Id, id) && binding.Contracts.Contains(contract))
                        return binding.Get();
            if (contract == typeof(DiContainer))
                return this;
            throw new InvalidOperationException($"Unable to resolve '{contract.FullName}'" + (id == null ? "" : $" with id '{id}'"));
        }

        // ---- Creating and injecting -----------------------------------------------------------

        /// <summary>Injects the [Inject] fields, then calls the [Inject] methods, of an existing object.</summary>
        public void Inject(object injectable)
        {
            var type = injectable.GetType();
            if (!Members.TryGetValue(type, out var members))
            {
                // Base classes first, so a derived class sees its base's members already set.
                var chain = new List<Type>();
                for (var t = type; t != null; t = t.BaseType)
                    chain.Insert(0, t);
                Members[type] = members = (
                    chain.SelectMany(t => t.GetFields(Declared))
                        .Select(f => (f, f.GetCustomAttribute<InjectAttribute>(false))).Where(f => f.Item2 != null).ToArray(),
                    chain.SelectMany(t => t.GetMethods(Declared)).Where(m => m.IsDefined(typeof(InjectAttribute), false)).ToArray());
            }
            foreach (var (field, inject) in members.Fields)
                field.SetValue(injectable, Resolve(field.FieldType, inject.Id));
            foreach (var method in members.Methods)
                method.Invoke(injectable, BindingFlags.DoNotWrapExceptions, null, null, null);
        }

        /// <summary>A copy of the prefab whose MonoBehaviours (inactive ones too) are injected before their Awake.</summary>
        public GameObject InstantiatePrefab(GameObject prefab)
        {
            return CloneInjected(prefab, null);
        }

        public GameObject InstantiatePrefabResource(string resourcePath)
        {
            return CloneInjected(UnityEngine.Resources.Load<GameObject>(resourcePath), null);
        }

        /// <summary>
        /// Copies the prefab inactive, injects every MonoBehaviour of the copy, then activates it when
        /// the original was active.
        /// </summary>
        internal GameObject CloneInjected(GameObject prefab, Action<GameObject> beforeInject)
        {
            var clone = CloneInactive(prefab);
            beforeInject?.Invoke(clone);
            foreach (var behaviour in clone.GetComponentsInChildren<MonoBehaviour>(true))
                Inject(behaviour);
            clone.SetActive(prefab.activeSelf);
            return clone;
        }

        /// <summary>An inactive copy (Awake deferred): the original is deactivated while it is copied.</summary>
        internal static GameObject CloneInactive(GameObject prefab)
        {
            bool wasActive = prefab.activeSelf;
            prefab.SetActive(false);
            var clone = UObject.Instantiate(prefab);
            prefab.SetActive(wasActive);
            return clone;
        }

        // ---- What a context runs after its install ---------------------------------------------

        internal void ResolveNonLazy()
        {
            foreach (var binding in bindings)
                if (binding.NonLazy)
                    binding.Get();
        }

        /// <summary>Initialize() of every IInitializable bound here, in binding order.</summary>
        internal void InitializeAll()
        {
            foreach (var binding in bindings)
                if (binding.Contracts.Contains(typeof(IInitializable)))
                    ((IInitializable)binding.Get()).Initialize();
        }
    }
}
