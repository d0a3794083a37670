// Stand-in for the host's logger: writes to the trace listeners (the debugger's output window).
using System;
using System.Diagnostics;

namespace Ixtelin.Synapse3.Logging
{
    public static class RzLogger
    {
        public static void WriteLogs(string message)
        {
            Trace.WriteLine(DateTime.Now.ToString("HH:mm:ss.fff") + " " + message);
        }

        public static void WriteLine(string message)
        {
            WriteLogs(message);
        }

        /// <summary>
        /// Logs the message with the time it was made, so the time a request takes can be read.
        /// </summary>
        public static void FunctionExecutionTimeLog(string message)
        {
            WriteLogs("[time] " + message);
        }
    }
}
