/*
 * Turns raw app.config appSettings text into typed settings, currently one boolean.
 * GetAppConfigSettings reads the value, the constructor converts it through Get, and a blank or
 * unconvertible value falls back to the default, so a bad setting does not stop construction.
 */
using NLog;

using System;
using System.Configuration;
using System.ComponentModel;

namespace SEFAUtilServer
{
    /// <summary>
    /// Provides access to all app.config settings.
    /// </summary>
    public class AppConfigSettings
    {
        private Logger logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Takes the raw setting text, not a key name; null, blank or unparsable text yields false.
        /// </summary>
        public AppConfigSettings(string ignoreGroupDoesNotExistError)
        {
            IgnoreGroupDoesNotExistError = Get(ignoreGroupDoesNotExistError, false);
        }
        /// <summary>
        ///  Whether an error will be thrown if the group doesn't exist.
        ///  This effects the following cmdlets:
        ///     Get-SEFAUserForGroup
        ///     Send-SEFAToastNotificationToGroup
        ///     Set-SEFASAToastNotificationToGroup
        ///     Set-SEFAAppStatusForGroup
        ///     Invoke-SEFAServerQuery
        /// </summary>
        public bool IgnoreGroupDoesNotExistError { get; }


        private T Get<T>(string value, T defaultValue)
        {
            if(string.IsNullOrWhiteSpace(value))
            {
                return defaultValue;
            }
            // Uses the type's TypeConverter with the invariant culture, so for bool "true" or
            // "False" converts and "yes" raises FormatException, which is logged and mapped to the
            // default.
            TypeConverter typeConverter = TypeDescriptor.GetConverter(typeof(T));
            try
            {
                // Only FormatException is caught; any other exception from the conversion reaches
                // the caller.
                return (T)typeConverter.ConvertFromInvariantString(value);
            }
            catch(FormatException)
            {
                LoggingHelpers.LogToNLog(LogLevel.Warn, logger, "Cannot convert {0} to {1}. Returning default value of {2}",
                                 new object[] { value, typeof(T), defaultValue });
                return defaultValue;
            }
        }
        public static AppConfigSettings GetAppConfigSettings()
        {
            return new AppConfigSettings(ConfigurationManager.AppSettings["ignoreGroupDoesNotExistError"]);
        }
    }
}
