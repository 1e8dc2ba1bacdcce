/*
 * Picks a storage scope: Global, Project or GlobalView.
 */
namespace Welnovel.Analytic31.CommonClasses
{
    public enum StorageLocations
    {
        Global,
        Project,
        GlobalView
    }
}
