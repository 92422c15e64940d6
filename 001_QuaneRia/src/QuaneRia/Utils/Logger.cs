using log4net;

namespace QuaneRia.Utils {

    /// <summary>
    /// One shared log4net logger for the whole library. Call a configure method once before
    /// logging.
    /// </summary>
    internal class Logger {
        private static readonly ILog logger = LogManager.GetLogger(typeof(Logger));
        public static ILog GetLog() {
            return logger;
        }

        public static void UseXmlConfiguration() {
            // Reads the log4net settings from the application config file.
            log4net.Config.XmlConfigurator.Configure();

        }

        public static void UseBasicConfiguration() {
            // Sends all log output to the console with default layout.
            log4net.Config.BasicConfigurator.Configure();

        }

        public static void Info(string message) {
            logger.Info(message);
        }

        public static void Info(string message, System.Exception e) {
            logger.Info(message, e);
        }

        public static void Error(string message) {
            logger.Error(message);
        }

        public static void Error(string message, System.Exception e) {
            logger.Error(message, e);
        }
    }
}
