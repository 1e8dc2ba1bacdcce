/*
 * Serializable collection of Chromatogram items; all behaviour comes from IdItems.
 */
using System;
using System.Runtime.Serialization;

namespace Welnovel.Chromatogram.Model
{
    [DataContract, Serializable]
    public class Chromatograms : IdItems<Chromatogram>
    {
    }
}
