// Stand-in for Umbraco 7's logging: lines appended to the site's App_Data/Logs/UmbracoTraceLog.txt.
using System;
using System.IO;
using Umbraco.Core.IO;

namespace Umbraco.Core.Logging
{
    public interface ILogger
    {
        void Info(Type reporting, string message);
    }

    public class Logger : ILogger
    {
        public void Info(Type reporting, string message)
        {
            LogHelper.Write("INFO", reporting, message, null);
        }
    }

    public static class LogHelper
    {
        private static readonly object Locker = new object();

        public static void Debug<T>(string message)
        {
            Write("DEBUG", typeof(T), message, null);
        }

        public static void Info<T>(string message)
        {
            Write("INFO", typeof(T), message, null);
        }

        public static void Error<T>(string message, Exception exception)
        {
            Write("ERROR", typeof(T), message, exception);
        }

        /// <summary>
        /// Every level, Debug included, is always written to the file. Umbraco 7 hands entries to
        /// log4net, whose configuration filters them and decides where they go.
        /// </summary>
        internal static void Write(string level, Type reporting, string message, Exception exception)
        {
            var file = IOHelper.MapPath("~/App_Data/Logs/UmbracoTraceLog.txt");
            lock (Locker)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                File.AppendAllText(file, string.Format("{0:s} {1} {2} - {3}{4}{5}", DateTime.Now, level, reporting.FullName, message,
                    exception == null ? string.Empty : Environment.NewLine + exception, Environment.NewLine));
            }
        }
    }
}
