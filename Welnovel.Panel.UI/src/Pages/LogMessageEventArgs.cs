namespace Welnovel.Panel.UI.Pages
{
    using System;

    using Panel.Common;

    /// <summary>
    /// Аргументы события добавления сообщения в журнал
    /// </summary>
    class LogMessageEventArgs : EventArgs
    {
        /// <summary>
        /// Сообщение
        /// </summary>
        public LogMessage LogMessage { get; set; }
    }
}
