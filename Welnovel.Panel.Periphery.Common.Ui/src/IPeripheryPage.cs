/*
 * Declares how a periphery page exposes its task manager.
 */
using System.Windows.Controls;

namespace Welnovel.Panel.Periphery.Common.Ui
{
    public interface IPeripheryPage
    {
        /// <summary>
        /// Task manager
        /// </summary>
        object TaskManager { get; }
    }
}
