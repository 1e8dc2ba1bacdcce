/*
 * Pairs one outgoing request with its reply across threads. WriteRead records the sent frame and
 * the expected reply, sends through the given delegate and blocks on the event. CheckReply is
 * called by the receive side for every incoming frame; it stores the frame and sets the event when
 * IsReply accepts it. The fields are shared without locks and hold one request at a time.
 */
using System;
using System.Threading;
using Welnovel.Logger;
using Welnovel.Msd.Communication.Frames;

namespace Welnovel.Msd.Communication.Connections
{
    internal class FrameWriterReader
    {
        private readonly ManualResetEvent @event = new ManualResetEvent(false);

        private readonly ILogWriter log;

        private IWritableFrame writed;
        private IReadableFrame needed;
        private IReadableFrame readed;

        public FrameWriterReader(ILogWriter log)
        {
            this.log = log;
        }

        /// <summary>
        /// needed and writed are copied to locals because the waiting thread may clear them
        /// meanwhile. A frame counts as the reply if it has the expected id, or is an Ack or Nack
        /// whose PacketId is the sent id. Any Nack reporting a CRC16 error while a request is
        /// outstanding also counts.
        /// </summary>
        private bool IsReply(IReadableFrame frame)
        {
            var frameNeeded = needed;
            if (frameNeeded != null && frameNeeded.Id == frame.Id)
                return true;

            var frameWrited = writed;
            if (frameWrited == null)
                return false;

            var frameOk = frame as AckReadable;
            if (frameOk != null && frameWrited.Id == frameOk.PacketId)
                return true;

            var frameNok = frame as NackReadable;
            if (frameNok != null)
                if (frameWrited.Id == frameNok.PacketId)
                {
                    log.Warn("Response <<< {0} (error: {1}) to request >>> {2} (#{3})", frameNok.GetType().Name, frameNok.Error, frameWrited.GetType().Name, frameWrited.Id);
                    return true;
                }

                else
                    if (frameNok.IsCrc16Error)
                    {
                        log.Error("Response <<< {0} (error: CRC16) to request >>> {1} (#{2})", frameNok.GetType().Name, frameWrited.GetType().Name, frameWrited.Id);
                        return true;
                    }

            return false;
        }

        public void CheckReply(IReadableFrame frame)
        {
            if (!IsReply(frame))
                return;
            readed = frame;
            @event.Set();
        }

        public IReadableFrame WriteRead(Func<IWritableFrame, bool> writeProc, IWritableFrame writableFrame, IReadableFrame readableFrame, int millisecondsTimeout)
        {
            try
            {
                // The event is reset before the fields are set, so a stale signal from an earlier
                // reply cannot release this wait.
                @event.Reset();
                writed = writableFrame;
                needed = readableFrame;
                readed = null;
                if (!writeProc(writableFrame))
                    return null;

                // readed is read before the finally block clears it, so the reply survives the
                // cleanup. A failed send returns null without the timeout warning.
                if (@event.WaitOne(millisecondsTimeout))
                    return readed;
            }
            finally
            {
                writed = null;
                needed = null;
                readed = null;
            }
            // The timeout is in milliseconds but logged in seconds, so 1500 is shown as 1.5.
            log.Warn("Timeout exceeded ({0} sec) for response <<< {1} (#{2}) to request >>> {3} (#{4})", millisecondsTimeout * 0.001, readableFrame != null ? readableFrame.GetType().Name : string.Empty, readableFrame != null ? readableFrame.Id.ToString() : string.Empty, writableFrame != null ? writableFrame.GetType().Name : string.Empty, writableFrame != null ? writableFrame.Id.ToString() : string.Empty);
            return null;
        }
    }
}
