/*
 * Empty TextBlock subclass, used as the result type of the row-header converter.
 */
using System.Windows.Controls;

namespace Welnovel.Analytic31.UserControls.Classes
{
    public class AdvancedTextBlock : TextBlock
    {
    }
}
