using System;
using System.Windows;
using System.Windows.Controls;
using Welnovel.Panel.UI.Controls.TemplateSelectors;
using ExpanderBehavior = Welnovel.Panel.UI.Behaviors.ExpanderBehavior;

namespace Welnovel.Panel.UI.Controls
{
    /// <summary>
    /// Parameter Control Type
    /// </summary>    
    public enum ParameterType
    {
        /// <summary>
        /// Параметр PtState
        /// </summary>
        PtState,
        /// <summary>
        /// Параметр PtRegime
        /// </summary>
        PtRegime,
        /// <summary>
        /// Параметр PtConfig
        /// </summary>
        PtConfig
    }
}
