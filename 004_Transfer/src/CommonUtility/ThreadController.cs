/*
 * Keeps one worker thread alive for each ThreadRunner name. ThreadStart runs runner.Run on a new
 * thread, registers the runner under its Name and starts a timer that calls CheckThread at once
 * and then every CheckTimeSpan. When the runner's thread is unstarted or stopped, CheckThread
 * hands the runner back to ThreadStart, which replaces both its thread and its timer.
 * ThreadListEnd disposes every timer and aborts every thread. runnerList is shared by these calls
 * and guarded by locking it.
 */
using System.Collections.Generic;
using System.Threading;

namespace CommonUtility
{
    /// <summary>
    /// 线程控制器
    /// </summary>
    public class ThreadController
    {
        private const string threadCheckFormat = "Thread check: {0}";
        private const string threadStartFormat = "Thread start: {0}";
        /// <summary>
        /// Keyed by runner Name, so there is at most one runner per name; every access goes through
        /// lock(runnerList).
        /// </summary>
        private Dictionary<string, ThreadRunner> runnerList = new Dictionary<string, ThreadRunner>();

        public void CheckThread(object runner)
        {
            // Locking this keeps two timer ticks from restarting the same runner at once.
            lock (this)
            {
                ThreadRunner current = runner as ThreadRunner;
                if (!IsThreadRunning(current.CurrentThread))
                {
                    current = this.ThreadStart(current);
                    Helper.Log(string.Format(ThreadController.threadCheckFormat, current.Name));
                }
            }
        }

        public static bool IsThreadRunning(Thread thread)
        {
            // Running, sleeping and waiting threads all count as running; only a null, unstarted
            // or stopped thread does not.
            return (thread != null && (thread.ThreadState & (ThreadState.Unstarted | ThreadState.Stopped)) == 0);
        }

        public static bool IsThreadSleeping(Thread thread)
        {
            return (thread != null && (thread.ThreadState & ThreadState.WaitSleepJoin) != 0);
        }

        public ThreadRunner ThreadStart(ThreadRunner runner)
        {
            lock (this.runnerList)
            {
                // A live runner under the same name wins, and the passed runner is returned
                // unstarted. A dead one has its timer disposed, even when this call comes from
                // that timer's own callback, and is removed before the new thread starts.
                if (this.runnerList.ContainsKey(runner.Name))
                {
                    ThreadRunner existing = runnerList[runner.Name];
                    if (ThreadController.IsThreadRunning(existing.CurrentThread))
                    {
                        return existing;
                    }
                    existing.Timer.Dispose();
                    existing.Timer = null;
                    existing.CurrentThread = null;
                    this.runnerList.Remove(runner.Name);
                }
                Thread thread = new Thread(new ThreadStart(runner.Run));
                thread.Start();
                runner.CurrentThread = thread;
                this.runnerList.Add(runner.Name, runner);
                // A due time of zero makes the first check run at once; CheckTimeSpan is in ticks,
                // so 10,000,000 means a check every second.
                runner.Timer = new Timer(new TimerCallback(CheckThread), runner, new System.TimeSpan(0), new System.TimeSpan(runner.CheckTimeSpan));
                Helper.Log(string.Format(threadStartFormat, runner.Name));
                return runner;
            }
        }

        public void ThreadListEnd()
        {
            lock (this.runnerList)
            {
                foreach (ThreadRunner runner in this.runnerList.Values)
                {
                    // Timers are disposed before the threads are aborted so that no check starts
                    // them again; the list is then emptied.
                    runner.Timer.Dispose();
                    runner.CurrentThread.Abort();
                }
                this.runnerList.Clear();
            }
        }
    }
}
