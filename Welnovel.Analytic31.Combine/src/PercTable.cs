/*
 * Holds one composition row per group. It stores numeric shares for paraffins, isoparaffins,
 * aromatics, naphthenes, olefins and oxygenates, along with NotIden and Total. Each share has a
 * matching Output string for display. Nothing links a number to its string, so whoever fills the
 * row must keep the pairs consistent.
 */
using System.Collections.Generic;

namespace Welnovel.Analytic31.Combine.Calculations {
    public class PercTable {
        public string Group { get; set;}

        public double Parafins { get; set;}
     	
        public double Isoparafins { get; set;}
     	
        public double Aromatic { get; set;}
     	
        public double Naftenes { get; set;}
     	
        public double Olefins { get; set;}
     	
        public double Oxygenates { get; set;}
     	
        public double NotIden { get; set;}

        public double Total { get; set; }

        /// <summary>
        /// OtherGroups has no Output counterpart on this class because each OtherGroupsPercTable
        /// carries its own OutputValue.
        /// </summary>
        public List<OtherGroupsPercTable> OtherGroups { get; set; }

        public string OutputParafins { get; set;}

        public string OutputIsoparafins { get; set;}

        public string OutputAromatic { get; set; }

        public string OutputNaftenes{ get; set;}

        public string OutputOlefins{ get; set;}

        public string OutputOxygenates{ get; set;}

        public string OutputNotIden{ get; set;}

        public string OutputTotal { get; set; }
    }
}
