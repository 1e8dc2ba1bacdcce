namespace Welnovel.Analytic31.Calculation
{
    /// <summary>
    /// NoSettingsEditor marks calculations that show no settings editor at all.
    /// </summary>
    public enum SettingsType
    {
        /// <summary>
        /// Нормальный тип, как у лигандного расчета, дохлого...
        /// </summary>
        Default, 
        /// <summary>
        /// Тип, для которого нет редактора настроек.
        /// </summary>
        NoSettingsEditor,
        // The kinds the extensions' settings name (SettingsType of each BaseSettings).
        Base,
        Common,
        Calculation,
        Calibration,
        Chromatogram,
        GroupsWithoutChannels,
        ForProjectGroups,
        AnalysisWithCharacteristic,
        Additionally,
        Plainer,
        Int,
        /// <summary>
        /// Settings shown but not edited; saved without an editor (CalculationView.SaveNoEditorSettings).
        /// </summary>
        ReadOnly
    }
}
