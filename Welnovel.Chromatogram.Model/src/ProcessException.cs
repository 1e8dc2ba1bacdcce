using System;

/// <summary>
/// 进程异常
/// </summary>
public class ProcessException : ApplicationException
{
    /// <summary>
    /// 操作
    /// </summary>
    public Action Action { get; private set; }

    /// <summary>
    /// 初始化新实例
    /// </summary>
    public ProcessException(string message, Action action = null)
        : base(message)
    {
        // Action may stay null; the constructor does not require a follow-up operation.
        Action = action;
    }
}
