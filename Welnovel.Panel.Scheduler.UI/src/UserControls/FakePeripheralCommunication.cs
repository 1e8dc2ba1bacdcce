/*
 * Implements the peripheral interfaces with fixed results and no effects. The channel reports
 * itself disconnected and drops any data sent to it. The storage returns empty values and keeps
 * nothing. The master reports one inlet and one start channel, refuses to start analysis and
 * returns zero for stages and times. The communication object just holds a channel and a master,
 * which are set from inside this assembly.
 */
using System;
using System.Collections.Generic;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Peripheral.Common;
using Welnovel.Panel.Scheduler.Model;

namespace Welnovel.Panel.Scheduler.UI.UserControls
{
    class FakePeripheralChannel : IPeripheralChannel
    {
        public void SendData(byte[] data)
        {
        }

        public bool IsConnected { get { return false; } }
        public string Name { get { return null; } }

        public IPeripheralPlugin Owner
        {
            get;
            private set;
        }

        public void Reset()
        {
        }

        public event Action<byte[]> DataReceived;

        public event Action<ArraySegment<byte>> DataReceived1;

        public event Action<IPeripheralChannel, bool> ConnectedStateChanged;
    }

    class FakePeripheralStorage : IPeripheralStorage
    {
        public string this[string id]
        {
            get
            {
                // Every key reads as an empty string, and the setter discards what it is given.
                return string.Empty;
            }
            set
            {
            }
        }

        public event Action<IPeripheralStorage> Saving;

        public List<SerializableKeyValuePair<string, string>> Items
        {
            get
            {
                // A new empty list is built on each read, so items added to it are never kept.
                return new List<SerializableKeyValuePair<string, string>>();
            }
        }
    }

    class FakePeripheralMaster : IPeripheralMaster
    {
        /// <summary>
        /// One storage object per master, so Storage returns the same instance on every read.
        /// </summary>
        private readonly IPeripheralStorage _storage = new FakePeripheralStorage();

        public bool StartAnalysis(int startChannel, IPeripheralDevice device)
        {
            return false;
        }

        public void StopAnalysis(int startChannel)
        {
        }

        public int GetInletsCount()
        {
            return 1;
        }

        public bool GetIsGcConnected()
        {
            return false;
        }

        public int GetStartChannelsCount()
        {
            return 1;
        }

        public int GetStage(int startChannel)
        {
            return 0;
        }

        public double GetStageTime(int startChannel)
        {
            return 0;
        }

        public double GetAnalysisTime(int startChannel)
        {
            return 0;
        }

        public IPeripheralStorage Storage
        {
            get { return _storage; }
        }

        public IPeripheralSchedulerControl Scheduler
        {
            // No scheduler control is exposed, so callers must handle a null Scheduler.
            get { return null; }
        }

        public void SetSuperReady(int startChannel, int val)
        {
        }

        public int GetDeviceNumber(IPeripheralDevice device)
        {
            return 0;
        }
    }

    class FakePeripheralCommunication : IPeripheralCommunication
    {
        public IPeripheralChannel Channel { get; internal set; }

        public IPeripheralMaster Master { get; internal set; }
    }
}
