/*
 * Holds one chart point whose X, Y and optional Label are fixed at construction; its Weight can
 * still be changed later.
 */
namespace Welnovel.UI.Chart {
    public class LabeledPoint {
        public double X { get; private set; }
        public double Y { get; private set; }
        public string Label { get; private set; }

        public double Weight { get; set; }

        public LabeledPoint(double x, double y, string label = null) {
            X = x;
            Y = y;
            Label = label;
        }
    }
}
