using System.Windows;
using System.Windows.Controls;
using Welnovel.Chromatogram.Project;
using Welnovel.Panel.Session.Helpers;
using Welnovel.Panel.UI.Common.Helpers;
using Welnovel.Panel.UI.Properties;

namespace Welnovel.Panel.UI.Controls
{
    public partial class ModeMethodSelector : UserControl
    {
    }
}
