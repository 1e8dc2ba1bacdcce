/*
 * Holds four pressure-sensor offsets as single-precision floats and maps them, in index order 0 to
 * 3, onto the packet with identifier 0xEF. Serialize gives the wrapper a getter and a setter for
 * each slot. When the wrapper is a ReaderWrapper, the array is filled in place and Updated is
 * raised once, after all four values are set.
 */
namespace Welnovel.Panel.PM2
{
    using System;
    using Welnovel.Panel.Common.Helpers;
    using Welnovel.Panel.Common.ParamsModelPresenter;

    internal class IrgdCorrectionPacket : NotifyPropertyChanged, IPacket<byte>
    {
        #region Характеристики пакета

        private const Byte Id = 0xEF;

        #region Члены IPacket<byte>

        byte IPacket<byte>.Id
        {
            get { return Id; }
        }

        byte IPacket<byte>.MaxLength
        {
            get { return MaxLength; }
        }

        #endregion
        
        private static readonly Byte MaxLength = new Lazy<Byte>(() => new IrgdCorrectionPacket().Length()).Value;
        
        #endregion

        #region Данные

        public event EventHandler Updated;

        /// <summary>
        /// Fixed at four slots and never replaced, so code holding the array from
        /// PressureSensorOffsets sees the values set by a later read.
        /// </summary>
        private readonly Single[] _pressureSensorOffsets = new Single[4];
        
        public Single[] PressureSensorOffsets {
            get { return _pressureSensorOffsets; }
        }

        #endregion

        #region Члены IBinarySerializable

        public void Serialize(Wrapper wrapper)
        {
            for (int i = 0; i < _pressureSensorOffsets.Length; i++)
            {
                // A for-loop variable is one variable shared by every iteration. Without this
                // copy, a lambda that captured i and ran later would see a later index.
                int ti= i;
                wrapper.AsSingle(() => _pressureSensorOffsets[ti], f => _pressureSensorOffsets[ti] = f);
            }

            if (wrapper is ReaderWrapper)
            {
                RaiseUpdated();
            }
        }

        #endregion

        protected virtual void RaiseUpdated()
        {
            if (Updated != null)
            {
                Updated(this, EventArgs.Empty);
            }
        }
    }
}
