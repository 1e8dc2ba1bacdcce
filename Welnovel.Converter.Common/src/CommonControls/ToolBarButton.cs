using System.Windows.Controls;

namespace Welnovel.Converter.Common.CommonControls
{
    /// <summary>
    /// Button of the dialog's tool bar.
    /// </summary>
    public class ToolBarButton : Button
    {
    }
}
