using System;

namespace Welnovel.Chromatogram.CdfConverter.Process.MSD
{
    /// <summary>
    /// Represents an infomation about 1D, 2D, 3D, .. dimension of data
    /// </summary>
    [Serializable]
    public class Dimension
    {
        /// <summary>
        /// Base (Parent) Dimension Collection
        /// </summary>
        internal DimensionCollection DimCol { get; set; }

        /// <summary>
        /// Dimension Name
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Dimension Length
        /// </summary>
        public int Length { get; set; }

        /// <summary>
        /// unlimited dimension value
        /// </summary>
        public bool IsUnlimited { get; set; }

        public int DimId { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="dimCol">Dimension Collection that includes an information of this Dimension</param>
        /// <param name="name">name of dimension</param>
        /// <param name="length">length of dimension</param>
        internal Dimension(DimensionCollection dimCol, string name, int length, int id = -1, bool isUnLim = false)
        {
            DimCol = dimCol;
            Name = name;
            Length = length;
            DimId = id;
            IsUnlimited = isUnLim;
        }

        internal Dimension(string name, int length, int id = -1, bool isUnLim = false)
        {
            DimCol = null;
            Name = name;
            Length = length;
            DimId = id;
            IsUnlimited = isUnLim;
        }

        /// <summary>
        /// Default chunk size: 1 for an unlimited dimension, otherwise the length itself, about
        /// half the length above NC_LEN_TOO_BIG, and NC_LEN_WAY_TOO_BIG past that. A length exactly
        /// equal to NC_LEN_TOO_BIG falls through to the last case.
        /// </summary>
        public int GetDefChunkValue()
        {
            if (IsUnlimited) return 1;
            if (Length < NetCDF4Helper.NC_LEN_TOO_BIG)
                return Length;
            if (Length > NetCDF4Helper.NC_LEN_TOO_BIG && Length <= NetCDF4Helper.NC_LEN_WAY_TOO_BIG)
                return Length / 2 + 1;
            return NetCDF4Helper.NC_LEN_WAY_TOO_BIG;
        }
    }
}
