/*
 * Immutable payload for an IProjectProvider's Opened event: the original and provider strings, the
 * storage type, an extra parameter and the IsSame flag, all set by the single constructor.
 * ProjectOpenedEventManager forwards instances unchanged to weak listeners.
 */
using System;

namespace Welnovel.Analytic31.CommonClasses
{
    public class ProjectOpenedEventArgs : EventArgs
    {
        public ProjectOpenedEventArgs(string originalString, string projectProviderString, ProjectStorageType projectType, object param, bool isSame)
        {
            OriginalString = originalString;
            ProjectProviderString = projectProviderString;
            ProjectStorageType = projectType;
            Param = param;
            IsSame = isSame;
        }

        public bool IsSame { get; private set; }
        public string OriginalString { get; private set; }

        public string ProjectProviderString { get; private set; }

        public ProjectStorageType ProjectStorageType { get; private set; }

        public object Param { get; private set; }
    }
}
