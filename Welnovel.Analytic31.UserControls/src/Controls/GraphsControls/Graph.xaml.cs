namespace Welnovel.Analytic31.UserControls.Controls.GraphsControls
{
    public partial class Graph
    {
    }
}
