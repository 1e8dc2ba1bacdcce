using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Welnovel.Analytic31.CommonClasses.UI;
using Welnovel.Analytic31.UserControls.Properties;

namespace Welnovel.Analytic31.UserControls.SpecialControls.GLP
{
    /// <summary>
    /// Interaction logic for GLPUserLogMessageEdit.xaml
    /// </summary>
    public partial class GLPUserLogMessageEdit : UserControl
    {
        /// <summary>
        /// Минимальная длина комментария.
        /// </summary>
        private const int MinCommentLength = 10;

        public GLPUserLogMessageEdit()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Событие закрытия.
        /// </summary>
        public event Action<string> CloseAction;

        /// <summary>
        /// Вызов события закрытия.
        /// </summary>
        /// <param name="result">Результат действия.</param>
        private void OnCloseAction(string result)
        {
            // Copied first so a handler removed in between cannot cause a null call.
            var handler = CloseAction;
            if (handler != null)
            {
                handler(result);
            }
        }

        /// <summary>
        /// Закрыть, но не сохранять комментарий.
        /// </summary>
        /// <param name="sender">Кнопка, нажатие на которую вызвало событие.</param>
        /// <param name="e">Параметры события.</param>
        private void ButtonDontSaveClick(object sender, RoutedEventArgs e)
        {
            // A null result means close without saving the comment.
            OnCloseAction(null);
        }

        /// <summary>
        /// Сохранить комментарий.
        /// </summary>
        /// <param name="sender">Кнопка, нажатие на которую вызвало событие.</param>
        /// <param name="e">Параметры события.</param>
        private void ButtonSaveClick(object sender, RoutedEventArgs e)
        {
            var message = txtComment.Text ?? string.Empty;
            // A null text counts as empty; whitespace counts toward the 10 characters, so ten
            // spaces pass the check.
            if (message.Length < MinCommentLength)
            {
                // The parent is a Window only when the control sits directly in one; otherwise
                // null is passed as the owner.
                GuiUtils.ShowErrorMessageBox(VisualTreeHelper.GetParent(this) as Window,
                    string.Format(
                        Properties.Resources.GLPUserLogMessageEdit_ButtonSaveClick_Текст_сообщения_должен_содержать_минимум__0__символов,
                        MinCommentLength));
                // The dialog stays open and no close event is raised, so the user can fix the
                // text.
                return;
            }

            // Only a message of at least 10 characters reaches the listener.
            OnCloseAction(message);
        }

        /// <summary>
        /// Отмена изменений
        /// </summary>
        /// <param name="sender">Кнопка, нажатие на которую вызвало событие.</param>
        /// <param name="e">Параметры события.</param>
        private void ButtonCancelClick(object sender, RoutedEventArgs e)
        {
            // An empty string means cancel, kept distinct from the null that Don't save sends, so
            // listeners must compare with null and empty separately.
            OnCloseAction(string.Empty);
        }
    }
}
