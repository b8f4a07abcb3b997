/*
 * Exception whose message string.Format builds from a template and its arguments.
 */
using System;

namespace HockeyModules.Server
{
    class RoomException : Exception
    {
        public RoomException(string msg, params object[] args) : base(string.Format(msg, args)) { }
    }
}
