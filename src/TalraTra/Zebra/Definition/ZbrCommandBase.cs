/*
 * Abstract base for printer commands that pairs command text with a command type and leaves
 * sending and validating to subclasses.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace TalraTra.Zebra.Definition
{
    public abstract class ZbrCommandBase : IEquatable<ZbrCommandBase>, IEqualityComparer<ZbrCommandBase>
    {
        protected ZbrCommandBase(string commandText, ZbrCommandType commandType)
        {
            CommandText = commandText;
            CommandType = commandType;
        }

        public virtual string CommandText { get; init; }
        public ZbrCommandType CommandType { get; init; }
        /// <summary>
        /// The time value to Sleep/Delay this command
        /// </summary>
        public TimeSpan ReconnectAfter { get; protected set; }
        public abstract Task<bool> Send(ZebraComms stream, TimeSpan timeout, CancellationToken ct);
        /// <summary>
        /// If sent, indicates that this command will require client reconnection
        /// </summary>
        public bool RequiredReconnection => ReconnectAfter != TimeSpan.Zero;
        public override string ToString()
        {
            return $"[{CommandType}]: {GetType()}";
        }
        /// <summary>
        /// Equality looks only at CommandText, compared case-sensitively, and CommandType, so
        /// different subclasses with equal text and type count as equal and ReconnectAfter is
        /// ignored.
        /// </summary>
        public bool Equals(ZbrCommandBase other) => other != null && other.CommandText.Equals(CommandText) && other.CommandType == CommandType;
        public override bool Equals(object obj) => Equals(obj as ZbrCommandBase);
        public override int GetHashCode() => (int)CommandType + CommandText.GetHashCode();
        /// <summary>
        /// Lets any instance serve as a collection comparer; its own fields play no part, and two
        /// nulls count as equal.
        /// </summary>
        public bool Equals(ZbrCommandBase x, ZbrCommandBase y) => (x == null && y == null) || (x != null && x.Equals(y));
        public int GetHashCode(ZbrCommandBase obj) => obj.GetHashCode();
        public abstract Task<ZbrCommandResult> Validate(ZebraComms stream, TimeSpan timeout, CancellationToken ct);
    }
}
