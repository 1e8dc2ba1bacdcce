using System;
using System.Windows;
using System.Windows.Controls;
using Welnovel.Analytic31.CommonClasses.UI;

namespace Welnovel.Analytic31.CommonClasses.UI
{
    /// <summary>
    /// Delegate for work passed to an asynchronous runner with a single argument.
    /// </summary>
    public delegate void AsyncRunerDelegate(object value);
    /// <summary>
    /// Интерфейс между визуальной реализацией и аналитическим функционалом.
    /// </summary>
    public interface IAnalytic31ViewGui : IAnalytic31View, IView, IProjectViewer
    {
        ConnectionWrapper ActiveConnection { get; }

        /// <summary>
        /// Продолжить загрузку проекта асинхронно.
        /// </summary>
        /// <param name="action">Делегат для продолжения загрузки.</param>
        /// <param name="inGui">Выполнять в GUI.</param>
        void ContinueAfterLoad(Action action, bool inGui = true);
        /// <summary>
        /// Наполнить меню элементами.
        /// </summary>
        /// <param name="items">Элементы меню.</param>
        void FillMenu(params UIElement[] items);
        /// <summary>
        /// Навигация по меткам.
        /// </summary>
        Navigation Navigation { get; }

        /// <summary>
        /// Project viewers used for graduation data, separate from the main ProjectViewer.
        /// </summary>
        IAnalytic31ProjectViewer GraduationProjectViewer { get; }
        IAnalytic31ProjectViewer GraduationProjectViewerEx { get; }
        /// <summary>
        /// Replaces the calc and report commands with the given ones.
        /// </summary>
        void OverrideCommands(IAnalytic31Command calc, IAnalytic31Command report);
    }

    /// <summary>
    /// Split out so code that needs only the main viewer can depend on this alone.
    /// </summary>
    public interface IProjectViewer
    {
        IAnalytic31ProjectViewer ProjectViewer { get; }
    }
}
