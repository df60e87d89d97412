namespace TalraTra.HPLFP;

/// <summary>
/// Body of a page fetched with a success status.
/// </summary>
internal record GetPageResult(string Body);
