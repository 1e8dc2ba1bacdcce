/*
 * Actions a project journal entry can record, from creation to error.
 */
namespace Welnovel.Analytic31.CommonClasses
{
    public enum ProjectJournalAction
    {
        None,
        Created,
        Removed,
        Changed,
        Start,
        Stop,
        Error
    }
}
