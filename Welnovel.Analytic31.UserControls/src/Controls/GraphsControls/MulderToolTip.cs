/*
 * Implements a tooltip that opens after a delay since the latest Show call and closes after a
 * fixed show time. A BackgroundWorker polls every 50 ms through states 0 (waiting), 1 (open) and 2
 * (done), and every IsOpen change is marshalled to the given dispatcher. Each Show call restarts
 * the delay stopwatch, so repeated calls while the pointer moves keep the popup closed or close it
 * again. Showing null content ends the loop and closes the tooltip. With the defaults, Show at 0
 * ms opens the tooltip at about 1000 ms and closes it at about 3000 ms.
 */
using System.Windows.Controls;
using System.Windows.Threading;
using System.Windows;
using System.Threading;
using System.Diagnostics;
using System.ComponentModel;
using Welnovel.Analytic31.CommonClasses;

namespace Welnovel.Analytic31.UserControls.Controls.GraphsControls
{
    public class MulderToolTip : ToolTip
    {
        /// <summary>
        /// Written by Show on the caller's thread and read by the worker loop on each pass.
        /// </summary>
        bool _hasContent;
        private readonly int _timeOutShow;
        private readonly int _timeOutDelay;
        readonly Dispatcher _disp;
        readonly BackgroundWorker _bg = new BackgroundWorker();
        readonly Stopwatch _sw = new Stopwatch();

        /// <summary>
        /// Both timeouts are in milliseconds: timeOutShow is how long the popup stays open, and
        /// timeOutDelay is the quiet time before it opens.
        /// </summary>
        public MulderToolTip( Dispatcher dispatcher, int timeOutShow = 2000, int timeOutDelay = 1000 )
        {
            _disp = dispatcher;
            _bg.DoWork += BgDoWork;
            _timeOutShow = timeOutShow;
            _timeOutDelay = timeOutDelay;
        }

        void BgDoWork( object sender, DoWorkEventArgs e )
        {
            int state = 0;
            Stopwatch showSw = Stopwatch.StartNew();
                
            while (_hasContent && state < 2)
            {         
                switch (state)
                {
                    case 0:
                        if (_sw.ElapsedMilliseconds >= _timeOutDelay)
                        {
                            //сбросили таймер,можно будет отсчитывать общее время показа попапа
                            showSw.Restart();
                            //время задержки прошло,можно показать попап
                            _disp.Invoke(new System.Action(()=>   { IsOpen = true; })) ;
                            state = 1;
                        } 
                        break;
                    case 1:
                        // A Show call after opening restarted _sw, so the popup closes and waits
                        // for a fresh delay.
                        if(_sw.ElapsedMilliseconds < _timeOutDelay)
                        {
                            //пытаемя сбежать до показа 
                            state = 0;
                            _disp.Invoke(new System.Action(()=> { IsOpen = false; }));
                        }
                        else if (showSw.ElapsedMilliseconds >= _timeOutShow)
                        {
                            //попап был показан дольше чем надо.
                            state = 2;
                        }
                        break;
                } 

                Thread.Sleep(50);
            } 

            // Runs however the loop ended, whether by timeout or by null content, so the tooltip
            // is always left closed.
            _disp.Invoke( new System.Action(()=> { IsOpen = false; })); 
        }

        public void Show( object value )
        {
            Content = value;
            _hasContent = value != null;
            _sw.Restart();
            // Only one worker runs; if it is busy, it picks up the new content and the restarted
            // stopwatch on its next pass.
            if ( !_bg.IsBusy )
            {
                _bg.RunWorkerAsync(); 
            }
        }
    }
}
