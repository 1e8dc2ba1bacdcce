/*
 * Holds one process-wide MultiTask pool, which stays null until Initialize creates it.
 */
using System;

namespace Welnovel.Analytic31.WorkThreads
{
    public static class TaskManager
    {
        private static MultiTask _multiTask;
        public static MultiTask MultiTask
        {
            get { return _multiTask; }
        }

        public static void Initialize(int count)
        {
            // A second call throws, whatever count it passes.
            if (_multiTask != null) throw new Exception("Инициализировать потоки можно только один раз");
            _multiTask = new MultiTask(count);
        }
    }
}
