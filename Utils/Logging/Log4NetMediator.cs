using log4net;

namespace Utils.Logging
{
    public static class Log4NetMediator
    {
        /// <summary>
        /// The application's logger.
        /// </summary>
        public static ILog Logger { get; } = LogManager.GetLogger(typeof(Log4NetMediator));
    }
}
