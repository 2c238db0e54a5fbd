/*
 * Tests ThreadController with a runner that only counts its turns and always returns false, so its
 * thread sleeps between turns. One test starts the runner, aborts its thread and waits for the
 * periodic check to start a new one, then ends all threads and checks that no more turns happen.
 * The other test puts three receive configs in the database and checks in the daily log that
 * MainController starts only the valid one whose MachineName includes this machine.
 */
using System;
using System.IO;
using System.Threading;
using CommonUtility;
using Transfer.DataObjects;
using Transfer.Worker;
using Xunit;

namespace Transfer.Tests
{
    /// <summary>
    /// The start and ThreadController: runners are started, restarted by the check
    /// when their thread ends, and ended by ThreadListEnd; a sleeping runner is told apart.
    /// </summary>
    public class ThreadControllerTests
    {
        private class CountingRunner : ThreadRunner
        {
            public int Runs;

            public override bool DoRun()
            {
                Interlocked.Increment(ref this.Runs);
                // Returning false asks for a sleep of SleepTimeSpan before the next turn, so the
                // thread spends most of its time sleeping.
                return false;
            }

            public override long CheckTimeSpan
            {
                // Spans are given in ticks; a 50 ms check keeps the restart well within the test's
                // wait.
                get { return TimeSpan.FromMilliseconds(50).Ticks; }
            }

            public override string Name { get; set; }

            public override long SleepTimeSpan
            {
                get { return TimeSpan.FromMilliseconds(5).Ticks; }
            }
        }

        private static bool WaitFor(Func<bool> condition)
        {
            // Polls up to 100 times at 20 ms, about two seconds in all, and returns the
            // condition's final value.
            for (int i = 0; i < 100 && !condition(); i++)
            {
                Thread.Sleep(20);
            }
            return condition();
        }

        [Fact]
        public void EndedThreadIsRestartedByTheCheckAndThreadListEndEndsIt()
        {
            ThreadController controller = new ThreadController();
            CountingRunner runner = new CountingRunner { Name = "runner-" + Guid.NewGuid() };
            controller.ThreadStart(runner);
            Thread first = runner.CurrentThread;
            Assert.True(WaitFor(() => runner.Runs > 0));
            // Between turns the runner's thread sleeps; the thread running this test does not.
            Assert.True(WaitFor(() => ThreadController.IsThreadSleeping(first)));
            Assert.False(ThreadController.IsThreadSleeping(Thread.CurrentThread));
            Assert.False(ThreadController.IsThreadSleeping(null));

            // A second start under the same name keeps the running one.
            Assert.Same(runner, controller.ThreadStart(new CountingRunner { Name = runner.Name }));

            // Abort ends the thread from outside, after which the check sees it as not running and
            // starts a second thread for the same runner.
            first.Abort();
            Assert.True(WaitFor(() => runner.CurrentThread != first && ThreadController.IsThreadRunning(runner.CurrentThread)));

            Thread second = runner.CurrentThread;
            controller.ThreadListEnd();
            Assert.True(WaitFor(() => !second.IsAlive));
            // The extra 300 ms covers several 50 ms checks, which shows that no check restarted
            // the runner after ThreadListEnd.
            Thread.Sleep(300);
            Assert.Same(second, runner.CurrentThread);
            int runs = runner.Runs;
            Thread.Sleep(100);
            // The turn count staying fixed shows that no thread is still running the runner.
            Assert.Equal(runs, runner.Runs);
        }

        [Fact]
        public void ThreadListStartStartsTheValidReceiversOfThisMachine()
        {
            TestDb.Reset();
            string id = Guid.NewGuid().ToString();
            Func<string, string, bool, ReceiveConfig> config = (suffix, machine, valid) => new ReceiveConfig
            {
                ResourceID = id + suffix, MachineName = machine, Valid = valid, Uri = "QM@IN",
                ThreadCheckTimeSpan = 10000000, ThreadSleepTimeSpan = 1000000
            };
            // MachineName holds a comma-separated list, and this machine's name in any position
            // counts as a match.
            DbHelper.Insert(config("-mine", "host1," + Environment.MachineName, true));
            DbHelper.Insert(config("-invalid", Environment.MachineName, false));
            DbHelper.Insert(config("-other", "another-host", true));

            MainController controller = new MainController();
            controller.ThreadListStart();
            controller.ThreadListEnd();

            string log = File.ReadAllText(@"C:\CommonUtility" + DateTime.Now.ToString("yyyyMMdd") + ".txt");
            Assert.Contains("Thread start: " + id + "-mine", log);
            Assert.DoesNotContain(id + "-invalid", log);
            Assert.DoesNotContain(id + "-other", log);
        }
    }
}
