/*
 * Wraps a log4net ILog obtained for one type and forwards each level call to it unchanged. Callers
 * hold only this class, not log4net types.
 */
using log4net;
using System;

namespace CapPerformer.Other
{
    public class Logger
    {
        private readonly ILog logger;

        public Logger(Type type)
        {
            // log4net names this logger after the type's full name, and its configuration matches
            // that name to choose levels and appenders.
            logger = LogManager.GetLogger(type);
        }

        public void Debug(object message)
        {
            logger.Debug(message);
        }

        /// <summary>
        /// The exception overloads hand the exception to log4net, which renders it after the
        /// message.
        /// </summary>
        public void Debug(object message, Exception exception)
        {
            logger.Debug(message, exception);
        }

        public void Error(object message)
        {
            logger.Error(message);
        }

        public void Error(object message, Exception exception)
        {
            logger.Error(message, exception);
        }

        public void Fatal(object message)
        {
            logger.Fatal(message);
        }

        public void Fatal(object message, Exception exception)
        {
            logger.Fatal(message, exception);
        }

        public void Info(object message)
        {
            logger.Info(message);
        }

        public void Info(object message, Exception exception)
        {
            logger.Info(message, exception);
        }
    }
}
