using System;
using Umbraco.Core.Logging;

namespace MediaProtect.Core.Helpers
{
    /// <summary>
    /// Class which wraps necessary logging functions so that we can easily check errors or important informations
    /// </summary>
    public class LogHelper
    {
        /// <summary>
        /// Logs the specified message as debug.
        /// </summary>
        /// <typeparam name="T">The -<see lang="type"></see>to check.</typeparam>
        /// <param name="message">
        /// The message.
        /// </param>
        public static void LogDebug<T>(string message)
        {
            // Every message gets the same prefix so that this add-on's entries can be found in the
            // shared log. Keep the prefix identical in all three methods, or searches for it will
            // miss entries.
            Umbraco.Core.Logging.LogHelper.Debug<T>(string.Format("MediaPRotect: {0}", message));
        }

        /// <summary>
        /// Logs the specified message as info.
        /// </summary>
        /// <typeparam name="T">The -<see lang="type"></see>to check.</typeparam>
        /// <param name="message">
        /// The message.
        /// </param>
        public static void LogInfo<T>(string message)
        {
            Umbraco.Core.Logging.LogHelper.Info<T>(string.Format("MediaPRotect: {0}", message));
        }

        /// <summary>
        /// Logs the specified message as error.
        /// </summary>
        /// <typeparam name="T">The -<see lang="type"></see>to check.</typeparam>
        /// <param name="message">
        /// The message.
        /// </param>
        /// <param name="ex">
        /// The exception.
        /// </param>
        public static void LogError<T>(string message, Exception ex)
        {
            // The exception is passed on as a separate argument, so the logger records its stack
            // trace next to the prefixed message.
            Umbraco.Core.Logging.LogHelper.Error<T>(string.Format("MediaPRotect: {0}", message), ex);
        }
    }
}
