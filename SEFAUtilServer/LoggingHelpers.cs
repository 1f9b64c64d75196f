/*
 * Logs through NLog with the calling method's name attached as the event's Source property,
 * skipping all work when the level is disabled and never letting a logging failure reach the
 * caller.
 */
using NLog;

using System;
using System.Runtime.CompilerServices;

namespace SEFAUtilServer
{
    internal static class LoggingHelpers
    {
        /// <summary>
        ///     Logs a message with the calling method's name as its source.
        /// </summary>
        internal static void LogToNLog(LogLevel logLevel, Logger log, string message, object[] parameters = null, [CallerMemberName] string methodName = "")
        {
            // methodName is passed on explicitly so the original caller's name, not this
            // overload's, is recorded.
            LogToNLog(logLevel, log, null, message, parameters, methodName);
        }

        internal static void LogToNLog(LogLevel logLevel, Logger log, Exception ex, string message, object[] parameters = null, [CallerMemberName] string methodName = "")
        {
            try
            {
                if(log?.IsEnabled(logLevel) == true)
                {
                    // Message placeholders are filled from parameters using the logger factory's
                    // default culture.
                    LogEventInfo logEvent = LogEventInfo.Create(logLevel, log.Name, log.Factory.DefaultCultureInfo, message, parameters);
                    logEvent.Properties["Source"] = methodName;

                    if(ex != null)
                    {
                        logEvent.Exception = ex;
                    }
                    
                    log.Log(logEvent); 
                }
            }
            catch(Exception)
            {

            }
        }
    }
}
