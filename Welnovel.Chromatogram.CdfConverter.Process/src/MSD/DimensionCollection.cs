using System;
using System.Collections.Generic;

using Welnovel.Chromatogram.CdfConverter.Process.Helpers;

namespace Welnovel.Chromatogram.CdfConverter.Process.MSD
{
    [Serializable]
    public class DimensionCollection
    {
        /// <summary>
        /// String dimensions info
        /// </summary>
        public List<StringFinder> StringNumbers { get; set; }

        /// <summary>
        /// Stores dimensions info
        /// </summary>
        private readonly List<Dimension> _dimList = new List<Dimension>();

        /// <summary>
        /// Unlimited dimensions array
        /// </summary>
        public int[] NumsOfUnlimited
        {
            get
            {
                if (_dimList == null) return new int[0];
                var l = new List<int>();
                for (int i = 0; i < _dimList.Count; i++)
                    if (_dimList[i].IsUnlimited) l.Add(i);
                return l.ToArray();
            }
        }

        /// <summary>
        /// dims count
        /// </summary>
        public int Count { get { return _dimList.Count; } }

        /// <summary>
        /// Return
        /// </summary>
        /// <returns>Dimension or Null</returns>
        public Dimension this[int x]
        {
            get
            {
                // An index out of range returns null instead of throwing.
                return x >= 0 && x < _dimList.Count ? _dimList[x] : null;
            }
        }

        public DimensionCollection()
        {
            StringNumbers = new List<StringFinder>();
            _dimList = new List<Dimension>();
        }

        /// <summary>
        /// Add new 1D, 2D, 3D.. dimension
        /// </summary>
        public Dimension AddDimension(string name, int length, int id, bool isUnLim = false)
        {
            var newDim = new Dimension(this, name, length, id, isUnLim);
            _dimList.Add(newDim);
            return newDim;
        }

        public Dimension AddDimension(string name, int length, bool isUnLim = false)
        {
            var newDim = new Dimension(this, name, length, -1, isUnLim);
            _dimList.Add(newDim);
            return newDim;
        }

        /// <summary>
        /// Adds dimensions for storing strings with different lengths.
        /// </summary>
        public void AddStringDimensions(int[] lengths)
        {
            // Sorts the caller's array in place. Each string dimension is named after its length,
            // e.g. "_32_byte_string", and StringNumbers records its index together with that
            // length.
            Array.Sort(lengths);
            // The new dimensions are appended after the existing ones, so their indices start at
            // the current count.
            int dimLength = _dimList.Count;
            for (int i = 0; i < lengths.Length; i++)
            {
                _dimList.Add(new Dimension(this, string.Format("_{0}_byte_string", lengths[i]), lengths[i]));
                StringNumbers.Add(new StringFinder(dimLength + i, lengths[i]));  //get index of the DimCol array and the string length
            }
        }
    }
}
