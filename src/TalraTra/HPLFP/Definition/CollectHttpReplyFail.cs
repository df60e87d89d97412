/*
 * Represents a failed collect reply, and its nested WithException subclass also carries the
 * exception behind the failure.
 */
using System;

namespace TalraTra.HPLFP.Definition
{
    public class CollectHttpReplyFail : ICollectHttpReply
    {

        public CollectHttpReplyFail()
        {
        }

        public class WithException : CollectHttpReplyFail
        {
            public WithException(Exception failException)
            {
                FailException = failException;
            }

            public Exception FailException { get; }
        }


    }
}
