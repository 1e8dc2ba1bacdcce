/*
 * Wraps one chromatogram channel with a list of peak wrappers that WrappersFactory fills; Name
 * reads through Channel, so Channel must be set first.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Welnovel.Chromatogram.Model;

namespace Welnovel.Analytic31.Combine.Calculations
{
    public class ChannelWrapper1
    {
        readonly List<PeakWrapper1> _peaks = new List<PeakWrapper1>();
      
        public string Name { get { return Channel.Name; } }

        [Browsable(false)]
        public ICollection<PeakWrapper1> Peaks
        {
            get { return _peaks; }
        }

        internal Channel Channel { get; set; }
    }
}
