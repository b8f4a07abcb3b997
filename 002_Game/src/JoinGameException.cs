/*
 * Exception whose message is built by formatting a template string with the supplied arguments.
 */
using System;
using JetBrains.Annotations;

namespace Game {
    public class JoinGameException : Exception {
        /// <summary>
        /// A placeholder index past the end of args makes string.Format throw FormatException.
        /// </summary>
        [StringFormatMethod("msg")]
        public JoinGameException(string msg, [NotNull] params object[] args) : base(string.Format(msg, args)) {}
    }
}
