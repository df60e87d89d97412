using SyriVik.Snmp;

namespace TalraTra.Snmp.Definition.OperationResult
{
    /// <summary>
    /// Why a get or walk failed.
    /// </summary>
    public interface IFailError
    {
    }

    /// <summary>
    /// The usmStats counter a v3 report names (RFC 3414, 1.3.6.1.6.3.15.1.1.N.0).
    /// </summary>
    public enum UsmStat
    {
        UnsupportedSecLevels = 1,
        NotInTimeWindows = 2,
        UnknownUserNames = 3,
        UnknownEngineIDs = 4,
        WrongDigests = 5,
        DecryptionErrors = 6
    }

    public interface IGetResult
    {
    }

    public interface IGetResultOk : IGetResult
    {
        ISnmpVariable Variable { get; }
    }

    public interface IGetResultFail : IGetResult
    {
        IFailError FailError { get; }
    }

    public static class GetResult
    {
        private sealed record OkResult(ISnmpVariable Variable) : IGetResultOk;

        private sealed record FailResult(IFailError FailError) : IGetResultFail;

        public static class Factory
        {
            public static IGetResult Ok(ISnmpVariable variable) => new OkResult(variable);

            public static IGetResult Fail() => new FailResult(FailErrorUnknown.Instance);

            public static IGetResult Fail(IFailError failError) => new FailResult(failError);

            /// <summary>
            /// The device answered v3 with a report naming no usmStats counter.
            /// </summary>
            public static IGetResult HasV3ButFail() => Usm(null);

            public static IGetResult HasV3UnsupportedSecurityLevel_1() => Usm(UsmStat.UnsupportedSecLevels);

            public static IGetResult HasV3ButUnknownSecurityName_3() => Usm(UsmStat.UnknownUserNames);

            public static IGetResult HasV3UnknownEngineId_4() => Usm(UsmStat.UnknownEngineIDs);

            public static IGetResult HasV3ButAuthenticationFailure_5() => Usm(UsmStat.WrongDigests);

            public static IGetResult HasV3DecryptionError_6() => Usm(UsmStat.DecryptionErrors);

            private static IGetResult Usm(UsmStat? usmStat) => new FailResult(FailErrorUserbasedSecurityModel.Create(usmStat));
        }
    }

    public interface IWalkResult
    {
    }

    /// <summary>
    /// A FailError here means the walk stopped part way.
    /// </summary>
    public interface IWalkResultOk : IWalkResult
    {
        IList<ISnmpVariable> Variables { get; }
        IFailError? FailError { get; }
    }

    public interface IWalkResultFail : IWalkResult
    {
        IFailError FailError { get; }
    }

    public static class WalkResult
    {
        private sealed record OkResult(IList<ISnmpVariable> Variables, IFailError? FailError) : IWalkResultOk;

        private sealed record FailResult(IFailError FailError) : IWalkResultFail;

        public static class Factory
        {
            public static IWalkResult Ok(IList<ISnmpVariable> variables, IFailError? failError = null) => new OkResult(variables, failError);

            /// <summary>
            /// Without a reason the failure is FailErrorUnknown.
            /// </summary>
            public static IWalkResult Fail(IFailError? failError = null) => new FailResult(failError ?? FailErrorUnknown.Instance);
        }
    }
}
