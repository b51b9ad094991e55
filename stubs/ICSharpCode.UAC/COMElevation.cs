// Stand-in for ICSharpCode.UAC's COMElevation, which starts a registered COM server elevated and
// returns its object. There is no COM here: the server classes are plain classes of the
// programs, so Start makes, in this process, the class whose [Guid] is the CLSID asked for,
// looked up in the loaded assemblies and in the assemblies beside the program. As COM does, it
// fails with REGDB_E_CLASSNOTREG when no class has that CLSID, and with E_NOINTERFACE when the
// class does not implement the interface whose [Guid] is the IID asked for. The server runs
// elevated: each call through the interface it hands back runs with GARRIVEL_ELEVATED=1, which
// the native stand-ins that refuse admin-only writes honour.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;

namespace ICSharpCode.UAC
{
    public static class COMElevation
    {
        private const int REGDB_E_CLASSNOTREG = unchecked((int)0x80040154);
        private const int E_NOINTERFACE = unchecked((int)0x80004002);

        public static object Start<T>(Guid clsid, Guid iid)
        {
            Type server = FindClass(clsid);
            if (server == null)
                throw new COMException("Class not registered: " + clsid.ToString("B"), REGDB_E_CLASSNOTREG);
            if (!server.GetInterfaces().Any(i => i.GUID == iid) || !typeof(T).IsAssignableFrom(server))
                throw new COMException("No such interface supported: " + iid.ToString("B"), E_NOINTERFACE);
            object instance = Activator.CreateInstance(server);
            return typeof(T).IsInterface ? new Elevated(typeof(T), instance).GetTransparentProxy() : instance;
        }

        /// <summary>
        /// The interface of an elevated server: its calls run elevated.
        /// </summary>
        private class Elevated : RealProxy
        {
            private readonly object server;

            public Elevated(Type type, object server) : base(type)
            {
                this.server = server;
            }

            public override IMessage Invoke(IMessage message)
            {
                IMethodCallMessage call = (IMethodCallMessage)message;
                string elevated = Environment.GetEnvironmentVariable("GARRIVEL_ELEVATED");
                Environment.SetEnvironmentVariable("GARRIVEL_ELEVATED", "1");
                try
                {
                    object[] args = call.Args;
                    object result = call.MethodBase.Invoke(server, args);
                    return new ReturnMessage(result, args, args.Length, call.LogicalCallContext, call);
                }
                catch (TargetInvocationException e)
                {
                    return new ReturnMessage(e.InnerException, call);
                }
                finally
                {
                    Environment.SetEnvironmentVariable("GARRIVEL_ELEVATED", elevated);
                }
            }
        }

        private static Type FindClass(Guid clsid)
        {
            Type found = AppDomain.CurrentDomain.GetAssemblies().Select(a => FindClass(a, clsid)).FirstOrDefault(t => t != null);
            if (found != null)
                return found;
            foreach (string file in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*.dll"))
            {
                try
                {
                    found = FindClass(Assembly.LoadFrom(file), clsid);
                }
                catch (Exception)
                {
                    continue;
                }
                if (found != null)
                    return found;
            }
            return null;
        }

        private static Type FindClass(Assembly assembly, Guid clsid)
        {
            Type[] types;
            try
            {
                types = assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                types = e.Types.Where(t => t != null).ToArray();
            }
            return types.FirstOrDefault(t => t.IsClass && !t.IsAbstract
                && t.IsDefined(typeof(GuidAttribute), false) && t.GUID == clsid);
        }
    }
}
