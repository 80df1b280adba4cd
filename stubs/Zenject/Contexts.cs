// Stand-in for Zenject (dependency injection): MonoInstaller, and the contexts that run installers
// and inject what they own: ProjectContext (made once from the "ProjectContext" resource prefab, lives
// across scene loads, parent of every scene container) and SceneContext (sets up a scene's container
// in its Awake, before the other objects of the scene get theirs).
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Zenject
{
    public class MonoInstaller : MonoBehaviour
    {
        /// <summary>The container of the context running this installer (set before InstallBindings).</summary>
        protected internal DiContainer Container { get; internal set; }

        public virtual void InstallBindings()
        {
        }
    }

    public abstract class Context : MonoBehaviour
    {
        /// <summary>Installers to run (those on the context's own GameObject run too, after these).</summary>
        public List<MonoInstaller> Installers = new List<MonoInstaller>();

        public DiContainer Container { get; private set; }

        /// <summary>Runs the installers, injects the given objects, then NonLazy bindings and Initialize().</summary>
        internal void Install(DiContainer container, IEnumerable<GameObject> injectRoots, System.Action beforeInitialize)
        {
            Container = container;
            foreach (var installer in Installers.Concat(GetComponents<MonoInstaller>()).Distinct())
            {
                installer.Container = container;
                installer.InstallBindings();
            }
            foreach (var behaviour in injectRoots.SelectMany(root => root.GetComponentsInChildren<MonoBehaviour>(true)).ToList())
                container.Inject(behaviour);
            container.ResolveNonLazy();
            beforeInitialize?.Invoke();
            container.InitializeAll();
        }
    }

    /// <summary>
    /// The context shared by every scene. Made on first need from the prefab that
    /// Resources.Load&lt;GameObject&gt;("ProjectContext") gives (it carries a ProjectContext component),
    /// kept with DontDestroyOnLoad; when its GameObject is destroyed the next SceneContext makes a new one.
    /// </summary>
    public class ProjectContext : Context
    {
        static ProjectContext instance;

        public static ProjectContext Instance
        {
            get
            {
                if (instance == null)
                    Create();
                return instance;
            }
        }

        static void Create()
        {
            // The copy is made inactive (Awake deferred) and activated once it is injected.
            var prefab = Resources.Load<GameObject>("ProjectContext");
            var clone = DiContainer.CloneInactive(prefab);
            clone.name = "ProjectContext";
            DontDestroyOnLoad(clone);
            instance = clone.GetComponent<ProjectContext>();
            instance.Install(new DiContainer(null), new[] { clone }, () => clone.SetActive(prefab.activeSelf));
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
        void Awake()
        {
            Install(new DiContainer(ProjectContext.Instance.Container), SceneManager.GetActiveScene().GetRootGameObjects(), null);
        }
    }
}
