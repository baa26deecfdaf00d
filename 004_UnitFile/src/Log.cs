/*
 * Forwards string messages at five severity levels to one static log4net logger, shared by every
 * caller of these methods.
 */
using System;
using log4net;

namespace UnitFile
{
    class Log
    {
        /// <summary>
        /// DeclaringType resolves to Log itself here, so every message is logged under this class's
        /// name, not the caller's.
        /// </summary>
        private static ILog logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        public static void debug(String debug)
        {
            logger.Debug(debug);
        }

        public static void info(String info)
        {
            logger.Info(info);
        }

        public static void warn(String warn)
        {
            logger.Warn(warn);
        }

        public static void error(String error)
        {
            logger.Error(error);
        }

        public static void fatal(String fatal)
        {
            logger.Fatal(fatal);
        }

    }

}
