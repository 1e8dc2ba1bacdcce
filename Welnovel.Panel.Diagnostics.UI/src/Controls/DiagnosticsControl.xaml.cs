using System.Windows;
using System.Windows.Controls;
using Welnovel.Analytic31.UserControls.ThirdPartyClasses;

namespace Welnovel.Panel.Diagnostics.UI.Controls
{
    /// <summary>
    /// Контрол для настроек <see cref="GlobalError.DiagnosticParams"/>.
    /// </summary>
    public partial class DiagnosticsControl : UserControl
    {
        public DiagnosticsControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Does nothing unless the DataContext is a GlobalError.
        /// </summary>
        private void OnDeleteParam(DiagnosticParam obj)
        {
            var error = DataContext as GlobalError;
            if (error == null)
            {
                return;
            }

            error.DiagnosticParams.Remove(obj);
        }

        /// <summary>
        /// Кнопка удаления в строке параметра диагностики.
        /// </summary>
        private void DeleteParamClick(object sender, RoutedEventArgs e)
        {
            var param = ((FrameworkElement)sender).DataContext as DiagnosticParam;
            if (param != null)
            {
                OnDeleteParam(param);
            }
        }

        #region Drag-Drop параметров диагностики

        /// <summary>
        /// Разрешить перетаскивание у элементов списка.
        /// </summary>
        private void CheckAllowDrag(object sender, DragDropListEventArgs e)
        {
            e.CanDo = true;
        }

        /// <summary>
        /// Разрешить сброс только для параметров диагностики.
        /// </summary>
        private void CheckAllowDrop(object sender, DragDropListEventArgs e)
        {
            // Only diagnostic parameters may be dropped, so no other object type enters the list.
            e.CanDo = e.DragItem is DiagnosticParam;
        }

        /// <summary>
        /// После окончания перетаскивания, элемент списка выбирается. Исключительно для возможности прокрутки списка на выбранный элемент.
        /// </summary>
        private void DropCompleted(object sender, DragDropListEventArgs e)
        {
            // Selecting the dropped item lets the list scroll to it.
            LbParams.SelectedItem = e.DragItem;
        }

        /// <summary>
        /// Обработка нажатия на одну из кнопок в меню добавления параметров диагностики.
        /// </summary>
        private void AddParamClick(object sender, RoutedEventArgs e)
        {
            var error = DataContext as GlobalError;
            if (error == null)
            {
                return;
            }

            // The menu items act as prototypes: their DataContext holds a sample parameter whose
            // type is instantiated.
            var menuItem = sender as MenuItem;
            if (menuItem == null)
            {
                return;
            }

            var param = menuItem.DataContext as DiagnosticParam;
            if (param == null)
            {
                return;
            }

            // A fresh instance is added rather than the sample itself, so repeated clicks never
            // add the same object twice. The type needs a public parameterless constructor.
            error.DiagnosticParams.Add(System.Activator.CreateInstance(param.GetType()) as DiagnosticParam);
        }

        #endregion
    }
}
