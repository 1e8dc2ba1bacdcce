/*
 * Runs a connection's setup and work loop on background threads. Open keeps calling the subclass's
 * OpenConnection on a guardian thread until it succeeds. StartServer runs WorkCycle over and over
 * on a BackgroundWorker until IsWorkCancelled is set. Received data reaches listeners through
 * OnReceivePacket, and subclasses supply the three abstract members and call StartServer and
 * InvokeOnReceivePacket themselves.
 */
using System;
using System.ComponentModel;
using System.Threading;

namespace Welnovel.ModBus
{
    public abstract class ConnectionBase: IDisposable
    {
        private readonly BackgroundWorker _worker = new BackgroundWorker { WorkerSupportsCancellation = true };
        protected object Sync = new object();
        private Thread _openThread;

        protected abstract bool OpenConnection();
        public abstract bool Close();
        protected abstract void WorkCycle();

        public void Open()
        {
            // A second Open call aborts the previous call's retry thread before starting a new
            // one.
            if (_openThread != null)
            {
                _openThread.Abort();
            }

            _openThread = new Thread(() =>{
                while(!OpenConnection())
                {
                    Thread.Sleep(1000);
                }
                // Cleared once connected, so a later Open has no thread to abort.
                _openThread = null;
            }) { IsBackground = true, Name = "ModBus Connection Guardian" };
            _openThread.Start();
        }

        public virtual void Dispose()
        {
            _worker.Dispose();
        }

        public event ConnectionReceivePacketEventHandler OnReceivePacket;

        public void InvokeOnReceivePacket (ConnectionReceivePacketEventArgs eventargs)
        {
            if (OnReceivePacket != null)
            {
                OnReceivePacket(this, eventargs);
            }
        }

        protected void StartServer()
        {
            // Set first so a loop already in WorkProc leaves after its current cycle; the new
            // WorkProc clears it again.
            IsWorkCancelled = true;

            // Removing before adding keeps WorkProc subscribed once, however often StartServer
            // runs.
            _worker.DoWork -= WorkProc;
            _worker.DoWork += WorkProc;
            _worker.RunWorkerAsync();
        }

        protected void WorkProc(object sender, DoWorkEventArgs e)
        {
            IsWorkCancelled = false;

            while (!IsWorkCancelled)
            {
                WorkCycle();
            }
        }

        protected bool IsWorkCancelled { get; set; }

    }
}
