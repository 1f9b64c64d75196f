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
        internal static void LogToNLog(LogLevel ll, Logger log, string message, object[] parameters = null, [CallerMemberName] string methodName = "")
        {
            LogToNLog(ll, log, null, message, parameters, methodName);
        }

        internal static void LogToNLog(LogLevel ll, Logger log, Exception ex, string message, object[] parameters = null, [CallerMemberName] string methodName = "")
        {
            try
            {
                if(log?.IsEnabled(ll) == true)
                {
                    LogEventInfo logEvent = LogEventInfo.Create(ll, log.Name, log.Factory.DefaultCultureInfo, message, parameters);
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
