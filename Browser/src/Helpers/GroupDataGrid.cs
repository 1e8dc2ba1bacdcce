using System.Windows.Controls;

namespace Browser.Helpers
{
    /// <summary>
    /// Таблица, показывающая заголовки групп своего представления; своя GroupStyle из XAML
    /// заменяет заголовок по умолчанию.
    /// </summary>
    public class GroupDataGrid : DataGrid
    {
        public GroupDataGrid()
        {
            Loaded += (sender, args) =>
            {
                if (GroupStyle.Count == 0)
                    GroupStyle.Add(System.Windows.Controls.GroupStyle.Default);
            };
        }
    }
}
