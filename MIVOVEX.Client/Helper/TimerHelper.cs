/*
 * Wraps a WPF DispatcherTimer that calls a callback after a delay, either once or repeatedly. The
 * timer belongs to the dispatcher of the thread that calls StartDispatcherTimer, so the callback
 * runs on that thread, normally the UI thread.
 */
using System;
using System.Windows.Threading;

namespace MIVOVEX.Client.Helper
{
    public class TimerHelper
    {
        int times = 0;
        bool isStop=true;
        Action callBack;
        DispatcherTimer timer = null;

        /// <summary>
        /// 专用的计时器
        /// </summary>
        /// <param name="times">设置定时器运行的时间间隔，单位毫秒</param>
        /// <param name="isStop">到点后，是否暂停，代码只运行1次</param>
        /// <param name="callBack">回掉方法</param>
        public TimerHelper(Action callBack , int times = 2000 , bool isStop =true)
        {
            this.times = times;
            this.isStop = isStop;
            this.callBack = callBack;
        }

        /// <summary>
        /// 启动DispatcherTimer
        /// </summary>
        public void StartDispatcherTimer()
        {
            // An interval of zero falls back to 2000 ms; for example, new TimerHelper(cb, 0) fires
            // after 2 seconds.
            if (times == 0)
            {
                times = 2000;
            }
            timer = new DispatcherTimer();
            timer.Interval = TimeSpan.FromMilliseconds(times);
            timer.Tick += Timer_Tick;
            timer.Start();
        }

        /// <summary>
        /// 定时执行方法
        /// </summary>
        private void Timer_Tick(object sender, EventArgs e)
        {
            if (callBack != null)
            {
                callBack();
            }
            //执行一次，暂停定时器
            if (isStop && timer != null)
            {
                // In one-shot mode the timer stops after the first callback; with isStop false the
                // callback repeats at every interval.
                timer.Stop();
                timer = null;
            }
        }
    }
}
