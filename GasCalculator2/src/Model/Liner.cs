/*
 * Holds a liner's name and volume as a serializable item that raises change notifications;
 * VaporVolumeCalculator copies Volume into LinerVolume when a liner is assigned.
 */
using System;
using GasCalculator2.Helpers;
using Welnovel.Analytic31.CommonClasses;

namespace GasCalculator2.Model
{
    [Serializable]
    public class Liner : BasePropertyChanged
    {
        private string _name;
        private double _volume;

        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                OnPropertyChanged("Name");
            }
        }

        /// <summary>
        /// Read only when the liner is assigned, so later changes here do not update the
        /// calculator's LinerVolume.
        /// </summary>
        public double Volume
        {
            get { return _volume; }
            set
            {
                _volume = value;
                OnPropertyChanged("Volume");
            }
        }
    }
}
