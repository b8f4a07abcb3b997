/*
 * Exception whose message is built by formatting a template string with the supplied arguments.
 */
using System;
using JetBrains.Annotations;

namespace Game {
    public class LeaveGameException : Exception {
        /// <summary>
        /// The attribute lets analyzers check that msg placeholders match the args passed.
        /// </summary>
        [StringFormatMethod("msg")]
        public LeaveGameException(string msg, [NotNull] params object[] args) : base(string.Format(msg, args)) {}
    }
}
