// Stand-in for Zenject (dependency injection): the [Inject] attribute and the IInitializable and
// IFactory<T> interfaces.
using System;

namespace Zenject
{
    /// <summary>Marks a field or a method for injection.</summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Method, AllowMultiple = false)]
    public class InjectAttribute : Attribute
    {
        /// <summary>Resolve the binding made with this id (WithId) instead of the one without id.</summary>
        public object Id { get; set; }
    }

    /// <summary>Bound singletons implementing this get Initialize() once their context is set up.</summary>
    public interface IInitializable
    {
        void Initialize();
    }

    /// <summary>What <c>FromFactory&lt;TFactory&gt;()</c> asks for the bound value.</summary>
    public interface IFactory<out TValue>
    {
        TValue Create();
    }
}
