/*
 * A queued vial with two timeouts, both measured against one stopwatch that starts at
 * construction. IsReady and Delay use Timeout, while IsReady1 and Delay1 use InWorkTimeout.
 * Setting Sw to null makes both ready flags false and both delays NaN. HSAnalysePreparer relies on
 * this to mark a vial as already released.
 */
using System;
using System.Diagnostics;

namespace Welnovel.Periphery.ASHS
{
    public class QVial
    {
        public QVial(IHSVial vial, Int32 timeout, Int32 inWorkTimeout)
        {
            Vial = vial;
            Timeout = timeout;
            InWorkTimeout = inWorkTimeout;
            Sw = Stopwatch.StartNew();
        }

        public IHSVial Vial
        {
            get; 
            private set;
        }

        public Int32 Timeout
        {
            get; 
            private set;
        }

        public Int32 InWorkTimeout
        {
            get; 
            private set;
        }

        /// <summary>
        /// Only InWorkTimeout can change after construction. The stopwatch is not restarted.
        /// </summary>
        public void CorrectInWorkTimeout(Int32 timeout)
        {
            InWorkTimeout = timeout;
        }

        public Stopwatch Sw
        {
            get; 
            set;
        }

        public Boolean IsReady
        {
            get { return Sw == null ? false : Sw.ElapsedMilliseconds >= Timeout; }
        }

        public Boolean IsReady1
        {
            get { return Sw == null ? false : Sw.ElapsedMilliseconds >= InWorkTimeout; }
        }

        public double Delay
        {
            get { return Sw == null ? double.NaN : Timeout - Sw.ElapsedMilliseconds; }
        }

        /// <summary>
        /// Goes negative once the timer is overdue. For example, an InWorkTimeout of 5000 with 7000
        /// ms elapsed gives -2000.
        /// </summary>
        public double Delay1
        {
            get { return Sw == null ? double.NaN : InWorkTimeout - Sw.ElapsedMilliseconds; }
        }
    }
}
