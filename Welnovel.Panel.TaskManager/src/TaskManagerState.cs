namespace Welnovel.Panel.TaskManager
{
    /// <summary>
    /// 任务管理器状态
    /// </summary>
    public enum TaskManagerState
    {
        None = 0, //无状态
        Working = 1, //正在工作
        Paused = 2, //暂停
        /// <summary>
        /// Finished is normal completion, unlike Stopped or Aborted.
        /// </summary>
        Finished = 3, //结束
        Stopped = 4, //强制停止
        Aborted = 5, //异常退出
    }
}
