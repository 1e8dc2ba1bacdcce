namespace Welnovel.Analytic3.ProcessCommand
{
    /// <summary>
    ///     命令类
    /// </summary>
    public static class Commands
    {
        /// <summary>
        ///     请求停止计算
        /// </summary>
        public const string StopPlanner = "StopPlanner";
    }
}
