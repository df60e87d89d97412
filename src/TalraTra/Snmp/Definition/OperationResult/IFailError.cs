/*
 * Concrete failure kinds behind IFailError, plus a helper that turns them into display text.
 * Unknown and timeout failures are single instances behind private constructors, reached through
 * Instance. Message and user-based security model failures are built through Create methods, while
 * the fixed messages come from shared static instances. FailErrorHelper.FailMessage chooses the
 * text by the error's runtime type.
 */
using SyriVik.Snmp;

namespace TalraTra.Snmp.Definition.OperationResult
{
    public class FailErrorUnknown : IFailError
    {
        private FailErrorUnknown()
        {
        }

        public static IFailError Instance = new FailErrorUnknown();
    }

    public class FailErrorTimeout : IFailError
    {
        private FailErrorTimeout()
        {
        }

        public static IFailError Instance = new FailErrorTimeout();
    }

    public class FailErrorMessage : IFailError
    {
        private FailErrorMessage(string? message)
        {
            Message = message;
        }

        public string? Message { get; }

        public static IFailError Create(string? message)
        {
            return new FailErrorMessage(message);
        }

        /// <summary>
        /// Returns the shared No_Result instance on every call instead of allocating a new error.
        /// </summary>
        public static IFailError Create_No_Result()
        {
            return No_Result;
        }

        public static IFailError Create_Not_Supported_Protocol()
        {
            return Not_Supported_Protocol;
        }

        /// <summary>
        /// A shared field, not a factory.
        /// </summary>
        public static IFailError No_Report =
            new FailErrorMessage("No initial reportEnvelop in WalkV3 GetReport");

        private static IFailError Not_Supported_Protocol = new FailErrorMessage("Not supported protocol");
        private static IFailError No_Result = new FailErrorMessage("No result");
    }

    public class FailErrorUserbasedSecurityModel : IFailError
    {
        private FailErrorUserbasedSecurityModel(UsmStat? usmStat)
        {
            UsmStat = usmStat;
        }

        public static IFailError Create(UsmStat? usmStat)
        {
            return new FailErrorUserbasedSecurityModel(usmStat);
        }

        public UsmStat? UsmStat { get; }
    }

    public static class FailErrorHelper
    {
        public static string FailMessage(IFailError failError)
        {
            switch (failError)
            {
                case FailErrorMessage failErrorMessage:
                    // A null message becomes the empty string, so this case never returns null.
                    return failErrorMessage.Message ?? "";
                case FailErrorUserbasedSecurityModel failUserbasedSecurityModel:
                    // When UsmStat is null, interpolation inserts nothing and the text ends after
                    // "Error ".
                    return $"User-based Security Model Error {failUserbasedSecurityModel.UsmStat}";
                case FailErrorTimeout:
                    return "TIMEOUT";
                // FailErrorUnknown and any other IFailError type have no case of their own and
                // produce the empty string.
                default:
                    return "";
            }
        }
    }
}
