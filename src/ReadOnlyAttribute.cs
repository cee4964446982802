using System;

/// <summary>
/// Marks a field the inspector shows but does not let edit; it has no effect at run time.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class ReadOnlyAttribute : Attribute
{
}
