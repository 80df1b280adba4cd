// Stand-in for Zenject (dependency injection): MonoInstaller, and the contexts that run installers
// and inject what they own: ProjectContext (made once from the "ProjectContext" resource prefab, lives
// across scene loads, parent of every scene container) and SceneContext (sets up a scene's container
// in its Awake, before the other objects of the scene get theirs).
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Zenject
{
    public abstract class MonoInstallerBase : MonoBehaviour
    {
        /// <summary>The container of the context running this installer (set before InstallBindings).</summary>
        protected DiContainer Container { get; private set; }

        internal void SetContainer(DiContainer container)
        {
            Container = container;
        }

        public virtual void InstallBindings()
        {
        }
    }

    public class MonoInstaller : MonoInstallerBase
    {
    }

    public abstract class Context : MonoBehaviour
    {
        /// <summary>Installers to run (those on the context's own GameObject run too, after these).</summary>
        public List<MonoInstaller> Installers = new List<MonoInstaller>();

        public abstract DiContainer Container { get; }

        /// <summary>Runs the installers, injects the given objects, then NonLazy bindings and Initialize().</summary>
        internal void Install(DiContainer container, IEnumerable<GameObject> injectRoots, System.Action beforeInitialize)
        {
            var installers = (Installers ?? new List<MonoInstaller>()).Where(i => i != null)
                .Concat(GetComponents<MonoInstaller>()).Distinct().ToList();
            foreach (var installer in installers)
            {
                container.Inject(installer);
                installer.SetContainer(container);
                installer.InstallBindings();
            }
            container.InjectBoundInstances();
            var behaviours = injectRoots.Where(root => root != null)
                .SelectMany(root => root.GetComponentsInChildren<MonoBehaviour>(true))
                .Where(b => !(b is Context) && !(b is MonoInstallerBase)).ToList();
            foreach (var behaviour in behaviours)
                container.InjectOnce(behaviour);
            container.ResolveNonLazy();
            beforeInitialize?.Invoke();
            container.InitializeAll();
        }

        /// <summary>Disposes the IDisposable singletons of the context's container.</summary>
        protected virtual void OnDestroy()
        {
            Container?.DisposeAll();
        }

        [ModuleInitializer]
        internal static void RegisterReset()
        {
            EngineHost.ResetHooks += () =>
            {
                ProjectContext.ClearInstance();
                DiContainer.ResetStatics();
            };
        }
    }

    /// <summary>
    /// The context shared by every scene. Made on first need from the prefab that
    /// Resources.Load&lt;GameObject&gt;("ProjectContext") gives (a ProjectContext component is added when it
    /// has none), kept with DontDestroyOnLoad; when its GameObject is destroyed the next SceneContext
    /// makes a new one.
    /// </summary>
    public class ProjectContext : Context
    {
        public const string ResourcePath = "ProjectContext";

        static ProjectContext instance;
        DiContainer container;

        public override DiContainer Container => container;

        public static bool HasInstance => instance != null;

        public static ProjectContext Instance
        {
            get
            {
                if (instance == null)
                    Create();
                return instance;
            }
        }

        internal static void ClearInstance()
        {
            instance = null;
        }

        static void Create()
        {
            // The copy is made inactive (Awake deferred) and activated once it is injected.
            var prefab = Resources.Load<GameObject>(ResourcePath);
            bool wasActive = prefab == null || prefab.activeSelf;
            GameObject clone;
            if (prefab == null)
            {
                clone = new GameObject();
                clone.SetActive(false);
            }
            else
            {
                prefab.SetActive(false);
                try
                {
                    clone = Object.Instantiate(prefab);
                }
                finally
                {
                    prefab.SetActive(wasActive);
                }
            }
            clone.name = ResourcePath;
            DontDestroyOnLoad(clone);
            instance = clone.GetComponent<ProjectContext>();
            if (instance == null)
                instance = clone.AddComponent<ProjectContext>();
            instance.container = new DiContainer { DefaultParent = clone.transform };
            instance.Install(instance.container, new[] { clone }, () => clone.SetActive(wasActive));
        }

        protected override void OnDestroy()
        {
            if (ReferenceEquals(instance, this))
                instance = null;
            base.OnDestroy();
        }
    }

    /// <summary>
    /// A scene's context. In Awake (which runs before the other objects' Awake on a scene load) it makes
    /// sure the ProjectContext exists, makes the scene container under the project one, runs its
    /// installers, injects every MonoBehaviour of the active scene (inactive ones too), resolves the
    /// NonLazy bindings and calls Initialize() of the IInitializables bound here, in binding order.
    /// </summary>
    [DefaultExecutionOrder(-9999)]
    public class SceneContext : Context
    {
        DiContainer container;

        public override DiContainer Container => container;

        void Awake()
        {
            container = new DiContainer(ProjectContext.Instance.Container);
            Install(container, SceneManager.GetActiveScene().GetRootGameObjects(), null);
        }
    }
}
