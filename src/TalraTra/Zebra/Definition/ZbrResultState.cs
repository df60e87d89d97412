/*
 * Holds a base outcome with a success flag, a result type and a message, built through static
 * factories that pair true with Success and false with Failure. Every failure factory except
 * Exception goes through the private Failed helper, which supplies the fixed message text.
 */
using System.Diagnostics.CodeAnalysis;

namespace TalraTra.Zebra.Definition
{
    public record ZbrResultState(bool Result, ZbrResultType Type, string Message)
    {
        public static ZbrResultState Succeeded() =>
            new(true, ZbrResultType.Success, null);

        /// <summary>
        /// Success variants can still carry a Message, but ToString hides it, because a true Result
        /// prints only the Type.
        /// </summary>
        public static ZbrResultState SucceededUnSupported() =>
            new(true, ZbrResultType.Success, "Unsupported");

        public static ZbrResultState SucceededNotMatched(string expected) =>
            new(true, ZbrResultType.Success, "Value does not match the expected: " + expected);

        static ZbrResultState Failed(string message) =>
            new(false, ZbrResultType.Failure, message);

        public static ZbrResultState Exception(Exception ex) =>
            new(false, ZbrResultType.Failure, ex.Message);

        public static ZbrResultState Timeout() =>
            Failed("Timeout");

        public static ZbrResultState ConnectFailed() =>
            Failed("Connection failed");

        public static ZbrResultState Cancelled() =>
            Failed("Cancelled");

        public static ZbrResultState FailedValidation() =>
            Failed("Validation failed");

        public static ZbrResultState FailedValidationUnSupported() =>
            Failed("Validation failed: Unsupported setting");

        /// <summary>
        /// FailedValidationError("out of range") gives Message "Validation failed: out of range"
        /// and ToString "Failure: Validation failed: out of range".
        /// </summary>
        public static ZbrResultState FailedValidationError(string message) =>
            Failed("Validation failed: " + message);


        public static ZbrResultState NotProcessed() =>
            Failed("Not Processed");

        public override string ToString()
            => Result ? Type.ToString() : $"{Type}: {Message}";
    }
}
