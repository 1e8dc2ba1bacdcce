/*
 * Base for the checks that GlobalError polls on each tick. A subclass decides through GetIsError
 * whether its condition holds. The stored Bit and IsActive decide which bus bit it raises and
 * whether it is asked at all. Setters go through SetProperty, so every change is announced to
 * listeners.
 */
using System;
using System.Diagnostics;
using System.Xml.Serialization;
using Welnovel.Panel.Analysing;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Diagnostics.Helpers;

namespace Welnovel.Panel.Diagnostics
{
    /// <summary>
    /// XmlInclude names the concrete subclasses so that XML serialization of a collection typed as
    /// DiagnosticParam can write and read them; a new stored subclass needs its own entry here.
    /// </summary>
    [XmlInclude( typeof ( InstrumentConnectionParam ) )]
    [XmlInclude( typeof ( InstrumentNotReadyParam ) )]
    [XmlInclude( typeof ( AnalysisNotRunningParam ) )]
    [XmlInclude( typeof ( SchedulerStoppedParam ) )]
    [XmlInclude( typeof ( PanelNotRunningParam ) )]
    public abstract class DiagnosticParam : NotifyPropertyChanged, IDisposable
    {
        public abstract string Name { get; }
        public abstract string Id { get; }
        public abstract void Dispose();

        public abstract bool GetIsError( IInstrument instrument, IScheduler scheduler );

        #region Bit

        public const string BitPropertyName = "Bit";
        private Bit _bit;

        public Bit Bit
        {
            get { return _bit; }
            set
            {
                SetProperty( ref _bit, value, BitPropertyName );
            }
        }

        /// <summary>
        /// Returns 0 when there is no error, otherwise the bit as unsigned; Bit31 is negative as an
        /// int and becomes 0x80000000.
        /// </summary>
        public uint GetErrorCode( IInstrument instrument, IScheduler scheduler )
        {
            return !GetIsError( instrument, scheduler ) ? 0 : (uint)Bit;
        }

        #endregion

        #region IsError

        public const string IsErrorPropertyName = "IsError";
        private bool _isError;

        /// <summary>
        /// Not persisted; GlobalError recomputes it on every tick.
        /// </summary>
        [XmlIgnore]
        public bool IsError
        {
            get { return _isError; }
            set
            {
                SetProperty( ref _isError, value, IsErrorPropertyName );
            }
        }

        #endregion

        #region IsActive

        public const string IsActivePropertyName = "IsActive";
        /// <summary>
        /// New params start active; GlobalError reports an inactive param as no error without
        /// calling its GetIsError.
        /// </summary>
        private bool _isActive = true;

        public bool IsActive
        {
            get { return _isActive; }
            set
            {
                SetProperty( ref _isActive, value, IsActivePropertyName );
            }
        }

        #endregion

        [Conditional( "NETCORE") ]
        protected void SetCurrent( double? value = null, string state = null, string text = null)
        {
        }

        /// <summary>
        /// Elapsed minutes rounded to one decimal, e.g. 90 seconds gives 1.5.
        /// </summary>
        protected static double Minutes(Stopwatch stopwatch)
        {
            return Math.Round(stopwatch.Elapsed.TotalMinutes, 1);

        }
    }
}
