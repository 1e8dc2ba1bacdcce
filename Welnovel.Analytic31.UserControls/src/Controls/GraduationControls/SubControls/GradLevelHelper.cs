using System.ComponentModel;

using System.Windows;
using System.Windows.Controls;

namespace Welnovel.Analytic31.UserControls.Controls.GraduationControls.SubControls
{
    /// <summary>
    /// Хранит номер градуировочного уровня для колонки с текущей площадью пика
    /// </summary>
    internal static class GradLevelHelper
    {
        #region свойство GradLevelProperty

        /// <summary>
        /// Идентификация свойства зависимости для отображения градуировочного уровня
        /// </summary>
        [Localizable(false)]
        public static readonly DependencyProperty GradLevelProperty =
            DependencyProperty.RegisterAttached("GradLevel", typeof(int), typeof(GradLevelHelper),
                                                new PropertyMetadata(0));

        /// <summary>
        /// Устанавливает значение градуировочного уровня
        /// </summary>
        public static void SetGradLevel(this DataGridColumn element, int value)
        {
            // Attached to a column so a template can tell which calibration level that column
            // shows; default is 0 when never set.
            element.SetValue(GradLevelProperty, value);
        }

        /// <summary>
        /// Возвращает текущее значение градуировочного уровня
        /// </summary>
        public static int GetGradLevel(this DataGridColumn element)
        {
            // The property is registered as int with default 0, so the cast holds for any column.
            return (int)element.GetValue(GradLevelProperty);
        }

        #endregion
    }
}
