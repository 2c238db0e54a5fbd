/*
 * Adapts a receive config to the ThreadRunner base. The interval properties read the config's
 * thread timings, and each DoRun performs one MainHandler.Transfer cycle and returns whether
 * anything was received. ReceiveConfig must be set before CheckTimeSpan, SleepTimeSpan or DoRun is
 * used, since they read it without a null check.
 */
namespace Transfer.Worker
{
    using CommonUtility;

    using Transfer.DataObjects;

    public class MainRunner : ThreadRunner
    {
        private string name = string.Empty;

        private ReceiveConfig receiveConfig = null;

        public override long CheckTimeSpan
        {
            get
            {
                return this.receiveConfig.ThreadCheckTimeSpan;
            }
        }

        public override string Name
        {
            get
            {
                return this.name;
            }

            set
            {
                this.name = value;
            }
        }

        public ReceiveConfig ReceiveConfig
        {
            get
            {
                return this.receiveConfig;
            }

            set
            {
                this.receiveConfig = value;
            }
        }

        public override long SleepTimeSpan
        {
            get
            {
                return this.receiveConfig.ThreadSleepTimeSpan;
            }
        }

        public override bool DoRun()
        {
            return MainHandler.Transfer(this.receiveConfig);
        }
    }
}
