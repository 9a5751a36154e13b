using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;

using Minoza.SOLLATRA.PatchInstaller.Options;

namespace Minoza.SOLLATRA.PatchInstaller.Utility
{
    /// <summary>
    /// The helper to output log to the log-file.
    /// </summary>
    internal class LogHelper
    {
        /// <summary>
        /// Lock object for fiexed message
        /// </summary>
        private static System.Object evtlogLock = new System.Object();

        /// <summary>
        /// Sets option
        /// </summary>
        internal static PatchOptions Option
        {
            // The event log source is created only once, on the first assignment that enables
            // output; later assignments change the options but never remove the logger.
            set
            {
                _option = value;

                if (_option.OutputLog && _evtLogger == null)
                {
                    _evtLogger = new EventLog();
                    _evtLogger.Log = "Application";
                    _evtLogger.MachineName = Environment.MachineName; ;
                    // The source name is the entry assembly's simple name, the text before the
                    // first comma of its full name.
                    _evtLogger.Source = Assembly.GetEntryAssembly().FullName.Split(',')[0];
                }
            }
        }
        /// <summary>
        /// Logger for Windows event log
        /// </summary>
        private static EventLog _evtLogger = null;
        /// <summary>
        /// Options
        /// </summary>
        private static PatchOptions _option = new PatchOptions();

        /// <summary>
        /// Output exception log to the evet log.
        /// </summary>
        /// <param name="ex">Exception details.</param>
        /// <param name="strMessage">The messages to be output.</param>
        /// <returns>True (Succeed) or False (Failed)</returns>
        public static bool outErrorLog(Exception ex, String strMessage)
        {
            if (ex == null || strMessage == null)
            {
                return false;
            }

            return outErrorLogInnerProc(ex.GetType().ToString(), strMessage, ex.StackTrace);
        }

        /// <summary>
        /// Output error log to the evet log.
        /// </summary>
        /// <param name="strMessage">The messages to be output.</param>
        /// <returns>True (Succeed) or False (Failed)</returns>
        public static bool outErrorLog(String strMessage)
        {           
            if (strMessage == null)
            {
                return false;
            }

            return outErrorLogInnerProc(String.Empty, strMessage, String.Empty);
        }

        /// <summary>
        /// Output information log to the evet log.
        /// </summary>
        /// <param name="strMessage">The messages to be output.</param>
        /// <returns>True (Succeed) or False (Failed)</returns>
        public static bool outInfoLog(String strMessage)
        {
            if (strMessage == null)
            {
                return false;
            }

            return outInfoLogInnerProc(strMessage);
        }

        /// <summary>
        /// Output error log to the event log.
        /// </summary>
        /// <param name="strExType">Exception type</param>
        /// <param name="strMsg">Message</param>
        /// <param name="strStackTrace">Stack trace details</param>
        /// <returns>True (Succeed) or False (Failed)</returns>
        private static bool outErrorLogInnerProc(string strExType, string strMsg, string strStackTrace)
        {
            lock (evtlogLock)
            {
                // With no logger, nothing is written and false is returned, so callers can run
                // with logging off.
                if (_evtLogger != null)
                {
                    EventLogEntryType logType = EventLogEntryType.Error;
                    // Empty exception type and stack trace still produce their headings, so every
                    // error entry has the same three-section layout.
                    String logMsg = String.Format("【Exception】\n{0}\n【Message】\n{1}\n【StackTrace】\n{2}", strExType, strMsg, strStackTrace);
                    _evtLogger.WriteEntry(logMsg, logType);
                    return true;
                }
        }

            return false;
        }

        /// <summary>
        /// Output ifformation log to the event log.
        /// </summary>
        /// <param name="strMsg">Message</param>
        /// <returns>True (Succeed) or False (Failed)</returns>
        private static bool outInfoLogInnerProc(string strMsg)
        {
            // The same lock as error logging serialises all writes through the shared EventLog
            // instance.
            lock (evtlogLock)
            {
                if (_evtLogger != null)
                {
                    EventLogEntryType logType = EventLogEntryType.Information;
                    _evtLogger.WriteEntry(strMsg, logType);
                    return true;
                }
            }
            return false;
        }
    }
}
