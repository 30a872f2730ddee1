// Stand-in for the maker's ALVEDOR.Logging library, which is not to be had here: the logger that
// the service's classes take, built on NLog and writing to the console.
using System;
using NLog;
using NLog.Targets;

namespace ALVEDOR.Logging
{
    public interface ILogger
    {
        void LogTrace(string message);
        void LogDebug(string message);
        void LogInfo(string message);
        void LogWarning(string message);
        void LogWarning(Exception exception, string message);
        void LogError(string message);
        void LogError(Exception exception, string message);
        LogFactory GetLogFactory();
    }
}

namespace ALVEDOR.Logging.Contracts
{
    /// <summary>
    /// Writes through NLog's shared factory, set up once with a console target from Info upwards.
    /// </summary>
    public class NLogLogger : ILogger
    {
        private readonly Logger _logger;

        static NLogLogger()
        {
            LogManager.Setup().LoadConfiguration(c => c.ForLogger(LogLevel.Info).WriteTo(new ConsoleTarget("console")
            {
                Layout = "${longdate} ${level:uppercase=true} ${message}${onexception:${newline}${exception:format=tostring}}"
            }));
        }

        public NLogLogger(string name)
        {
            _logger = LogManager.GetLogger(name);
        }

        public void LogTrace(string message) => _logger.Trace(message);
        public void LogDebug(string message) => _logger.Debug(message);
        public void LogInfo(string message) => _logger.Info(message);
        public void LogWarning(string message) => _logger.Warn(message);
        public void LogWarning(Exception exception, string message) => _logger.Warn(exception, message);
        public void LogError(string message) => _logger.Error(message);
        public void LogError(Exception exception, string message) => _logger.Error(exception, message);
        public LogFactory GetLogFactory() => LogManager.LogFactory;
    }
}
