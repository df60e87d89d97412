namespace SyriVik.ServerAgent.Basic;

/// <summary>
/// A printer brand, named as in the discovery rules.
/// </summary>
public record Brand(string Name);
