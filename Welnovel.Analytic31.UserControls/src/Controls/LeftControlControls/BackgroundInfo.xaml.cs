using Welnovel.Analytic31.CommonClasses;
using System.Windows;
using System.Windows.Controls;
#pragma warning disable 649
#pragma warning disable 168

namespace Welnovel.Analytic31.UserControls.Controls.LeftControlControls
{
    /// <summary>
    /// Взаимодействие с окном справочной информации.
    /// </summary>
    public partial class BackgroundInfo
    {
        #region Конструктор

        /// <summary>
        /// Конструктор по умолчанию.
        /// </summary>
        public BackgroundInfo()
        {
            InitializeComponent();
        }

        #endregion // Конструктор

        #region Свойства

        /// <summary>
        /// Свойство зависимости для информации об фоне.
        /// </summary>
        public static readonly DependencyProperty BackInfoProperty = DependencyProperty.Register("BackInfo", typeof(BackInfo), typeof(BackgroundInfo), new PropertyMetadata(null));

        /// <summary>
        /// Информация об фоне.
        /// </summary>
        public BackInfo BackInfo
        {
            // BackInfo raises its own change events for UpText and DownText, so the bindings
            // refresh without replacing this property.
            get { return (BackInfo)GetValue(BackInfoProperty); }
            set { SetValue(BackInfoProperty, value); }
        }

        #endregion // Свойства
    }
}
