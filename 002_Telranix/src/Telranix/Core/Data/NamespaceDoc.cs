namespace Telranix.Core.Data
{
    /// <summary>
    /// Marks the Telranix.Core.Data namespace: design surface files import it (using lines of the
    /// first commit) but read no name from it, so it holds nothing else.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}
