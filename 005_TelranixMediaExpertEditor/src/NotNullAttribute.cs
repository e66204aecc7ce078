using System;

namespace Telranix.MediaExpert.Editor
{
    /// <summary>
    /// Marks a parameter, field or return value that is never null (a code-analysis annotation).
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.ReturnValue | AttributeTargets.Method)]
    public sealed class NotNullAttribute : Attribute
    {
    }
}
