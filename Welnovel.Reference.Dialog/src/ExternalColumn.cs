/*
 * Marks the grid text columns that the dynamic-columns behavior creates and sorts.
 */
using System.Windows.Controls;

namespace Welnovel.Reference.Dialog
{
    public class ExternalColumn : DataGridTextColumn {}
}
