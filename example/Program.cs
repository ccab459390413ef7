using System;
using BelneLia.BatchPlus;

namespace BelneLia.BatchPlus.Example
{
    /// <summary>
    /// Logs one entry of each kind, to the file named by the first argument or to the default log.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length > 0)
                LogHelper.SetLogFile(args[0]);

            bool bOk = LogHelper.Log("Batch started");
            bOk &= LogHelper.Log("Batch is slow", true);
            bOk &= LogHelper.Log(new InvalidOperationException("Batch failed"));
            return bOk ? 0 : 1;
        }
    }
}
