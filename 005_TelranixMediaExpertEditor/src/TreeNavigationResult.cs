using System.Linq;

namespace Telranix.MediaExpert.Editor
{
    /// <summary>
    /// Describes possible navigation strategies from the current tree node.
    /// </summary>
    public enum TreeNavigationResult
    {
        /// <summary>
        /// Continue to the next node.
        /// </summary>
        Continue = 0,
        /// <summary>
        /// Continue to the current node's children.
        /// </summary>
        ContinueWithChild = 1,
        /// <summary>
        /// Stops the tree search.
        /// </summary>
        Stop = 2,
        /// <summary>
        /// Continue to the next node, skipping the current node's children.
        /// </summary>
        SkipThisBranch = 3
    }
}
