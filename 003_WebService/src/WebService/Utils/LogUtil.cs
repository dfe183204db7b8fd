using System;
using System.Web;
using log4net;
using System.Reflection;
using System.Web.Script.Serialization;

namespace WebService.Utils
{
    /// <summary>
    /// Writes through a single named log4net logger, prefixing each entry with the caller's class
    /// and method name.
    /// </summary>
    public class LogUtil
    {
        /// <summary>
        /// Name to use when logging.
        /// Makes it easier to filter in log files
        /// </summary>
        private const string LoggerName = "EvraFenAPIRequestProcess";

        /// <summary>
        /// Object reference for thread synchronisation of log writing
        /// </summary>
        private static object _synRoot = new object();

        /// <summary>
        /// Write a warning message to the log file with the name of the calling method.
        /// 
        /// The message written to the log file is:
        /// '{class of calling method}_{name of calling method}_{message}'
        /// </summary>
        /// <param name="method">Calling method</param>
        /// <param name="message">Message to write to log file</param>
        public static void LogWarning(MethodBase method, string message)
        {
            // Written at Info level, so a level filter cannot separate warnings from info entries.
            LogInfo(method, message);
        }

        /// <summary>
        /// Write an info message to the log file with the name of the calling method.
        /// 
        /// The message written to the log file is:
        /// '{class of calling method}_{name of calling method}_{message}'
        /// </summary>
        /// <param name="method">Calling method</param>
        /// <param name="message">Message to write to log file</param>
        public static void LogInfo(MethodBase method, string message)
        {
            ILog _log = LogManager.GetLogger(LoggerName);
            // method must not be null. A call from Shop.OrderService.Save with "done" logs
            // "Shop.OrderService_Save_done".
            string prefix = method.ReflectedType.FullName + "_" + method.Name + "_";

            try
            {
                // The lock serialises writes across threads. A failure inside it is logged at
                // Error instead of propagating.
                lock (_synRoot)
                {
                    _log.Info(prefix + message);
                }
            }
            catch (Exception ex2)
            {
                _log.Error("Problem in Writing Info Log " + ex2.ToString());
            }
        }

        /// <summary>
        /// Write an info message to the log file with the name of the calling method.
        /// 
        /// The message written to the log file is:
        /// '{class of calling method}_{name of calling method}_{message}'
        /// </summary>
        /// <param name="method">Calling method</param>
        /// <param name="obj">OBject to write to log file</param>
        public static void LogObject(MethodBase method, object obj)
        {
            ILog _log = LogManager.GetLogger(LoggerName);
            // The double underscore marks object entries apart from plain messages.
            string prefix = method.ReflectedType.FullName + "_" + method.Name + "__";

            try
            {
                lock (_synRoot)
                {
                    // Serialisation happens inside the lock, so large objects hold up other
                    // writers. A cyclic object throws and ends up as an Error entry.
                    JavaScriptSerializer jSearializer = new JavaScriptSerializer();
                    string obj1 = jSearializer.Serialize(obj);
                    _log.Info(prefix + obj1);
                }
            }
            catch (Exception ex2)
            {
                _log.Error("Problem in Writing Object Log " + Convert.ToString(ex2));
            }
        }
    }
}
