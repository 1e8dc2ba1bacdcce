using Welnovel.Panel.UI.ExtControls.Common.ProgGraph;

namespace Welnovel.Panel.UI.ExtControls.Common
{
    /// <summary>
    /// Exposes a single method that returns a GraphBase instance.
    /// </summary>
    public interface IExtEditGraphicSupport
    {
        GraphBase GetGraphicControl();
    }
}
