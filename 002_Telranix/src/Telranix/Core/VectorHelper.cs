using System;
using System.Windows;

namespace Telranix.Core
{
    public static class VectorHelper
    {
        public static Vector Lerp(Vector vector1, Vector vector2, double alpha)
        {
            // Alpha is not clamped. 0 gives vector1, 1 gives vector2, and values outside [0, 1]
            // extrapolate.
            return vector1 + (alpha * (vector2 - vector1));
        }

        /// <summary>
        /// Fait le produit sacalaire pour deux vecteurs
        /// </summary>
        public static double DotProduct(Vector v1, Vector v2)
        {
            return (v1.X * v2.X + v1.Y * v2.Y);
        }
        public static double GetAngle(Vector v1, Vector v2)
        {
            // Vector is a struct, so normalising here leaves the caller's vectors unchanged.
            v1.Normalize();
            v2.Normalize();
            //faire le calcul du dot product
            double x1 = DotProduct(v1, v2);

            //calcule de l'acos pour avoir l'angle en radians
            double degrees = Math.Acos(Math.Min(Math.Max(x1, -1), 1));

            // NaN can still come through when either input has zero length, since normalising a
            // zero vector yields NaN.
            if (double.IsNaN(degrees))
            {
                throw new ArgumentException("angle est Nan !!");
            }

            //sending back the angle in rad
            return degrees;
        }

        /// <summary>
        /// Retourne le vecteur perpendiculaire
        /// </summary>
        public static Vector Perp(Vector vector)
        {
            return new Vector(-vector.Y, vector.X);
        }

        public static double PerpDot(Vector vector1, Vector vector2)
        { 
        // This is the negative of the usual 2D cross product: (1,0) with (0,1) gives -1.
        return vector1.X * -vector2.Y + vector1.Y * vector2.X; 
        }

        // Retourn la normal au deux point, avec le point1 et point2
        public static Vector Normal(Point point1, Point point2)
        {
            // This is (point2 - point1) rotated by +90°. Coincident points give NaN after
            // normalising.
            Vector normal = new Vector(point1.Y - point2.Y, point2.X - point1.X);
            normal.Normalize();
            return normal;
        }

        /// <summary>
        /// Returns the unit normal at point2: the perpendicular of the bisector of the two unit
        /// edge directions. If the edges point exactly opposite ways, the sum is zero and
        /// normalising gives NaN components.
        /// </summary>
        public static Vector Normal(Point point1, Point point2, Point point3)
        {

            //calcule du vecteur1 et du vecteur2
            Vector vector1 = point2 - point1;
            Vector vector2 = point3 - point2;

            //Normalise du vecteur1 et du vecteur2
            vector1.Normalize();
            vector2.Normalize();

            //Additionne des deux vecteurs
            Vector vectorSum = vector1 + vector2;

            //normalisation de la somme des vecteurs
            vectorSum.Normalize();

            //revoi le vecteur normal des deux vecteurs sommes.
            return new Vector(-vectorSum.Y, vectorSum.X);
        }

        public static Vector Normal2(Point point1, Point point2, Point point3)
        {
            Vector vector1 = point2 - point1;
            Vector vector2 = point3 - point2;

            vector1.Normalize();
            vector2.Normalize();

            Vector perpVector1 = Perp(vector1);
            Vector perpVector2 = Perp(vector2);

            Point p1 = point1 + perpVector1;
            Point p2 = point3 + perpVector2;

            // Each edge is shifted outward by one unit along its own perpendicular, so where the
            // shifted lines cross lies off point2 by the miter vector. Its length is not
            // normalised and grows as the turn gets sharper.
            Point? p = CollisionHelper.LineLineIntersect(p1, p1 + vector1, p2, p2 + vector2);

            if (p != null)
            {
                return p.Value - point2;
            }

            // The shifted lines have no intersection, typically when the edges are parallel, so
            // this falls back to the unit average of the two perpendiculars.
            Vector normal = perpVector1 + perpVector2;
            normal.Normalize();

            return normal;
        }
    }
}
