/*
 * Builds and reads the command packet (id 0x40). It holds a one-byte Command followed by a payload
 * whose contents and size GetCommandData picks from that command. Before serializing, callers set
 * Command and whichever input that command uses: StartChannel, PeripheryStartChannel, Valves or
 * CommandData. MaxLength is recomputed from the current state on each call, so it changes with the
 * command. Reading through a ReaderWrapper restores Command and then raises Updated.
 */
using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Linq;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.ParamsModelPresenter;
using Welnovel.Panel.PM2.Helpers;

namespace Welnovel.Panel.PM2
{
    internal class CommandPacket : NotifyPropertyChanged, IPacket<byte>,INotifyPropertyChanged,IBinarySerializable
    {
        private const byte Id = 0x40;

        void IBinarySerializable.Serialize(Wrapper wrapper)
        {
            // Command goes first so that, when reading, GetCommandData below already sees the
            // command just read and picks the matching payload size.
            wrapper.AsByte(() => Command, command => Command = command);

            var data = GetCommandData();
            // The setter ignores incoming bytes, so a read consumes the payload but keeps only
            // Command.
            wrapper.AsBytes(data.Length, () => data, bytes => {});

            if (wrapper is ReaderWrapper) Updated.RaiseUpdated(this);
        }

        byte IPacket<byte>.Id
        {
            get { return Id; }
        }

        private Command _command;
        public Command Command
        {
            get { return _command; }
            set { SetProperty(ref _command, value); }
        }

        public int StartChannel { get; set; }
        public byte PeripheryStartChannel { get; set; }

        /// <summary>
        /// Three valve bytes, all 0xff by default, sent unchanged for ValveSwitch.
        /// </summary>
        private byte[] _valves = new byte[] { 0xff, 0xff, 0xff };

        byte IPacket<byte>.MaxLength
        {
            get { return this.Length(); }
        }

        public byte[] Valves
        {
            get { return _valves; }
            set { SetProperty(ref _valves, value); }
        }

        /// <summary>
        /// Maps Command to its payload. None and the listed no-argument commands get an empty
        /// array. StopAnalysis, StartAnalysis, StopSequence and Ignition get a single byte. SetTime
        /// gets the current date bytes plus a zero byte, and ValveSwitch gets Valves. GetData,
        /// Activation, StartStop, PacketRequest and raw values 205 and 206 get CommandData.
        /// </summary>
        private byte[] GetCommandData()
        {
            var data = new byte[0];
            switch (Command)
            {
                case Command.None:
                    return data;
                case Command.StopAnalysis:
                    // The byte carries StartChannel minus one, e.g. StartChannel 3 sends 2.
                    return new[] { (byte)(StartChannel - 1) };
                case Command.StopSequence:
                    return new[] { PeripheryStartChannel };
                case Command.Ignition:
                    return new byte[] { 1 };
                case Command.SetTime:
                    return IbmDateHelper.GetDateBytes(DateTime.Now).Concat(new byte[] { 0 }).ToArray();
                case Command.StartAnalysis:
                    return new[] { (byte)(StartChannel - 1) };
                case Command.ValveSwitch:
                    return Valves;
                case Command.GetData:
                // CommandData must be set for these commands, since Serialize reads its Length.
                case Command.Activation: 
                case Command.StartStop: 
                case Command.PacketRequest: 
                    return CommandData;
                case Command.ResetAmplifiers:
                    // ResetAmplifiers has no payload mapping here, so serializing it throws.
                    throw new ArgumentOutOfRangeException();
                case Command.DefaultIgnition: 
                case Command.WriteCoeffs: 
                case Command.ResetChannels: 
                case Command.EraseFlash: 
                case Command.SaveConfig: 
                case Command.EraseEerom: 
                case Command.FormatFlash: 
                case Command.ReadFlash: 
                case Command.StopFlashReading: 
                case Command.FlashDeleteFile: 
                case Command.FindGasCoeff: 
                case Command.MatchParameters:
                case Command.Disconnect: 
                case Command.SaveTemperatures: 
                case Command.Reboot:
                    return data;
                default:
                    // Values 205 and 206 have no enum name here but still carry CommandData; any
                    // other unknown value throws.
                    if ((int)Command == 205 || (int)Command == 206) return CommandData;
                    throw new ArgumentOutOfRangeException();
            }
        }

        private byte[] _commandData;
        public byte[] CommandData
        {
            get { return _commandData; }
            set { SetProperty(ref _commandData, value); }
        }

        public event System.EventHandler Updated;
    }
}
