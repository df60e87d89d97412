/*
 * Extension methods that dispatch an IGetResult by pattern match: an IGetResultOk passes its
 * Variable to the success callback, and an IGetResultFail passes its FailError to the failure
 * callback. Handle and HandleAsync run one callback or none, while Select returns the value of the
 * callback it chose.
 */
using SyriVik.Snmp;

namespace TalraTra.Snmp.Definition.OperationResult
{
    public static class GetResultHandler
    {
        public static void Handle(this IGetResult result, Action<ISnmpVariable> onOk, Action<IFailError> onFail)
        {
            // A null result, or any IGetResult that is neither ok nor fail, matches no case, so no
            // callback runs and nothing is thrown.
            switch (result)
            {
                case IGetResultOk okResult:
                    onOk(okResult.Variable);
                    break;
                case IGetResultFail failResult:
                    onFail(failResult.FailError);
                    break;
            }
        }

        public static async Task HandleAsync(this IGetResult result, Func<ISnmpVariable, Task> onOk, Func<IFailError, Task> onFail)
        {
            switch (result)
            {
                case IGetResultOk okResult:
                    await onOk(okResult.Variable);
                    break;
                case IGetResultFail failResult:
                    await onFail(failResult.FailError);
                    break;
            }
        }

        public static T Select<T>(this IGetResult result, Func<ISnmpVariable, T> onOk, Func<IFailError, T> onFail, Func<T>? onNull = null)
        {
            switch (result)
            {
                case IGetResultOk okResult:
                    return onOk(okResult.Variable);
                case IGetResultFail failResult:
                    return onFail(failResult.FailError);
                default:
                    // Type patterns never match null, so a null result reaches this branch. It
                    // returns onNull() only when that callback was supplied; otherwise a null or
                    // unrecognised result throws.
                    return result == null && onNull != null
                        ? onNull()
                        : throw new ArgumentOutOfRangeException(nameof(result), "Unknown result");
            }
        }

        public static bool IsOk(this IGetResult result)
        {
            return result is IGetResultOk;
        }
    }
}
