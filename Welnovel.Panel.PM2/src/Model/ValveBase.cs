/*
 * Base for valve devices that keeps a step program and launch settings. Subclasses supply the
 * packets, the flat parameter list and disposal, and use the protected helpers to convert between
 * Program and a packet's step array.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Remoting;
using Welnovel.Converter.Logger;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.ParamsModelPresenter;

namespace Welnovel.Panel.PM2.Model
{
    abstract class ValveBase : NotifyPropertyChanged, IDevice<byte>
    {
        /// <summary>
        /// Starts with four zeros, the same length GetProgramForPacket pads to.
        /// </summary>
        private List<double> _program = new List<double>(new double[4]);

        [AssignedParameter]
        public List<double> Program
        {
            get { return _program; }
            set { SetProperty(ref _program, value, "Program"); }
        }

        private List<double> CorrectProgram(List<double> source, int min, int max)
        {
            while (source.Count < min)
            {
                source.Add(0.0);
            }
            while (source.Count > max)
            {
                source.RemoveAt(source.Count - 1);
            }
            return source;
        }

        /// <summary>
        /// Pads a copy to at least four entries but never shortens it: {5, 10} gives {5, 10, 0, 0},
        /// while six entries stay six.
        /// </summary>
        protected double[] GetProgramForPacket()
        {
            var res = Program.ToList();
            while (res.Count < 4)
            {
                res.Add(0.0);
            }
            return res.ToArray();
        }

        protected void SetProgram(double[] program)
        {
            // Starting at -1 still keeps at least one entry while trailing zeros are dropped, so
            // {3, 0, 7, 0} becomes {3, 0, 7} and an all-zero array becomes {0}.
            var inx = -1;
            for (int i = 0; i < program.Length; i++)
            {
                if (Math.Abs(program[i]) > double.Epsilon)
                {
                    inx = i;
                }
            }
            Program = program.Take(Math.Max(inx + 1, 1)).ToList();
        }

        public abstract void Dispose();

        private bool _isPrelaunch;
        [AssignedParameter]
        public bool IsPrelaunch
        {
            get { return _isPrelaunch; }
            set { SetProperty(ref _isPrelaunch, value, "IsPrelaunch"); }
        }

        private int _startPosition;
        [AssignedParameter]
        public int StartPosition
        {
            get { return _startPosition; }
            set { SetProperty(ref _startPosition, value, "StartPosition"); }
        }

        private int _valvePositionSwitch;
        public int ValvePositionSwitch
        {
            get { return _valvePositionSwitch; }
            set { SetProperty(ref _valvePositionSwitch, value, "ValvePositionSwitch"); }
        }

        public int Number { get; protected set; }

        public abstract IEnumerable<IPacket<byte>> Packets { get; }

        public abstract FlatParams<byte> FlatParams { get; protected set; }
    }
}
