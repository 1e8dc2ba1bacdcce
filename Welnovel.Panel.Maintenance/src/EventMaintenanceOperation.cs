/*
 * Implements a counting maintenance operation: each RaiseEvent while active adds one to Current,
 * capped at Limit, and the operation is signaled when it is active and Current equals Limit. The
 * setters for IsActive, Limit and Current also pass "IsSignaled" to SetProperty, so listeners can
 * re-read the signal state. Reset puts Current back to zero.
 */
using System;
using System.Xml.Serialization;
using Welnovel.Panel.Common.Helpers;

namespace Welnovel.Panel.Maintenance
{
    [Serializable]
    public abstract class EventMaintenanceOperation : MaintenanceOperation
    {
        
        private bool _isActive;
        private int _current;
        private int _limit;

        public abstract string Units{get;}

        [XmlIgnore]
        public override bool IsSignaled
        {
            // Uses equality, so if Limit is lowered below Current (say Current 120, Limit 100)
            // this reports not signaled.
            get { return IsActive && Current == Limit; }
        }

        public bool IsActive
        {
            get { return _isActive; }
            set
            {
                SetProperty(ref _isActive, value,"IsActive", "IsSignaled"); 
            }
        }

        public override void Reset()
        {
            Current = 0;
        }

        public virtual int Limit
        {
            get { return _limit; }
            set { SetProperty(ref _limit, value, "Limit", "IsSignaled"); }
        }

        public virtual int Current
        {
            get { return _current; }
            set { SetProperty(ref _current, value, "Current", "IsSignaled"); }
        }

        public bool RaiseEvent()
        {
            if (!_isActive)
            {
                return false;
            }

            // Clamped: with Limit 100 and Current 100, Current stays 100 but the call still
            // returns true.
            Current = Math.Min(Current + 1, Limit);
            return true;
        }
    }
}
