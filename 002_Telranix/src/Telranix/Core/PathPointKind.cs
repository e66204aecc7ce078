/*
 * Int-backed enum with six members, StartPoint through Arc.
 */
using System.Windows;

namespace Telranix.Core
{
    public enum PathPointKind : int
    {
        StartPoint,
        Line,
        Bezier,
        QuadraticBezier,
        ControlPoint,
        Arc,
    }
}
