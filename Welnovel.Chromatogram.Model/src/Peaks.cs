/*
 * Serializable data-contract collection of Peak items, adding nothing to IdItems.
 */
namespace Welnovel.Chromatogram.Model
{
    using System;
    using System.Runtime.Serialization;

    [Serializable]
    [DataContract]
    public class Peaks : IdItems<Peak>
    {
    }
}
