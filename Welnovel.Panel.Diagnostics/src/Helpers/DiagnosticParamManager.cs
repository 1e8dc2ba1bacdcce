/*
 * Builds one instance of each concrete DiagnosticParam subclass found in the same assembly,
 * including indirect ones such as AnalysisNotRunningParam. It does this once, at type
 * initialization, and exposes them as a shared array.
 */
using System;
using System.Linq;
using System.Reflection;

namespace Welnovel.Panel.Diagnostics.Helpers
{
    public static class DiagnosticParamManager
    {
        private static readonly DiagnosticParam[] _params;

        static DiagnosticParamManager()
        {
            // Each type needs a public parameterless constructor; a failure here surfaces as a
            // TypeInitializationException on first access.
            _params = Assembly.GetAssembly( typeof ( DiagnosticParam ) )
                              .GetTypes( )
                              .Where( t => t.IsSubclassOf( typeof ( DiagnosticParam ) ) && !t.IsAbstract )
                              .Select( Activator.CreateInstance )
                              .OfType< DiagnosticParam >( )
                              .ToArray( );
        }

        public static DiagnosticParam[] Params { get { return _params; } }
    }
}
