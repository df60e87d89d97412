namespace TalraTra.HPLFP.Definition
{
    /// <summary>
    /// Reply of a collection: CollectHttpReplyOk or CollectHttpReplyFail.
    /// </summary>
    public interface ICollectHttpReply
    {
    }
}
