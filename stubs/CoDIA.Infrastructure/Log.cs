// Stand-in for CoDIA.Infrastructure.Logging.Log of the outside CoDIA.Infrastructure assembly:
// writes each entry through System.Diagnostics.Trace and never throws.
using System;
using System.Diagnostics;

namespace CoDIA.Infrastructure.Logging
{
    public static class Log
    {
        public static void Fatal(object source, object message) { Write("FATAL", source, message, null); }
        public static void Critical(object source, object message) { Write("CRITICAL", source, message, null); }
        public static void Alert(object source, object message) { Write("ALERT", source, message, null); }
        public static void Error(object source, object message) { Write("ERROR", source, message, null); }
        public static void Error(object source, object message, Exception ex) { Write("ERROR", source, message, ex); }
        public static void Warn(object source, object message) { Write("WARN", source, message, null); }
        public static void Warn(object source, object message, Exception ex) { Write("WARN", source, message, ex); }
        public static void Info(object source, object message) { Write("INFO", source, message, null); }
        public static void Info(object source, object message, Exception ex) { Write("INFO", source, message, ex); }

        /// <summary>The source is shown by its type name (a string or Type source as it is).</summary>
        private static void Write(string level, object source, object message, Exception ex)
        {
            try
            {
                string src = source == null ? "" : source is string ? (string)source : source is Type ? ((Type)source).FullName : source.GetType().FullName;
                Trace.WriteLine(string.Format("{0:HH:mm:ss.fff} {1} [{2}] {3}{4}", DateTime.Now, level, src, message,
                    ex == null ? "" : Environment.NewLine + ex));
            }
            catch
            {
            }
        }
    }
}
