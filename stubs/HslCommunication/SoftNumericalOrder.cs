// Replacement for HslCommunication's SoftNumericalOrder (the library is not served on NuGet): a serial
// number maker. A serial is the head, the current time in the given format and a counter of the given
// number of digits; the counter counts up and is kept in the given file across calls and runs.
using System;
using System.IO;

namespace HslCommunication.BasicFramework
{
    public class SoftNumericalOrder
    {
        private static readonly object locker = new object();
        private readonly string textHead;
        private readonly string timeFormate;
        private readonly int numberLength;
        private readonly string fileSavePath;

        public SoftNumericalOrder(string textHead, string timeFormate, int numberLength, string fileSavePath)
        {
            this.textHead = textHead;
            this.timeFormate = timeFormate;
            this.numberLength = numberLength;
            this.fileSavePath = fileSavePath;
        }

        public string GetNumericalOrder()
        {
            long number;
            lock (locker)
            {
                number = 0;
                if (File.Exists(fileSavePath))
                {
                    long.TryParse(File.ReadAllText(fileSavePath).Trim(), out number);
                }
                number++;
                File.WriteAllText(fileSavePath, number.ToString());
            }
            return textHead + DateTime.Now.ToString(timeFormate) + number.ToString().PadLeft(numberLength, '0');
        }

        public void ClearNumericalOrder()
        {
            lock (locker)
            {
                File.WriteAllText(fileSavePath, "0");
            }
        }
    }
}
