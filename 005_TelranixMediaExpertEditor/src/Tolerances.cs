using System;
using System.Windows;

namespace Telranix.MediaExpert.Editor
{
	public static class Tolerances
	{
		// dbl_epsilon is defined in C99/IEEE754 as being 2.2204460492503131e-16. Both literals map exactly to the same 64-bit double-precision format.
		internal const double DBL_EPSILON = 2.2204460492503131E-16;

		/// <summary>
		/// Returns true if value1 and value2 are quite close
		/// </summary>
		public static bool AreClose( double value1, double value2 )
		{
			//in case they are Infinities (then epsilon check does not work)
			if( value1 == value2 )
				return true;
			// This computes (|value1-value2| / (|value1| + |value2| + 10.0)) < DBL_EPSILON
			double eps = (System.Math.Abs( value1 ) + System.Math.Abs( value2 ) + 10.0) * DBL_EPSILON;
			// Tolerance scales with magnitude: for values near 1000 eps is about 1010 * 2.2e-16,
			// roughly 2.2e-13; near zero it never drops below 10 * DBL_EPSILON.
			double delta = value1 - value2;
			// Strict comparisons, so a difference exactly equal to eps is not close; a NaN on
			// either side makes both tests false.
			return ( -eps < delta ) && ( eps > delta );
		}

		/// <summary>
		/// Returns true if 2 points, interpreted as vectors, are nearly identical.
		/// </summary>
		public static bool AreClose( Point point1, Point point2 )
		{
			return AreClose( point1.X, point2.X ) && AreClose( point1.Y, point2.Y );
		}

		/// <summary>
		/// Returns true of two rects are quite close
		/// </summary>
		public static bool AreClose( Rect rect1, Rect rect2 )
		{
			// Each component is compared with its own relative tolerance, so one large coordinate
			// does not loosen the check on the others.
			return AreClose( rect1.Size, rect2.Size )
				&& AreClose( rect1.Location, rect2.Location );
		}

		/// <summary>
		/// Returns true if 2 sizes are quite close
		/// </summary>
		public static bool AreClose( Size size1, Size size2 )
		{
			return AreClose( size1.Width, size2.Width ) && AreClose( size1.Height, size2.Height );
		}

		/// <summary>
		/// Returns true if 2 vectors are quite close
		/// </summary>
		public static bool AreClose( Vector v1, Vector v2 )
		{
			return AreClose( v1.X, v2.X ) && AreClose( v1.Y, v2.Y );
		}

		/// <summary>
		/// Quick little function to determine if a number is near zero.  This does not account
		/// for magnitude.
		/// </summary>
		public static bool NearZero( double d )
		{
			// Fixed absolute bound of about 2.2e-15, so a tiny but nonzero value still counts as
			// zero.
			return System.Math.Abs( d ) < ( DBL_EPSILON * 10.0 );
		}
	}
}
