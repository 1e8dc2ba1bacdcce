using System.Collections.Generic;
using System.Windows;

namespace Welnovel.Panel.Peripheral.Common.UI
{
    /// <summary>
    /// Tabova stranka vasi otevrene konfigurace, kterou necha
    /// vykreslit plugin. 
    /// </summary>
    public interface ITabControl
    {
        string TabName { get; }

        /// <summary>
        /// Podminka pro viditelnost.
        /// </summary>
        VisibilityType VisibilityType { get; }

        /// <summary>
        /// Prikazy stranky.
        /// </summary>
        IEnumerable<IPluginCommand> Commands { get; }
        /// <summary>
        /// State of the page's checked flag.
        /// </summary>
        bool IsChecked { get; }

        /// <summary>
        /// Viditelnost stranky.
        /// </summary>
        Visibility Visibility { get; }
    }

    /// <summary>
    /// Values are explicit, so existing numbers must not be reordered.
    /// </summary>
    public enum VisibilityType
    {
        Always = 0,
        OnlyInAdminMode = 1
    }
}
