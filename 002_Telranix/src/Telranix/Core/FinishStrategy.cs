/*
 * Enum of three members, All, Any and AnyNotNull, valued 0 to 2.
 */
namespace Telranix.Core
{
    public enum FinishStrategy
    {
        All,
        Any,
        AnyNotNull,
    }
}
