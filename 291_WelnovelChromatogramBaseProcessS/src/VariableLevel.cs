namespace Welnovel.Chromatogram.BaseProcessSettings
{
    /// <summary>
    /// Where a setting's value is stored, from one step up to the whole project.
    /// </summary>
    public enum VariableLevel
    {
        Process,
        Chromatogram,
        Project
    }
}
