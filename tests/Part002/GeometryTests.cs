/*
 * Checks GeometryHelper's closest-point hit tests and the SafeInverse matrix extension against
 * hand-computed points. Each expected value can be traced from the matrix and points built in the
 * test.
 */
using System.Windows;
using System.Windows.Media;
using Telranix.Core;
using Xunit;

namespace BRAVATRO.Tests
{
    public class Part002GeometryTests
    {
        [Fact]
        public void HitTestOnATransformedSegmentMeasuresInTransformedSpace()
        {
            // The segment (0,0)-(10,0) is drawn twice as large: (0,0)-(20,0).
            var scale = new Matrix(2, 0, 0, 2, 0, 0);
            double parameter, distanceSquared;
            Point closest;

            // The scaled segment runs from (0,0) to (20,0). The query point (10,1) projects
            // halfway along it, so the parameter is 0.5. The closest point comes back in
            // untransformed space as (5,0). Its image (10,0) lies 1 from the query, so
            // distanceSquared is 1, and the call reports a hit with tolerance 4.
            bool hit = GeometryHelper.GetClosestPointOnTransformedLineSegment(new Point(10, 1), new Point(0, 0), new Point(10, 0), scale, 4, out parameter, out closest, out distanceSquared);

            Assert.True(hit);
            Assert.Equal(0.5, parameter, 9);
            Assert.Equal(new Point(5, 0), closest);
            Assert.Equal(1, distanceSquared, 9);

            // Beyond the end the point is clamped to b, and too far away to hit.
            Assert.False(GeometryHelper.GetClosestPointOnTransformedLineSegment(new Point(30, 0), new Point(0, 0), new Point(10, 0), scale, 4, out parameter, out closest, out distanceSquared));
            Assert.Equal(1, parameter);
            Assert.Equal(new Point(10, 0), closest);

            // A zero-length segment is the single point a.
            GeometryHelper.GetClosestPointOnLineSegment(new Point(3, 4), new Point(1, 1), new Point(1, 1), 1, out parameter, out closest, out distanceSquared);
            Assert.Equal(0, parameter);
            // (3,4) against the point (1,1): dx = 2 and dy = 3, so 4 + 9 = 13.
            Assert.Equal(13, distanceSquared, 9);
        }

        [Fact]
        public void SafeInverseOfASingularMatrixKeepsTheLongerAxis()
        {
            // Axes are X (2,0) and Y (0,0), with offset (5,0), so the determinant is 0. The
            // expected inverse undoes X as x' = (x - 5) / 2 and passes Y through unchanged.
            var singular = new Matrix(2, 0, 0, 0, 5, 0);

            Matrix inverse = singular.SafeInverse();

            Assert.Equal(new Point(0, 0), inverse.Transform(new Point(5, 0)));
            Assert.Equal(new Vector(0.5, 0), inverse.Transform(new Vector(1, 0)));
            Assert.Equal(new Vector(0, 1), new Vector(0, 1) * inverse);
        }
    }
}
