/*
 * Provides an IsNullOrEmpty extension that treats a null sequence and a sequence with no elements
 * alike.
 */
namespace Telranix.MediaExpert.Editor
{
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;

    public static class EnumerableExtensions
    {
        [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "int", Justification = "The words reflect the intent of the method here")]
        [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "float", Justification = "The words reflect the intent of the method here")]
        [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "double", Justification = "The words reflect the intent of the method here")]
        [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "object", Justification = "The words reflect the intent of the method here")]
        public static bool IsNullOrEmpty<TSource>(this IEnumerable<TSource> source)
        {
            // Null short-circuits before Any is called. Any stops at the first element, so a long
            // or lazy sequence is not fully enumerated.
            return source == null || !source.Any();
        }
    }
}
