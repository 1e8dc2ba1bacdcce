/*
 * Contracts between a host control and the disposable content it shows, which reports completion
 * through Exited.
 */
using System;
using System.Windows;

namespace Welnovel.Panel.UI.Common
{
    public interface IHostControl { IHostedContent HostedContent { get; set; } Visibility Visibility { get; set; } }

    public interface IHostedContent : IDisposable
    {
        event Action Exited;
    }
}
