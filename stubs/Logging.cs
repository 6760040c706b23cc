// Stand-in for the framework's logging (TrackIt.Utility.Common.Logging), which is not available: every
// entry goes to standard error.
using System;

namespace TrackIt.Utility.Common.Logging
{
    public class LoggingCategory
    {
        public LoggingCategory(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }

    /// <summary>
    /// Started by Log.TraceIn and read by Log.TraceOut.
    /// </summary>
    public class Stopwatch : System.Diagnostics.Stopwatch
    {
    }

    public static class Log
    {
        public static Stopwatch TraceIn(LoggingCategory category)
        {
            Write("TRACE", category, "In", null);
            Stopwatch stopwatch = new Stopwatch();
            stopwatch.Start();
            return stopwatch;
        }

        public static void TraceOut(LoggingCategory category, Stopwatch stopwatch)
        {
            Write("TRACE", category, "Out after " + stopwatch.ElapsedMilliseconds + " ms", null);
        }

        public static void Error(Exception exception, string format, params object[] args)
        {
            Write("ERROR", null, string.Format(format, args), exception);
        }

        public static void Error(LoggingCategory category, Exception exception)
        {
            Write("ERROR", category, exception.Message, exception);
        }

        public static void Warn(LoggingCategory category, string message)
        {
            Write("WARN", category, message, null);
        }

        private static void Write(string level, LoggingCategory category, string message, Exception exception)
        {
            Console.Error.WriteLine("{0:o} {1} {2} {3} {4}", DateTime.Now, level, category == null ? "-" : category.Name, message, exception);
        }
    }
}
