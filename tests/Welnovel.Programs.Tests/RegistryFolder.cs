using System;
using System.IO;

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Method, Inherited = false)]
    internal sealed class ModuleInitializerAttribute : Attribute
    {
    }
}

namespace Welnovel.Programs.Tests
{
    // Mono keeps the registry in files: before any test runs, this process gets a registry folder of its own, so
    // keys the tests write (the GLP folder) are seen by no other test process.
    internal static class RegistryFolder
    {
        public static readonly string Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "programs-registry-" + Guid.NewGuid().ToString("N"));

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Use()
        {
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path);
            AppDomain.CurrentDomain.ProcessExit += (sender, args) =>
            {
                if (Directory.Exists(Path))
                    Directory.Delete(Path, true);
            };
        }
    }
}
