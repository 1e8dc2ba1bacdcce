using System;
using System.Collections.Generic;
using System.Linq;

namespace Welnovel.Chromatogram.CdfConverter.Process.MSD
{
    /// <summary>
    /// Contains parameters that compresses data
    /// </summary>
    /// <remarks>Allowed only a one method of compression!</remarks>
    [Serializable]
    public class InternalVarParams
    {
        /// <summary>
        /// Contains from dimension collection list
        /// </summary>
        private List<Dimension> Dims { get; set; }

        /// <summary>
        /// Is data that chunks
        /// </summary>
        internal bool IsChunked { get; set; }

        /// <summary>
        /// Is this variable isnot filled a default value
        /// </summary>
        internal bool IsNoFilled { get; set; }

        /// <summary>
        /// Is data deflate
        /// </summary>
        private bool _isDeflate = false;
        internal bool IsDeflate { get { return _isDeflate; } set { _isDeflate = value; } }

        /// <summary>
        /// Is data shuffle
        /// </summary>
        internal bool IsShuffle { get; set; }

        private bool _isCheckSum = false;
        /// <summary>
        /// Is data check sum
        /// </summary>
        internal bool IsCheckSum { get { return _isCheckSum; } set { _isCheckSum = value; } }

        private int[] _chunkSizes;
        /// <summary>
        /// chunk sizes of corredsponding a dims
        /// </summary>
        public int[] ChunkSizes
        {
            get { return _chunkSizes; }
            // Missing trailing entries are filled with each dimension's default chunk value.
            // Setting this before Dims is assigned would throw, so the constructor sets Dims
            // first.
            internal set
            {
                _chunkSizes = new int[Dims.Count];
                value.CopyTo(_chunkSizes, 0);
                if (value.Length >= Dims.Count) return;
                for (int i = value.Length; i < _chunkSizes.Length; i++)
                    _chunkSizes[i] = Dims[i].GetDefChunkValue();
            }
        }

        private int _deflateLevel = 0;

        public int DeflateLevel
        {
            get { return _deflateLevel; }
            // The level is clamped to the range 1 to 9, e.g. 0 becomes 1 and 12 becomes 9.
            internal set
            {
                if (value < 1) _deflateLevel = 1;
                else
                {
                    if (value > 9) _deflateLevel = 9;
                    else _deflateLevel = value;
                }
            }
        }

        public InternalVarParams(List<Dimension> dims, bool isChunked, int[] chunkSizes, bool isNoFill, bool isDeflate, bool isShuffle,
            int deflateLevel, bool isCheckSum)
        {
            this.Dims = dims;
            IsChunked = isChunked;
            ChunkSizes = chunkSizes;
            IsNoFilled = isNoFill;
            IsDeflate = isDeflate;
            IsShuffle = isShuffle;
            DeflateLevel = deflateLevel;
            IsCheckSum = isCheckSum;
        }
    }
}
