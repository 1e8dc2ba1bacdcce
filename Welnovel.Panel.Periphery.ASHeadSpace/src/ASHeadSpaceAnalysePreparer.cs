/*
 * Queues vials per start channel and, on a background thread, hands each one to the host for
 * analysis preparation once its delay has passed. Callers add vials with Enqueue and drop them
 * with StopAnalyse, MissVial or Reset. The worker loop moves at most one vial per channel from
 * that channel's queue into the prepared slot, calls PrepareAnalyse when the vial's timer reaches
 * its timeout, and then raises OnVialPrepared. All of these share the two dictionaries under a
 * lock on the worker object.
 */
namespace Welnovel.Panel.Periphery.ASHeadSpace
{
    using Logger = Welnovel.Panel.Periphery.ASCommon.Logger;

using Welnovel.Panel.Periphery.ASCommon;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading;

public class ASHeadSpaceAnalysePreparer
{
    private ASHeadSpacePlugin _plugin;
    private readonly BackgroundWorker _bg;
    /// <summary>
    /// FIFO of waiting vials for each start channel; GetQueue creates an empty one on first use, so
    /// keys are never removed except by Reset.
    /// </summary>
    private readonly Dictionary<int, Queue<QVial>> _dicQueue = new Dictionary<int, Queue<QVial>>();
    /// <summary>
    /// Holds at most one vial per channel; while a channel has an entry here, nothing more is
    /// dequeued for it, and only StopAnalyse, MissVial or Reset remove entries.
    /// </summary>
    private readonly Dictionary<int, QVial> _dicPrepared = new Dictionary<int, QVial>();

    public ASHeadSpaceAnalysePreparer(ASHeadSpacePlugin plugin)
    {
        this._plugin = plugin;

        this._bg = new BackgroundWorker();
        this._bg.DoWork += _bg_DoWork;
        // The worker starts at once and loops with no exit, so the preparer polls for the lifetime
        // of the process.
        this._bg.RunWorkerAsync();
    }

    /// <summary>
    /// Raised on the worker thread while the lock is held.
    /// </summary>
    public event Action<int, ASVial> OnVialPrepared;
    private void CallOnVialPrepared(int startChannel, ASVial vial)
    {
        Action<int, ASVial> handler = OnVialPrepared;
        if (handler != null)
            handler(startChannel, vial);
    }

    private void _bg_DoWork(object sender, DoWorkEventArgs e)
    {
        while (true)
        {
            lock (this._bg)
            {
                foreach (var pair in this._dicQueue)
                {
                    var startChannel = pair.Key;
                    var que = pair.Value;

                    // A channel whose prepared slot is still occupied keeps its queue waiting,
                    // even after that vial has already been sent to the host.
                    if (!HavePrepared(startChannel) && que.Any())
                    {
                        QVial vial = que.Dequeue();
                        Logger.Write("#DicPrepare  Vial={0} Delay=({1})", vial.Vial.VialNumber, vial.Delay);
                        this._dicPrepared[startChannel] = vial;
                    }
                }

                foreach (var pair in this._dicPrepared)
                {
                    var startChannel = pair.Key;
                    QVial vial = pair.Value;
                    if (vial.IsReady)
                    {
                        // Clearing the stopwatch makes IsReady false from now on, so each prepared
                        // entry is sent once and is not retried if PrepareAnalyse throws.
                        vial.Sw = null;
                        try
                        {
                            PrepareAnalyse(startChannel, vial.Vial);
                        }
                        catch (Exception ex)
                        {
                            Logger.Write("#PrepareAnalysis error channel={0} vial={1} {2}",
                                startChannel, vial.Vial.VialNumber, ex);
                        }
                    }
                }
            }
            // Checks run about every 100 ms, so a vial can be prepared up to roughly that long
            // after its timeout.
            Thread.Sleep(100);
        }
    }

    private void PrepareAnalyse(int startChannel, ASVial vial)
    {
        var vialNumberStirng = vial.VialNumber.ToString(CultureInfo.InvariantCulture);
        var modeText = this._plugin.GetText(vial);

        Logger.Write("#PrepareAnalysis({0}) = Vial({1})", startChannel, vial.Name);
        ASStatic.Host.PrepareAnalysis(this._plugin, vial.SampleInfo, startChannel, new Welnovel.Panel.Periphery.Common.VialInfo() { Number = vialNumberStirng, ModeText = modeText }, true);

        CallOnVialPrepared(startChannel, vial);
    }

    public void Enqueue(int startChannel, ASVial vial, int timeout)
    {
        lock (this._bg)
        {
            Logger.Write("#Enqueue Vial={0}", vial.VialNumber);
            // The QVial's stopwatch starts here, so the delay counts from enqueue time, not from
            // when the vial reaches the prepared slot.
            GetQueue(startChannel).Enqueue(new QVial(vial, timeout));
        }
    }

    private Queue<QVial> GetQueue(int startChannel)
    {
        Queue<QVial> queue;
        if (!this._dicQueue.TryGetValue(startChannel, out queue))
        {
            queue = new Queue<QVial>();
            this._dicQueue[startChannel] = queue;
        }
        return queue;
    }

    public bool HavePrepared(int startChannel)
    {
        return this._dicPrepared.ContainsKey(startChannel);
    }

    private void RemovePrepared(int startChannel, ASVial vial = null)
    {
        if (vial == null)
        {
            Logger.Write("#RemovePrepared channel={0}", startChannel);
            if (this._dicPrepared.ContainsKey(startChannel))
                this._dicPrepared.Remove(startChannel);
        }
        else
        {
            Logger.Write("#RemovePrepared channel={0} vial={1}", startChannel, vial);
            var que = GetQueue(startChannel);

            // Only the first queued entry whose Vial equals the given one under == is dropped; the
            // queue is rebuilt from a list so the order of the rest is kept.
            var queVial = que.FirstOrDefault(a => a.Vial == vial);
            if (queVial != null)
            {
                Logger.Write("#RemoveFrom QUEUE vial={0}", vial);
                var list = que.ToList();
                list.Remove(queVial);
                que.Clear();

                foreach (var a in list)
                    que.Enqueue(a);
            }

            QVial cur;
            // The prepared slot is matched by VialNumber, so a different ASVial object with the
            // same number is also removed.
            if (this._dicPrepared.TryGetValue(startChannel, out cur)
                && cur.Vial.VialNumber == vial.VialNumber)
            {
                Logger.Write("#RemoveFrom _dicPrepared vial={0}", vial);
                this._dicPrepared.Remove(startChannel);
            }
        }
    }

    public void StopAnalyse(int startChannel)
    {
        lock (this._bg)
        {
            RemovePrepared(startChannel);
        }
    }
    public void MissVial(int startChannel, ASVial vial)
    {
        lock (this._bg)
        {
            RemovePrepared(startChannel, vial);
        }
    }

    public bool IsEmpty
    {
        get
        {
            lock (this._bg)
            {
                // An entry that has already been handed to the host still counts as pending until
                // it is removed.
                if (this._dicPrepared.Any())
                    return false;

                foreach (var que in this._dicQueue)
                {
                    if (que.Value.Any())
                        return false;
                }
                return true;
            }
        }
    }

    public void Reset()
    {
        lock (this._bg)
        {
            this._dicQueue.Clear();
            this._dicPrepared.Clear();
        }
    }
}

public class QVial
{
    public QVial(ASVial vial, int timeout)
    {
        this.Vial = vial;
        this.Timeout = timeout;
        this.Sw = Stopwatch.StartNew();
    }
    public ASVial Vial { get; private set; }
    public int Timeout { get; private set; }
    public Stopwatch Sw { get; set; }
    public bool IsReady
    {
        get
        {
            if (this.Sw == null)
                return false;
            // With Timeout 3000, the vial becomes ready once 3000 ms have elapsed since
            // construction.
            return this.Sw.ElapsedMilliseconds >= this.Timeout;
        }
    }
    public double Delay
    {
        get
        {
            if (this.Sw == null)
                return double.NaN;
            // With Timeout 3000 and 1200 ms elapsed this gives 1800; after the timeout passes it
            // is negative, and it is NaN once Sw is cleared.
            return this.Timeout - this.Sw.ElapsedMilliseconds;
        }
    }
}
}
