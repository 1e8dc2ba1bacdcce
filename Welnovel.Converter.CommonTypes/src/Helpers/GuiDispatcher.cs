namespace Welnovel.Converter.CommonTypes.Helpers
{
    using System;
    using System.Windows;
    using System.Windows.Threading;

    /// <summary>
    /// Holds one Dispatcher used to marshal calls onto the GUI thread.
    /// </summary>
    public static class GuiDispatcher
    {
        #region Static, private fields

        private static Dispatcher dispatcher;

        #endregion

        #region Static, public properties

        /// <summary>
        ///     <para>
        ///         Gets a reference to the dispatcher.
        ///     </para>
        /// </summary>
        public static Dispatcher Dispatcher
        {
            get
            {
                // Chosen lazily on first use. It is the application's dispatcher when a WPF
                // Application exists. Otherwise it is the dispatcher of whichever thread reads
                // this first, which then stays cached.
                return dispatcher ?? (dispatcher = Application.Current == null
                                                       ? Dispatcher.CurrentDispatcher
                                                       : Application.Current.Dispatcher);
            }

            // The setter replaces the cached dispatcher, for example in tests. Setting it to null
            // makes the next read pick one again.
            set { dispatcher = value; }
        }

        #endregion

        #region Static, public methods

        /// <summary>
        ///     <para>
        ///         Invokes a method on the GUI thread.
        ///     </para>
        /// </summary>
        /// <param name="method">
        ///     Reference to the method that gets invoked.
        /// </param>
        /// <param name="priority">
        ///     The priority to process the method on the GUI thread.
        /// </param>
        public static void Invoke(Delegate method, DispatcherPriority priority = DispatcherPriority.Normal)
        {
            // Blocks until the method has run on the dispatcher thread.
            Dispatcher.Invoke(method, priority);
        }

        /// <summary>
        ///     <para>
        ///         Starts an asynchronous invoke of a method on the GUI thread.
        ///     </para>
        /// </summary>
        /// <param name="method">
        ///     Reference to the method that gets invoked.
        /// </param>
        /// <param name="priority">
        ///     The priority to process the method on the GUI thread.
        /// </param>
        public static void BeginInvoke(Delegate method, DispatcherPriority priority = DispatcherPriority.Normal)
        {
            // Queues the method and returns without waiting for it to run. Exceptions from the
            // method surface on the dispatcher thread.
            Dispatcher.BeginInvoke(method, priority);
        }

        #endregion
    }
}
