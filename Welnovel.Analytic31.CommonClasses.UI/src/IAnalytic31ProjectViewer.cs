using System;
using System.Collections.Generic;
using System.Windows.Controls;
using Welnovel.Analytic31.CommonClasses.UI;

namespace Welnovel.Analytic31.CommonClasses.UI
{
    /// <summary>
    /// Представление в стиле проводника.
    /// </summary>
    public interface IAnalytic31ProjectViewer : IAnalytic31ViewControl
    {
        /// <summary>
        /// Разрешает перехвадывать события клавиатуры и мыши. 
        /// </summary>
        bool Active { get; set; }

        /// <summary>
        /// Список выделенный объектов.
        /// </summary>
        List<IChromatogramInfo> SelectedItems { get; }

        /// <summary>
        /// Тип Репозиториев.
        /// </summary>
        ProjectViewerTemplate ProjectViewerTemplate { get; set; }

        /// <summary>Текущая выбранная хроматограмма.</summary>
        string CurrentChromatogram { get; set; }

        /// <summary>
        /// Выбранный проект.
        /// </summary>
        string SelectedProject { get; set; }

        /// <summary>
        /// Событие изменения выделения списка файлов.
        /// </summary>
        event Action<object> SelectedItemsChanged;

        /// <summary>
        /// Raised when the viewer asks the host to open the current selection.
        /// </summary>
        event Action NeedOpen;

        /// <summary>
        /// Selects the given chromatogram entries in the list and replaces the current selection.
        /// </summary>
        void SelectChromatograms(IEnumerable<string> chromatograms);

        /// <summary>
        /// Дает полное имя файла по информации.
        /// </summary>
        /// <param name="info">Информяация о файле.</param>
        /// <returns>Полный путь.</returns>
        string GetFileName(IChromatogramInfo info);

        /// <summary>
        /// Получить управляющий элемент.
        /// </summary>
        /// <returns>Грид из wpf.</returns>
        DataGrid GetDataGrid();
    }
}
