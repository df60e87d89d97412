using System;

namespace TalraTra.Zebra.Definition;

/// <summary>
/// Names the command a settings record stands for.
/// </summary>
[AttributeUsage(AttributeTargets.Class)]
public class CommandAttribute : Attribute
{
    public CommandAttribute(string name)
    {
        Name = name;
    }

    public string Name { get; }
}
