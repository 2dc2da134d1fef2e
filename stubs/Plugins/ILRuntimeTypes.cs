// Stand-in for ILRuntime's type, method and instance types: they wrap reflection over the loaded hot-update assembly.
using System;
using System.Reflection;
using ILRuntime.CLR.Method;
using UnityEngine;

namespace ILRuntime.CLR.Method
{
    public interface IMethod
    {
        string Name { get; }
        int ParameterCount { get; }
    }

    public class ILMethod : IMethod
    {
        public ILMethod(MethodInfo info) { ReflectionMethodInfo = info; }

        public MethodInfo ReflectionMethodInfo { get; private set; }
        public string Name { get { return ReflectionMethodInfo.Name; } }
        public int ParameterCount { get { return ReflectionMethodInfo.GetParameters().Length; } }
    }
}

namespace ILRuntime.CLR.TypeSystem
{
    public interface IType
    {
        string Name { get; }
        string FullName { get; }
        Type ReflectionType { get; }
    }

    /// <summary>
    /// A type of the hot-update assembly. GetMethod finds static and instance methods of any
    /// visibility, declared on it or on a base type that is itself from the hot-update assembly.
    /// </summary>
    public class ILType : IType
    {
        public ILType(Type type) { ReflectionType = type; }

        public Type ReflectionType { get; private set; }
        public string Name { get { return ReflectionType.Name; } }
        public string FullName { get { return ReflectionType.FullName; } }

        public IMethod GetMethod(string name, int paramCount)
        {
            const BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static
                | BindingFlags.Instance | BindingFlags.DeclaredOnly;
            for (Type t = ReflectionType; t != null && t.Assembly == ReflectionType.Assembly; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(flags))
                {
                    if (m.Name == name && m.GetParameters().Length == paramCount) return new ILMethod(m);
                }
            }
            return null;
        }

        public override string ToString() { return FullName; }
    }
}

namespace ILRuntime.Runtime.Intepreter
{
    using ILRuntime.CLR.TypeSystem;

    /// <summary>
    /// An object of a hot-update class, made without the engine's life-cycle messages. Setting
    /// CLRInstance to a MonoBehaviour adaptor ties a hot-update Component to the adaptor's GameObject.
    /// </summary>
    public class ILTypeInstance
    {
        object clrInstance;

        public ILTypeInstance(ILType type, bool initializeCLRInstance = true)
        {
            Type = type;
            Instance = Activator.CreateInstance(type.ReflectionType, true);
        }

        public ILType Type { get; private set; }
        public object Instance { get; private set; }

        public object CLRInstance
        {
            get { return clrInstance ?? Instance; }
            set
            {
                clrInstance = value;
                MonoBehaviour adaptor = value as MonoBehaviour;
                Component component = Instance as Component;
                if (adaptor != null && component != null) Engine.Attach(component, adaptor.gameObject);
            }
        }

        public override string ToString() { return Instance.ToString(); }
    }
}
