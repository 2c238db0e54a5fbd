/*
 * Base for a long-running job. Run loops forever calling DoRun, sleeps for SleepTimeSpan ticks
 * when DoRun returns false, and loops again at once when it returns true. Exceptions are logged
 * through Helper.Log and do not end the loop. ThreadController sets CurrentThread and Timer and
 * reads Name and CheckTimeSpan.
 */
using System;
using System.Threading;

namespace CommonUtility
{
    public delegate T GetCacheItem<K, T>(K key);

    public abstract class ThreadRunner
    {
        private const string threadSleepFormat = "Thread Sleep: {0}";
        public Thread CurrentThread = null;
        public Timer Timer = null;
        public abstract bool DoRun();
        public abstract long CheckTimeSpan { get; }
        public abstract string Name { get; set; }
        public abstract long SleepTimeSpan { get; }

        public void Run()
        {
            while (true)
            {
                try
                {
                    if (!this.DoRun())
                    {
                        Thread.Sleep(new TimeSpan(this.SleepTimeSpan));
                    }
                }
                catch (Exception ex)
                {
                    Helper.Log(ex);
                }
            }
        }

        /// <summary>
        /// 定义进程退出的委托
        /// </summary>
        public delegate void ExitEventHandle();

        /// <summary>
        /// 定义当进程退出的事件
        /// </summary>
        public event ExitEventHandle Exit;
    }
}
