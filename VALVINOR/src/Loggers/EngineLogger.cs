using System;

namespace VALVINOR.Loggers
{
    /// <summary>
    /// The engine's log, written through an NLog logger.
    /// </summary>
    public class EngineLogger
    {
        private readonly NLog.ILogger _logger;

        public EngineLogger(NLog.ILogger logger)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        }

        /// <summary>
        /// The exception, when given, is logged with the message.
        /// </summary>
        public void Error(string message, Exception exception = null) => _logger.Error(exception, message);
    }
}
