/*
 * Tracks one time value per thermostat position so the position that frees up first can be picked.
 * Positions arrive as 1-based numbers and are stored 0-based in _transcode, while _thermoVial
 * holds each slot's time in the same order. SetTime and SetInfinityTime address a slot by its
 * 0-based position number, and GetTimeFree returns the smallest time together with that number.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welnovel.Analytic31.CommonClasses;

namespace Welnovel.Periphery.ASHS
{
    public class Thermostat
    {
        private readonly int[] _thermoVial;
        private readonly int[] _transcode;

        public Thermostat(IEnumerable<int> thermoPositions)
        {
            // For example, positions 3, 5 and 8 are stored as 2, 4 and 7.
            _transcode = thermoPositions.Select(a => a - 1).ToArray();
            _thermoVial = new int[_transcode.Length];
            for (int i = 0; i < _transcode.Length; i++)
            {
                // Slots start at MinValue, so an unused slot is always the smallest and is picked
                // first.
                _thermoVial[i] = Int32.MinValue;
            }
        }

        public int GetTimeFree(out int vialNumber)
        {
            int time = -1;
            vialNumber = -1;

            // With the strict comparison, ties keep the earlier slot. For times 40, 15, 15 at
            // positions 2, 4 and 7, the result is 15 with vialNumber 4. An empty thermostat
            // returns -1 for both values.
            for (int i = 0; i < _thermoVial.Length; i++)
            {
                if (vialNumber < 0)
                {
                    vialNumber = i;
                    time = _thermoVial[vialNumber];
                }
                else if (_thermoVial[vialNumber] > _thermoVial[i])
                {
                    vialNumber = i;
                    time = _thermoVial[vialNumber];
                }
            }
            if (vialNumber > -1)
                vialNumber = _transcode[vialNumber];
            return time;
        }

        private int GetOrdinalNumber(int vial)
        {
            for (int i = 0; i < _transcode.Length; i++)
            {
                if (_transcode[i] == vial)
                    return i;
            }
            // A position not in the list throws, and the message includes the stored positions as
            // hex bytes.
            throw new Exception(
                string.Format("Непонятная виала {0} {1}", vial, Utils.ToHex(_transcode.Select(a => (byte) a).ToArray())));
        }

        public void SetTime(int vial, int time)
        {
            _thermoVial[GetOrdinalNumber(vial)] = time;
        }

        public void SetInfinityTime(int vial)
        {
            // MaxValue marks a position that should never be chosen as free.
            _thermoVial[GetOrdinalNumber(vial)] = int.MaxValue;
        }

        public bool AllInfinity()
        {
            // This also returns true when there are no positions, because All is true on an empty
            // array.
            return _thermoVial.All(a => a == Int32.MaxValue);
        }
    }
}
