/*
 * Holds the outcome of a version check: the current Version, the new Version and a path, all fixed
 * by the constructor. Force is the only property settable afterwards.
 */
using System;

namespace Welnovel.Analytic31.CommonClasses
{
    public class CheckVersionResult
    {
        public CheckVersionResult(Version curVersion, Version newVersion, string path)
        {
            CurVersion = curVersion;
            NewVersion = newVersion;
            Path = path;
        }

        public Version CurVersion { get; private set; }

        public Version NewVersion { get; private set; }

        public string Path { get; private set; }

        public bool Force { get; set; }
    }
}
