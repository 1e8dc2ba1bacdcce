/*
 * Code-behind for a control that exposes an apply command, an action for switching to the signals
 * tab, and two events. FilterAction has no storage of its own: its subscriptions go straight to
 * the inner FilterControl. MethodApplyed is raised through a protected virtual method that derived
 * classes can override.
 */
namespace Welnovel.Panel.UI.Pages
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using Welnovel.Panel.UI.Controls;

    /// <summary>
    /// Класс внешнего контрола страницы "Методы"
    /// </summary>
    public partial class ModePageExternalControl
    {
        #region Static Fields

        /// <summary>
        /// Идентификатор свойства ApplyCommand
        /// </summary>
        public static readonly DependencyProperty ApplyCommandProperty =
            DependencyProperty.Register("ApplyCommand", typeof(ICommand), typeof(ModePageExternalControl), new PropertyMetadata(null));

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Конструктор класса
        /// </summary>
        public ModePageExternalControl()
        {
            this.InitializeComponent();
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// Свойство Применения выбранного метода
        /// </summary>
        public ICommand ApplyCommand
        {
            // Reads through the dependency property, so a value set by data binding is returned as
            // well; it is null until something is assigned.
            get { return (ICommand)GetValue(ApplyCommandProperty); }
            set { SetValue(ApplyCommandProperty, value); }
        }

        /// <summary>
        /// Action для активации вкладки Сигналы
        /// </summary>
        public Action ActivateSignalsTab { get; set; }

        #endregion

        #region Public Events

        /// <summary>
        /// Обработчик события "FilterAction" для фильтра
        /// </summary>
        public event Action<DeviceElement> FilterAction
        {
            add
            {
                // Handlers are attached to FilterControl itself, so unsubscribing must pass the
                // same delegate instance.
                this.FilterControl.FilterAction += value;
            }

            remove
            {
                this.FilterControl.FilterAction -= value;
            }
        }

        public event EventHandler MethodApplyed;

        #endregion

        #region Methods

        protected virtual void RaiseMethodApplyed()
        {
            // Copying the delegate first means a handler removed after the null check cannot cause
            // a null call.
            EventHandler handler = MethodApplyed;
            if (handler != null) handler(this, EventArgs.Empty);
        }
        #endregion
    }
}
