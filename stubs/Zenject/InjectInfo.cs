// Stand-in for Zenject (dependency injection): what reflection finds to inject in a type
// ([Inject] fields and properties, then [Inject] methods, base class members before derived ones)
// and which constructor the container calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Zenject
{
    /// <summary>One thing to resolve: a member's or a parameter's type, its id and whether it may stay unset.</summary>
    internal readonly struct InjectSpec
    {
        public readonly Type Type;
        public readonly object Id;
        public readonly bool Optional;

        public InjectSpec(Type type, InjectAttributeBase attribute)
        {
            Type = type;
            Id = attribute?.Id;
            Optional = attribute != null && attribute.Optional;
        }
    }

    internal sealed class InjectInfo
    {
        const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic
            | BindingFlags.DeclaredOnly;

        static readonly Dictionary<Type, InjectInfo> Cache = new Dictionary<Type, InjectInfo>();

        public readonly List<(InjectSpec Spec, Action<object, object> Set)> Members
            = new List<(InjectSpec, Action<object, object>)>();
        public readonly List<(MethodInfo Method, InjectSpec[] Parameters)> Methods
            = new List<(MethodInfo, InjectSpec[])>();

        public static InjectInfo For(Type type)
        {
            if (!Cache.TryGetValue(type, out var info))
                Cache[type] = info = new InjectInfo(type);
            return info;
        }

        InjectInfo(Type type)
        {
            // Base classes first, so a derived class sees its base's members already set.
            var chain = new List<Type>();
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
                chain.Insert(0, t);
            // Engine and BCL types carry no [Inject] members: skip their reflection.
            chain.RemoveAll(t => t.Namespace != null && (t.Namespace.StartsWith("UnityEngine")
                || t.Namespace.StartsWith("System")));

            foreach (var t in chain)
            {
                foreach (var field in t.GetFields(Declared))
                {
                    var attribute = field.GetCustomAttribute<InjectAttributeBase>(false);
                    if (attribute != null)
                        Members.Add((new InjectSpec(field.FieldType, attribute), field.SetValue));
                }
                foreach (var property in t.GetProperties(Declared))
                {
                    var attribute = property.GetCustomAttribute<InjectAttributeBase>(false);
                    if (attribute == null)
                        continue;
                    var setter = property.GetSetMethod(true);
                    if (setter == null)
                        throw new ZenjectException(
                            $"[Inject] property '{t.Name}.{property.Name}' has no setter");
                    Members.Add((new InjectSpec(property.PropertyType, attribute),
                        (target, value) => setter.Invoke(target, new[] { value })));
                }
            }
            foreach (var t in chain)
                foreach (var method in t.GetMethods(Declared))
                    if (method.GetCustomAttribute<InjectAttributeBase>(false) != null)
                        Methods.Add((method, Parameters(method)));
        }

        public static InjectSpec[] Parameters(MethodBase method)
        {
            return method.GetParameters()
                .Select(p => new InjectSpec(p.ParameterType, p.GetCustomAttribute<InjectAttributeBase>(false)))
                .ToArray();
        }

        /// <summary>The [Inject] constructor, else the public one with most parameters, else a non-public parameterless one.</summary>
        public static ConstructorInfo ConstructorOf(Type type)
        {
            var all = type.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            return all.FirstOrDefault(c => c.IsDefined(typeof(InjectAttributeBase), false))
                ?? all.Where(c => c.IsPublic).OrderByDescending(c => c.GetParameters().Length).FirstOrDefault()
                ?? all.FirstOrDefault(c => c.GetParameters().Length == 0)
                ?? throw new ZenjectException($"'{type.Name}' has no constructor the container can call");
        }
    }
}
