/*
 * Holds the chart's input: a sample grid with its row and column counts, plus three Axis3D labels,
 * each a name and the value range printed along that axis.
 */
namespace Welnovel.UI.Chart3D.Model
{
    public class Data3D
    {
        public Data3D(int rowCount, int columnCount, float[,] samples)
        {
            this.RowCount = rowCount;
            this.ColumnCount = columnCount;
            this.Samples = samples;
        }

        public int RowCount { get; private set; }
        public int ColumnCount { get; private set; }

        public Axis3D AxisRow { get; set; }
        public Axis3D AxisCol { get; set; }
        public Axis3D AxisResponse { get; set; }
        /// <summary>
        /// Indexed [row, column]; the chart reads it across RowCount rows and ColumnCount columns.
        /// </summary>
        public float[,] Samples { get; private set; }
    }

    public class Axis3D
    {
        public Axis3D(string name, double min, double max)
        {
            this.Name = name;
            this.Min = min;
            this.Max = max;
        }

        public string Name { get; private set; }
        public double Min { get; private set; }
        public double Max { get; private set; }
    }
}
