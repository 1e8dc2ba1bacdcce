/*
 * Holds the data for named fractions and for a reference line given by two points. Fraction sets
 * its name, TopX, Bp and BpGr once in the constructor. BeginX and EndX start as NaN until a caller
 * assigns them. BaseLine answers Y queries for any X from its two endpoints.
 */
namespace Fractions
{
    class Fraction
    {
        public string Name { get; }
        public double BeginX { get; set; }
        public double TopX { get; }
        public double EndX { get; set; }
        public double Bp { get; }
        public double BpGr { get; }
        public double RealEndX { get; set; }

        public Fraction(string name, double topX, double bp, double bpGr, double realEndX)
        {
            Name = name;
            TopX = topX;
            Bp = bp;
            BpGr = bpGr;
            RealEndX = realEndX;
            // NaN marks the bounds as not yet assigned, so any arithmetic on them gives NaN until
            // they are set.
            BeginX = double.NaN;
            EndX = double.NaN;
        }
    }

    class BaseLine
    {
        public double BeginX { get; set; }
        public double BeginY { get; set; }
        public double EndX { get; set; }
        public double EndY { get; set; }

        public BaseLine(double beginX, double beginY, double endX, double endY)
        {
            BeginX = beginX;
            BeginY = beginY;
            EndX = endX;
            EndY = endY;
        }

        public double GetY(double x)
        {
            // Passes both stored endpoints and the queried x to Line.X2Y, so a later change to any
            // endpoint changes the result.
            return Welnovel.Chromatogram.Model.Helpers.Line.X2Y(BeginX, BeginY, EndX, EndY, x);
        }

    }

}
