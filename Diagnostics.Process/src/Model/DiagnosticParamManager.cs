/*
 * At type initialization, builds one instance of each non-abstract DiagnosticParam subclass in its
 * assembly, using parameterless constructors. Params returns that same shared array on every call.
 */
using System;
using System.Linq;
using System.Reflection;

namespace Diagnostics.Process.Model
{
    public static class DiagnosticParamManager
    {
        static readonly DiagnosticParam[] _params;

        static DiagnosticParamManager()
        {
            _params =
                Assembly.GetAssembly(typeof(DiagnosticParam)).GetTypes()
                    .Where(t => t.IsSubclassOf(typeof(DiagnosticParam)) && !t.IsAbstract)
                    .Select(Activator.CreateInstance)
                    .OfType<DiagnosticParam>().ToArray();
        }

        public static DiagnosticParam[] Params
        {
            get { return _params; }
        }
    }
}
