namespace Transfer
{
    using Transfer.Worker;

    /// <summary>
    /// Starts one runner thread per valid receive config of this machine; the runner threads keep
    /// the process alive.
    /// </summary>
    public class Program
    {
        public static void Main()
        {
            new MainController().ThreadListStart();
        }
    }
}
