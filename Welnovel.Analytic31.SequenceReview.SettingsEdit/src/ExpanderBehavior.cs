namespace Welnovel.Analytic31.SequenceReview.SettingsEdit
{
    /// <summary>
    /// Задает возможность одновременного раскрытия экспандеров.
    /// </summary>
    public enum ExpanderBehavior
    {
        /// <summary>
        /// Не действует.
        /// </summary>
        None = 0,
        /// <summary>
        /// Разрешить раскрытия только одного экспандера.
        /// </summary>
        OnlyOneExpanded = 1,
        /// <summary>
        /// Все экспандеры одновременно раскрыты.
        /// </summary>
        AllExpanded = 2
    }
}
