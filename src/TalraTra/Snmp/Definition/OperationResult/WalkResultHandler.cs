/*
 * Extension methods that dispatch an IWalkResult to caller callbacks. An IWalkResultOk can carry a
 * FailError alongside its Variables, which marks a walk that stopped partway, and the overloads
 * differ in how they route that partial case. The three-callback Handle and Select keep the
 * collected variables through onPartialOk, whereas the two-callback Handle and HandleAsync treat a
 * partial walk as a plain failure.
 */
using SyriVik.Snmp;

namespace TalraTra.Snmp.Definition.OperationResult
{
    public static class WalkResultHandler
    {
        public static void Handle(this IWalkResult result, Action<IList<ISnmpVariable>> onOk, Action<IList<ISnmpVariable>, IFailError> onPartialOk, Action<IFailError> onFail)
        {
            // A null or unrecognised result matches no case and falls through silently, unlike
            // Select, which throws.
            switch (result)
            {
                case IWalkResultOk okResult:
                    // A non-null FailError on an ok result marks a partial walk, so the variables
                    // gathered so far are passed together with the error.
                    if (okResult.FailError != null)
                    {
                        onPartialOk(okResult.Variables, okResult.FailError);
                    }
                    else
                    {
                        onOk(okResult.Variables);
                    }
                    break;
                case IWalkResultFail failResult:
                    onFail(failResult.FailError);
                    break;
            }
        }

        public static void Handle(this IWalkResult result, Action<IList<ISnmpVariable>> onOk, Action<IFailError> onFail)
        {
            switch (result)
            {
                case IWalkResultOk okResult:
                    // In this overload a partial walk reports only its error: the variables
                    // already collected are dropped and onOk is not called.
                    if (okResult.FailError != null)
                    {
                        onFail(okResult.FailError);
                    }
                    else
                    {
                        onOk(okResult.Variables);
                    }
                    break;
                case IWalkResultFail failResult:
                    onFail(failResult.FailError);
                    break;
            }
        }

        /// <summary>
        /// The tasks returned by the callbacks are awaited, but their results are discarded.
        /// </summary>
        public static async Task HandleAsync(this IWalkResult result, Func<IList<ISnmpVariable>, Task<IList<ISnmpVariable>>> onOk, Func<IFailError, Task<IFailError>> onFail)
        {
            switch (result)
            {
                case IWalkResultOk okResult:
                    if (okResult.FailError != null)
                    {
                        await onFail(okResult.FailError);
                    }
                    else
                    {
                        await onOk(okResult.Variables);
                    }
                    break;
                case IWalkResultFail failResult:
                    await onFail(failResult.FailError);
                    break;
            }
        }

        public static T Select<T>(this IWalkResult result, Func<IList<ISnmpVariable>, T> onOk, Func<IList<ISnmpVariable>,IFailError, T> onPartialOk, Func<IFailError, T> onFail, Func<T>? onNull = null)
        {
            switch (result)
            {
                case IWalkResultOk okResult:
                    if (okResult.FailError != null)
                    {
                        return onPartialOk(okResult.Variables, okResult.FailError);
                    }
                    return onOk(okResult.Variables);
                case IWalkResultFail failResult:
                    return onFail(failResult.FailError);
                default:
                    // As in the get-result Select, onNull runs only for a null result when it was
                    // supplied; otherwise an ArgumentOutOfRangeException is thrown.
                    return result == null && onNull != null
                        ? onNull()
                        : throw new ArgumentOutOfRangeException(nameof(result), "Unknown result");
            }
        }
    }
}
