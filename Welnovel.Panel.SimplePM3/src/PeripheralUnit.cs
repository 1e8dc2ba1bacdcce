/*
 * Presents a Param as an IPeripheralUnit. The constructor stores the Param for DataParam,
 * DeviceName is a plain settable field, and ReadData and WriteData throw NotImplementedException.
 */
using System;
using Welnovel.Panel.Common;

namespace Welnovel.Panel.SimplePM3
{
    class PeripheralUnit : IPeripheralUnit
    {
        private readonly Param _dataParam;

        public PeripheralUnit(Param dataParam)
        {
            _dataParam = dataParam;
        }

        public Param DataParam
        {
            get { return _dataParam; }
        }

        public byte[] ReadData()
        {
            throw new NotImplementedException();
        }

        public void WriteData(byte[] data)
        {
            throw new NotImplementedException();
        }

        private string _deviceName;

        public string DeviceName
        {
            get { return _deviceName; }
            set { _deviceName = value; }
        }

        /// <summary>
        /// Nothing in this class assigns _startChannel, so StartChannel returns 0.
        /// </summary>
        private int _startChannel;

        public int StartChannel
        {
            get { return _startChannel; }
        }

        public event Action<IPeripheralUnit, byte[]> DataReceived;
    }
}
