namespace Welnovel.Analytic31.Combine.Base
{
    /// <summary>
    /// Тип заметки расчета; имя значения - группа экстры с заметкой.
    /// </summary>
    public enum NoteType
    {
        Note,
        Info,
        Information,
        Warning,
        Caution,
        Error,
        ErrorWithoutCalculation,
        Calculation,
        Org
    }
}
