// Stand-in for Zenject (dependency injection): the [Inject] / [InjectOptional] attributes, the
// IInitializable and IFactory<T> interfaces and ZenjectException.
using System;

namespace Zenject
{
    /// <summary>Marks a field, property, method, constructor or parameter for injection.</summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Method
        | AttributeTargets.Constructor | AttributeTargets.Parameter, AllowMultiple = false)]
    public abstract class InjectAttributeBase : Attribute
    {
        /// <summary>Resolve the binding made with this id (WithId) instead of the one without id.</summary>
        public object Id { get; set; }

        /// <summary>When nothing is bound, leave the member as it is instead of failing.</summary>
        public bool Optional { get; set; }
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Method
        | AttributeTargets.Constructor | AttributeTargets.Parameter, AllowMultiple = false)]
    public class InjectAttribute : InjectAttributeBase
    {
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Parameter,
        AllowMultiple = false)]
    public class InjectOptionalAttribute : InjectAttributeBase
    {
        public InjectOptionalAttribute()
        {
            Optional = true;
        }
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

    /// <summary>A binding or an injection that cannot be done.</summary>
    public class ZenjectException : Exception
    {
        public ZenjectException(string message) : base(message)
        {
        }

        public ZenjectException(string message, Exception inner) : base(message, inner)
        {
        }
    }
}
