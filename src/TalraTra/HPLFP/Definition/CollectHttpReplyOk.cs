/*
 * Represents a successful collect reply that carries the collected payload of type T as Data.
 */
namespace TalraTra.HPLFP.Definition
{
    public record CollectHttpReplyOk<T>(T Data) : ICollectHttpReply;
}
