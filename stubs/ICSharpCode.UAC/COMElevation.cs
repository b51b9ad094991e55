// Stand-in for ICSharpCode.UAC's COMElevation, which on Windows starts a COM server elevated
// (through the UAC prompt) and hands back its interface. There is no COM here: Start<T> makes,
// in this process, the class whose [Guid] is the CLSID asked for, found in the loaded
// assemblies or the DLLs beside the program, and marks the process elevated for the native
// stand-ins (POWRPROF_ELEVATED=1), as the elevated server would be.
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;

namespace ICSharpCode.UAC
{
    public static class COMElevation
    {
        public static object Start<T>(Guid clsid, Guid iid)
        {
            Type type = find(clsid);
            if (type == null || !typeof(T).IsAssignableFrom(type) || typeof(T).GUID != iid)
                throw new COMException("Class not registered", unchecked((int)0x80040154));
            Environment.SetEnvironmentVariable("POWRPROF_ELEVATED", "1");
            return Activator.CreateInstance(type);
        }

        static Type find(Guid clsid)
        {
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type type = find(assembly, clsid);
                if (type != null)
                    return type;
            }
            foreach (string file in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*.dll"))
            {
                try
                {
                    Type type = find(Assembly.LoadFrom(file), clsid);
                    if (type != null)
                        return type;
                }
                catch (BadImageFormatException) { }
            }
            return null;
        }

        static Type find(Assembly assembly, Guid clsid)
        {
            try
            {
                foreach (Type type in assembly.GetTypes())
                    if (type.IsClass && !type.IsAbstract && type.IsDefined(typeof(GuidAttribute), false) && type.GUID == clsid)
                        return type;
            }
            catch (ReflectionTypeLoadException) { }
            return null;
        }
    }
}
