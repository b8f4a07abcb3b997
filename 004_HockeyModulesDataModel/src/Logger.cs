using System;

namespace HockeyModules
{
    /// <summary>
    /// Writes trace lines to standard output and errors to standard error. A message with no
    /// arguments is written as it is, so braces in it need no escaping.
    /// </summary>
    public static class Logger
    {
        public static void Trace(string format, params object[] args)
        {
            Console.Out.WriteLine(Format(format, args));
        }

        public static void Error(string format, params object[] args)
        {
            Console.Error.WriteLine(Format(format, args));
        }

        private static string Format(string format, object[] args)
        {
            return args == null || args.Length == 0 ? format : string.Format(format, args);
        }
    }
}
