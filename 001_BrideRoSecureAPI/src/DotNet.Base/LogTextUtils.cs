using System;
using System.IO;

namespace DotNet.Base
{
    /// <summary>
    /// Text log beside the application: one timestamped line a call, in log.txt.
    /// </summary>
    public class LogTextUtils
    {
        private static readonly object locker = new object();

        public static void Write(string text)
        {
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "log.txt");
            lock (locker)
            {
                File.AppendAllText(path, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + text + Environment.NewLine);
            }
        }
    }
}
