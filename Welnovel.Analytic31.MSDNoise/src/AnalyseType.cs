/*
 * Holds a mass and a time under a name. Name, Mass and Time each store the new value and then call
 * the inherited OnPropertyChanged with their own property name, while Id and IsReadOnly are plain
 * auto-properties that raise nothing.
 */
using Welnovel.Analytic31.CommonClasses;

namespace Welnovel.Analytic31.MSDNoise
{
    public class AnalyseType : BasePropertyChanged
    {
        private string _name;
        /// <summary>
        /// Browsable(false) hides Name from designers and property grids that honour the attribute.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                this.OnPropertyChanged("Name");
            }
        }

        private double _mass;
        public double Mass
        {
            get { return _mass; }
            set
            {
                _mass = value;
                this.OnPropertyChanged("Mass");
            }
        }

        private double _time;
        public double Time
        {
            get { return _time; }
            set
            {
                _time = value;
                this.OnPropertyChanged("Time");
            }
        }

        public int Id { get; set; }
        public bool IsReadOnly { get; set; }

        /// <summary>
        /// Copies only Mass and Time, and does so through their setters, so both still raise change
        /// notifications; this instance keeps its own Name, Id and IsReadOnly. A null argument
        /// throws.
        /// </summary>
        public void CopyFrom(AnalyseType analyseType)
        {
            this.Mass = analyseType.Mass;
            this.Time = analyseType.Time;
        }
    }
}
