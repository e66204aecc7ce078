/*
 * Int-backed enum with three members: Front, Back and Intersecting.
 */
using System.Windows;

namespace System.Windows
{
    public enum PlaneIntersectionType : int
    {
        Front,
        Back,
        Intersecting
    }
}
