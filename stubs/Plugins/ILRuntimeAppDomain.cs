// Stand-in for ILRuntime's AppDomain: loads the compiled hot-update assembly and calls into it by reflection.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Metadata;
using System.Reflection.PortableExecutable;
using System.Runtime.ExceptionServices;
using System.Runtime.Loader;
using ILRuntime.CLR.Method;
using ILRuntime.CLR.TypeSystem;
using ILRuntime.Runtime.Intepreter;

namespace ILRuntime.Runtime.Enviorment
{
    public class AppDomain
    {
        /// <summary>Full name (nested types with '/') -> ILType, for every type of the loaded assemblies.</summary>
        public Dictionary<string, IType> LoadedTypes { get; private set; }

        public AppDomain()
        {
            LoadedTypes = new Dictionary<string, IType>();
        }

        /// <summary>
        /// Loads the assembly image once per process: an assembly of the same name that is already
        /// loaded (e.g. referenced by the host) is used as it is, so its types and statics stay single.
        /// </summary>
        public void LoadAssembly(Stream stream)
        {
            MemoryStream bytes = new MemoryStream();
            stream.CopyTo(bytes);
            string name;
            using (PEReader pe = new PEReader(new MemoryStream(bytes.ToArray())))
            {
                MetadataReader reader = pe.GetMetadataReader();
                name = reader.GetString(reader.GetAssemblyDefinition().Name);
            }
            Assembly assembly = System.AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == name);
            if (assembly == null)
            {
                bytes.Position = 0;
                assembly = AssemblyLoadContext.Default.LoadFromStream(bytes);
            }
            foreach (Type t in assembly.GetTypes())
            {
                if (t.FullName != null) LoadedTypes[t.FullName.Replace('+', '/')] = new ILType(t);
            }
        }

        public object Invoke(string type, string method, object instance, params object[] p)
        {
            IType t;
            ILType ilType = LoadedTypes.TryGetValue(type, out t) ? t as ILType : null;
            if (ilType == null) throw new KeyNotFoundException("ILRuntime: type not loaded: " + type);
            IMethod m = ilType.GetMethod(method, p == null ? 0 : p.Length);
            if (m == null) throw new MissingMethodException(type, method);
            return Invoke(m, instance, p);
        }

        public object Invoke(IMethod method, object instance, params object[] p)
        {
            ILTypeInstance ilInstance = instance as ILTypeInstance;
            if (ilInstance != null) instance = ilInstance.Instance;
            MethodInfo info = ((ILMethod)method).ReflectionMethodInfo;
            try
            {
                return info.Invoke(info.IsStatic ? null : instance, p == null || p.Length == 0 ? null : p);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }
    }
}
