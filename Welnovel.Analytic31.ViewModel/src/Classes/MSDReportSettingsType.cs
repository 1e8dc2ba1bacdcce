/*
 * Chooses whether report candidate lists are cut by count or by probability.
 */
namespace Welnovel.Analytic31.ViewModel.Classes
{
    public enum MSDReportSettingsType
    {
        MaxCandidates,
        MinProbability
    }
}
