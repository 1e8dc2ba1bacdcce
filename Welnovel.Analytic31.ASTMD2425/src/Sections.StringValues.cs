/*
 * States of the GetASTMData line reader: outside any section, or inside one of the four section
 * kinds.
 */
using Welnovel.Controls.Common;

namespace Welnovel.Analytic31.ASTMD2425
{
    public enum Sections
    {
        [StringValue("None")]
        None,
        [StringValue("SF")]
        SF,
        [StringValue("TableK")]
        TableK,
        [StringValue("TableL")]
        TableL,
        [StringValue("Formulas")]
        Formulas
    }
}
