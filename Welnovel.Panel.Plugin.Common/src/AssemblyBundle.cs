/*
 * Pairs a loaded assembly with its public non-interface, non-abstract types, which are collected
 * once in the constructor so that later scans reuse them.
 */
using System;
using System.Linq;
using System.Reflection;

namespace Welnovel.Panel.Plugin.Common
{
    public class AssemblyBundle
    {
        public AssemblyBundle(Assembly assembly)
        {
            Assembly = assembly;
            Types = assembly.GetExportedTypes().Where(t => !t.IsInterface && !t.IsAbstract).ToArray();
        }

        public Assembly Assembly { get; private set; }
        public Type[] Types { get; private set; }
    }
}
