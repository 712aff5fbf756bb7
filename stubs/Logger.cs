// Stand-in for the product's logger assembly (Torritix.SupportAssist.Client.Logger): each entry is
// written to standard error as its level, the logging type and the message.
using System;

namespace Torritix.SupportAssist.Client.Logger
{
    /// <summary>
    /// Logger of one type
    /// </summary>
    public interface ILogger
    {
        void Debug(string message);
        void Info(string message);
        void Warning(string message);
        void Error(string message);
    }

    /// <summary>
    /// Hands out loggers
    /// </summary>
    public static class LogManager
    {
        public static ILogger GetLogger(Type type)
        {
            return new StandardErrorLogger(type);
        }

        private sealed class StandardErrorLogger : ILogger
        {
            private readonly Type type;

            public StandardErrorLogger(Type type)
            {
                this.type = type;
            }

            public void Debug(string message) => Write("DEBUG", message);
            public void Info(string message) => Write("INFO", message);
            public void Warning(string message) => Write("WARN", message);
            public void Error(string message) => Write("ERROR", message);

            private void Write(string level, string message)
            {
                Console.Error.WriteLine($"{level} {type.Name}: {message}");
            }
        }
    }
}
