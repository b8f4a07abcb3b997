/*
 * Exception whose message is composed by string.Format from a template and arguments.
 */
using System;

namespace HockeyModules.Server
{
    class AdminCommandException : Exception
    {
        public AdminCommandException(string msg, params object[] args) : base(string.Format(msg, args)) { }
    }
}
