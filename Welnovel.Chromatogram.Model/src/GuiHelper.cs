/*
 * Runs a delegate on the GUI thread through the shared Dispatcher, either queued or waited for.
 * When no dispatcher has been set, the delegate runs at once on the calling thread.
 */
using System;
using System.Windows.Threading;

namespace Welnovel.Chromatogram.Model
{
    /// <summary>Помощник для работы в GUI-потоке</summary>
    public static class GuiHelper
    {
        /// <summary>Диспетчер</summary>
        public static Dispatcher Dispatcher { get; set; }

        /// <summary>Выполнить асинхронно в GUI-потоке</summary>
        public static void BeginInvokeInGui(Action procedure)
        { 
            // Dispatcher is read once into a local, so a concurrent reset of the property cannot
            // change the branch taken.
            var dispatcher = Dispatcher;
            if (dispatcher == null) procedure();
            else dispatcher.BeginInvoke(procedure);            
        }

        /// <summary>Выполнить синхронно в GUI-потоке</summary>
        public static void InvokeInGui(Action procedure)
        {
            var dispatcher = Dispatcher;
            if (dispatcher == null) procedure();
            else dispatcher.Invoke((Delegate)procedure);
        }
    }
}
