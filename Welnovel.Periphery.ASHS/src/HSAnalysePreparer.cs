/*
 * Runs vials through a delay stage, one vial per start channel. Enqueue adds a QVial to its
 * channel's queue. A background loop polls every 100 ms. When a channel's prepared slot is empty,
 * the loop moves the head of that channel's queue into the slot. It then checks each prepared
 * vial's in-work timer. Once the timer elapses, the vial is released through the device and
 * OnVialPrepared is raised. _bg doubles as the lock object for both dictionaries, and every public
 * entry point except HavePrepared takes that lock.
 */
#define _LOGGERENABLE_
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Globalization;
using System.Threading;

namespace Welnovel.Periphery.ASHS
{
    public class HSAnalysePreparer
    {
        /// <summary>
        /// The device is used for logging, for releasing vials and for reading UseDeferredPrepare
        /// from its Config.
        /// </summary>
        private HSDevice _device;
        /// <summary>
        /// Besides running the loop, this worker instance is the monitor object that guards
        /// _dicQueue and _dicPrepared.
        /// </summary>
        private readonly BackgroundWorker _bg;

        /// <summary>
        /// Holds the vials waiting per start channel, in arrival order. A queue is created lazily
        /// by GetQueue.
        /// </summary>
        private readonly Dictionary<Int32, Queue<QVial>> _dicQueue = new Dictionary<Int32, Queue<QVial>>();
        /// <summary>
        /// Holds at most one vial per channel whose timer is being watched. After the vial fires,
        /// its entry stays here with Sw null until RemovePrepared or Reset clears it, so the
        /// channel takes no new vial until then.
        /// </summary>
        private readonly Dictionary<Int32, QVial> _dicPrepared = new Dictionary<Int32, QVial>();



        /// <summary>
        /// The worker starts here and its loop never returns, so the polling thread lives for as
        /// long as the process.
        /// </summary>
        public HSAnalysePreparer(HSDevice device)
        {
            _device = device;
            _bg = new BackgroundWorker();
            _bg.DoWork += _bg_DoWork;
            _bg.RunWorkerAsync();
        }

        /// <summary>
        /// Raised from the background loop, or from the caller's thread during StopAnalyse. In both
        /// cases it is raised while the _bg lock is held.
        /// </summary>
        public event Action<int, IHSVial> OnVialPrepared;

        private void CallOnVialPrepared(int startChannel, IHSVial vial)
        {
            // Copying the delegate to a local prevents an unsubscribe between the null check and
            // the call from causing a null reference.
            Action<int, IHSVial> handler = OnVialPrepared;
            if (handler != null) handler(startChannel, vial);
        }

        private void LoggerWrite(String message, params Object[] args)
        {
            _device.LogInfo2File(message, args);
        }

        void _bg_DoWork(object sender, DoWorkEventArgs e)
        {
            while (true)
            {
                lock (_bg)
                {
                    foreach (var keyValue in _dicQueue)
                    {
                        var startChannel = keyValue.Key;
                        var queue = keyValue.Value;
                        // A new vial is promoted only when the channel's slot is empty. This keeps
                        // one vial per channel in the timing stage.
                        if (HavePrepared(startChannel) == false && queue.Any())
                        {
                            var qVial = queue.Dequeue();
                            LoggerWrite("#DicPrepare Vial={0} Delay={1} ({2})", qVial.Vial.VialNumber, qVial.Delay1, TimeSpan.FromMilliseconds(qVial.Delay1).ToString(@"hh\:mm\:ss"));
                            _dicPrepared[startChannel] = qVial;
                        }
                    }

                    foreach (var keyValue in _dicPrepared)
                    {
                        var startChannel = keyValue.Key;
                        var qVial = keyValue.Value;
                        // Each prepared vial is checked separately. An exception is logged and the
                        // loop moves on to the other channels.
                        try
                        {
                            CheckVialForReady(startChannel, qVial);
                        }
                        catch (Exception ex)
                        {
                            LoggerWrite("#PrepareAnalysis error channel={0} vial={1} {2}",
                                startChannel, qVial.Vial.VialNumber, ex);
                        }
                    }
                }

                // Because of this 100 ms polling interval, a vial can be released up to about 100
                // ms after its timer elapses.
                Thread.Sleep(100);
            }
        }

        /// <summary>
        /// With forced, PrepareAnalyse runs whatever the timer says. Clearing Sw makes IsReady1
        /// false from then on, so later polls do not release the same vial again.
        /// </summary>
        private void CheckVialForReady(int startChannel, QVial qVial, Boolean forced = false)
        {
            if (qVial.IsReady1 || forced)
            {
                LoggerWrite("#CheckVialForReady vial is Ready: {0}", qVial.Vial.VialNumber);
                qVial.Sw = null;
                PrepareAnalyse(startChannel, qVial.Vial);
            }
        }

        private void PrepareAnalyse(Int32 startChannel, IHSVial vial)
        {
            var vialNumber = vial.VialNumber.ToString(CultureInfo.InvariantCulture);
            LoggerWrite("#PrepareAnalysis: channel={0}; Vial={1} ({2})", startChannel, vialNumber, (vial as HSSettings)?.Id);
            // The second argument is true here. MissVial passes false for a vial that is removed
            // without being prepared.
            _device.FreeVialToSendMethod(vial, true);
            CallOnVialPrepared(startChannel, vial);
        }

        /// <summary>
        /// The stopwatch starts in the QVial constructor, so time spent waiting in the queue counts
        /// toward inWorkTimeout. For example, with inWorkTimeout 60000, a vial that waited 70 s
        /// behind another vial is ready on the first poll after it is promoted. The timeout
        /// argument is kept on QVial but readiness here uses IsReady1.
        /// </summary>
        public void Enqueue(Int32 startChannel, IHSVial vial, Int32 timeout, Int32 inWorkTimeout)
        {
            lock (_bg)
            {
                LoggerWrite("#Enqueue Vial={0}, WorkTimeout={1} ({2})", vial.VialNumber, inWorkTimeout, TimeSpan.FromMilliseconds(inWorkTimeout).ToString(@"hh\:mm\:ss"));
                GetQueue(startChannel).Enqueue(new QVial(vial, timeout, inWorkTimeout));
            }
        }

        #region Queue и Dictionary
        /// <summary>
        /// The caller must hold the lock. Even a read such as IsQueuePrepared creates an empty
        /// queue for a channel it has not seen before.
        /// </summary>
        private Queue<QVial> GetQueue(Int32 startChannel)
        {
            Queue<QVial> queue;
            if (!_dicQueue.TryGetValue(startChannel, out queue))
            {
                queue = new Queue<QVial>();
                _dicQueue[startChannel] = queue;
            }
            return queue;
        }

        /// <summary>
        /// Flattens the queued vials of all channels into one new list. Prepared vials are not
        /// included.
        /// </summary>
        private List<QVial> GetAllQueueVials()
        {
            return _dicQueue.Aggregate(new List<QVial>(), (prev, next) =>
            {
                prev.AddRange(next.Value);
                return prev;
            });
        }

        /// <summary>
        /// Reads _dicPrepared without taking the lock itself. The background loop calls it while
        /// already holding the lock.
        /// </summary>
        public Boolean HavePrepared(Int32 startChannel)
        {
            return _dicPrepared.ContainsKey(startChannel);
        }

        /// <summary>
        /// Counts only vials still waiting in the queue, not the vial in the prepared slot.
        /// </summary>
        public Boolean IsQueuePrepared(Int32 startChannel)
        {
            lock (_bg)
            {
                return GetQueue(startChannel).Count > 0;
            }
        }

        /// <summary>
        /// With no vial given, the channel's prepared vial is forced through PrepareAnalyse and
        /// then its slot is cleared. With a vial given, that vial is removed from the queue and
        /// from the slot without being released here.
        /// </summary>
        private void RemovePrepared(int startChannel, IHSVial vial = null)
        {
            // HsW - хак для Stop()
            if (vial == null)
            {
                LoggerWrite("#RemovePrepared channel={0}", startChannel);
                if (_dicPrepared.ContainsKey(startChannel))
                {
                    LoggerWrite("#RemovePrepared isReady: {0} vial: {1}", _dicPrepared[startChannel].IsReady1, _dicPrepared[startChannel].Vial.VialNumber);
                    CheckVialForReady(startChannel, _dicPrepared[startChannel], true);
                    _dicPrepared.Remove(startChannel);
                }
            }
            else
            {
                LoggerWrite("#RemovePrepared channel={0} vial={1}", startChannel, vial);
                // Queue<T> cannot remove from the middle, so the queue is rebuilt from a list in
                // its original order. Only the first entry with the same reference is removed.
                var queue = GetQueue(startChannel);
                var last = queue.FirstOrDefault(a => a.Vial == vial);
                if (last != null)
                {
                    LoggerWrite("#RemoveFrom QUEUE vial={0}", vial);
                    var list = queue.ToList();
                    list.Remove(last);
                    queue.Clear();
                    foreach (var next in list)
                    {
                        queue.Enqueue(next);
                    }
                }
                QVial sqVial;
                // The prepared slot is matched by VialNumber, while the queue entry is matched by
                // reference.
                if (_dicPrepared.TryGetValue(startChannel, out sqVial) && sqVial.Vial.VialNumber == vial.VialNumber)
                {
                    LoggerWrite("#RemoveFrom _dicPrepared vial={0}", vial);
                    _dicPrepared.Remove(startChannel);
                }
            }
        }
        #endregion

        public void StopAnalyse(Int32 startChannel)
        {
            lock (_bg)
            {
                RemovePrepared(startChannel);
            }
        }

        #region Попытки выборки пробирки не с шприца - MissVial
        /// <summary>
        /// The vial is dropped, then released with false. Finally the wait times of the remaining
        /// queued vials are recomputed from their current settings.
        /// </summary>
        public void MissVial(Int32 startChannel, IHSVial vial)
        {
            lock (_bg)
            {
                RemovePrepared(startChannel, vial);
                _device.FreeVialToSendMethod(vial, false);
                // 2. Коррекция времени ожидания для других проб в очереди.
                CorrectVialWorkTimeout(startChannel);
            }
        }
        #endregion

        #region Некорректное использование Analysis->PrepareAnalysis->... и т.д.
        public void PrepareAfterIncorrectAnalysis(IHSVial vial)
        {
            lock (_bg)
            {
                LoggerWrite("#PrepareAfterIncorrectAnalysis vial={0}", vial.VialNumber);
                RemovePrepared(vial.StartChannel, vial);
            }
        }
        #endregion

        #region CorrectVialWorkTimeout
        /// <summary>
        /// Applies a fresh GetVialWorkTimeout to every queued vial in every channel. The
        /// stopwatches keep running, so each new timeout is compared with the time elapsed since
        /// that vial was enqueued.
        /// </summary>
        private void CorrectVialWorkTimeout(int startChannel)
        {
            var list = GetAllQueueVials();
            if (list == null) return;
            foreach (var queueVial in list)
            {
                var timeout = GetVialWorkTimeout(queueVial.Vial);
                queueVial.CorrectInWorkTimeout(timeout);
                LoggerWrite("#CorrectVialWorkTimeout Vial={0}, WorkTimeout={1} ({2})", queueVial.Vial.VialNumber, timeout, TimeSpan.FromMilliseconds(timeout).ToString(@"hh\:mm\:ss"));
            }

        }
        #endregion

        /// <summary>
        /// Converts seconds to the milliseconds that the stopwatch is compared with. For example,
        /// BeforeAnalyseTime 120 and DelayTime 30 give 90000 ms. A zero or negative difference is
        /// raised to 10 ms. With deferred prepare off the result is 0, so the vial is ready on its
        /// first poll.
        /// </summary>
        internal int GetVialWorkTimeout(IHSVial vial)
        {
            return _device.Config.UseDeferredPrepare == false ? 0 : Math.Max((vial.BeforeAnalyseTime - vial.DelayTime) * 1000, 10);
        }

        /// <summary>
        /// A prepared entry that has already fired still counts, so this stays false until the slot
        /// is cleared.
        /// </summary>
        public Boolean IsEmpty
        {
            get
            {
                lock (_bg)
                {
                    if (_dicPrepared.Any()) return false;
                    foreach (var queue in _dicQueue)
                    {
                        if (queue.Value.Any()) return false;
                    }
                    return true;
                }
            }
        }

        /// <summary>
        /// Everything is dropped without releasing vials and without raising OnVialPrepared.
        /// </summary>
        public void Reset()
        {
            lock (_bg)
            {
                _dicQueue.Clear();
                _dicPrepared.Clear();
            }
        }
    }
}
