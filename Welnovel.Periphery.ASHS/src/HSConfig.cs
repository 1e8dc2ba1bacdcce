/*
 * Adds thermostat position handling and a background action runner to the headspace settings. The
 * positions default to 1..ThermostatPositionsCount. Setting UseThermostatPositions passes the
 * value through MakePositionValid first. SetDefaultPositions changes the count and then rebuilds
 * both ThermostatPositions and UseThermostatPositions.
 */
#define _LOGGERENABLE_
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.CommonClasses.UI;
using Welnovel.Periphery.ASHS.Properties;
using Welnovel.PeripheryPlugin.Common;

namespace Welnovel.Periphery.ASHS
{
    public class HSConfig : BaseHSConfig
    {
        /// <summary>
        /// Created on the first call to AsyncExecute. Actions are handed to it as objects and run
        /// through Execute.
        /// </summary>
        private AsyncRuner _runer;
        private Int32[] _useThermostatPositions;
        private Int32 thermostatPositionsCount = 6;

        public HSConfig()
        {
            InitPositions();
        }

        private void InitPositions()
        {
            UseThermostatPositions = GetDefaultPositions();
            ThermostatPositions = GetDefaultPositions();
        }

        public void AsyncExecute(Action action)
        {
            if (_runer == null)
            {
                _runer = new AsyncRuner(Execute, false, 100);
            }
            _runer.AsyncExecute(action);
        }

        /// <summary>
        /// A null value does nothing. A value that is not an Action throws InvalidCastException.
        /// </summary>
        private void Execute(Object value)
        {
            var action = (Action) value;
            if (action != null) action();
        }

        [DataMember]
        public Int32[] UseThermostatPositions
        {
            get { return _useThermostatPositions;
            }
            set
            {
                SetProperty(ref _useThermostatPositions, MakePositionValid(value));
            }
        }

        /// <summary>
        /// A null array, or one longer than the count, becomes the default range. An empty array
        /// keeps a copy of the current selection. For example, with a count of 6, an array of 7
        /// entries becomes {1..6}. The values themselves are not range checked.
        /// </summary>
        private Int32[] MakePositionValid(Int32[] positions)
        {
            if (positions == null) return GetDefaultPositions();
            if (positions.Length > ThermostatPositionsCount) return GetDefaultPositions();
            if (positions.Length == 0) return _useThermostatPositions.ToArray();
            return positions;
        }

        public Int32 ThermostatPositionsCount
        {
            get { return thermostatPositionsCount; }
            set { SetProperty(ref thermostatPositionsCount, value); }
        }

        /// <summary>
        /// For example, a count of 6 gives {1,2,3,4,5,6}, and a count of zero or less gives an
        /// empty array.
        /// </summary>
        private Int32[] GetDefaultPositions()
        {
            var list = new List<Int32>();
            for (int a = 1; a <= ThermostatPositionsCount; a++)
            {
                list.Add(a);
            }
            return list.ToArray();
        }

        /// <summary>
        /// Counts of zero or less, and the current count, are ignored. Any other count resets both
        /// arrays, which discards the user's selection.
        /// </summary>
        public void SetDefaultPositions(Int32 positionCount)
        {
            if (positionCount <= 0 || positionCount == ThermostatPositionsCount) return;
            ThermostatPositionsCount = positionCount;
            InitPositions();
        }

        // Список всех существующих позиций термостата
        [DataMember]
        public Int32[] ThermostatPositions
        {
            get;
            private set;
        }
    }
}
