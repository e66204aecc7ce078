using System.Windows.Media;

namespace System.Windows
{
    /// <summary>
    /// TransformHelper provides additional functionality for Transforms with respect to Rich Manipulation.
    /// </summary>
    public static class TransformHelper
    {
        #region IsIdentity

        /// <summary>
        /// Indicates whether or not the specified transform is the identity transfomr.
        /// </summary>
        /// <param name="transform">The transform to evaluate.</param>
        /// <returns>Whether or not the specified transform is the identity transform.</returns>
        public static bool IsIdentity(this Transform transform)
        {
            // Each known transform type is checked against its own identity values, using exact
            // equality, so a scale of 0.9999999 is not identity.
            var matrixTransform = transform as MatrixTransform;
            if (matrixTransform != null)
                return matrixTransform.Matrix.IsIdentity;

            var translateTransform = transform as TranslateTransform;
            if (translateTransform != null)
                return (translateTransform.X == 0 && translateTransform.Y == 0);

            var scaleTransform = transform as ScaleTransform;
            if (scaleTransform != null)
                return (scaleTransform.ScaleX == 1 && scaleTransform.ScaleY == 1);

            var rotateTransform = transform as RotateTransform;
            if (rotateTransform != null)
                return (rotateTransform.Angle == 0);

            var skewTransform = transform as SkewTransform;
            if (skewTransform != null)
                return (skewTransform.AngleX == 0 && skewTransform.AngleY == 0);

            // An empty or null child list counts as identity; otherwise every child must be
            // identity, checked recursively.
            var transformGroup = transform as TransformGroup;
            if (transformGroup != null)
            {
                TransformCollection transforms = transformGroup.Children;

                if (transforms != null && transforms.Count != 0)
                {
                    int count = transforms.Count;
                    for (int i = 0; i < count; i++)
                    {
                        if (!transforms[i].IsIdentity())
                            return false;
                    }
                }
                return true;
            }

            // Any other Transform subclass is rejected rather than evaluated through its matrix.
            throw new NotSupportedException("transform");
        }

        #endregion

        #region Extraction methods

        /// <summary>
        /// Gets the current Scale on a CompositeTransform.
        /// </summary>
        /// <returns>The scale currently applied to a CompositeTransform.</returns>
        public static Vector Scale(this CompositeTransform transform)
        {
            return new Vector(transform.ScaleX, transform.ScaleY);
        }

        /// <summary>
        /// Gets the current Skew on a CompositeTransform.
        /// </summary>
        /// <returns>The skew currently applied to a CompositeTransform.</returns>
        public static Vector Skew(this CompositeTransform transform)
        {
            return new Vector(transform.SkewX, transform.SkewY);
        }

        /// <summary>
        /// Gets the current translation on a CompositeTransform.
        /// </summary>
        /// <returns>The skew currently applied to a CompositeTransform.</returns>
        public static Vector Translate(this CompositeTransform transform)
        {
            return new Vector(transform.TranslateX, transform.TranslateY);
        }

        #endregion

        #region CompositeTransform Conversion

        /// <summary>
        /// Converts an arbitrary Transform to a CompositeTransform.
        /// </summary>
        /// <param name="transform">The Transform to convert.</param>
        /// <returns>The converted CompositeTransform.</returns>
        public static CompositeTransform ConvertToCompositeTransform(this Transform transform)
        {
            // A null transform converts to null instead of throwing.
            if (transform == null)
                return null;

            // The single-transform cases copy only the fields that type has; everything else keeps
            // the defaults of a new CompositeTransform.
            var translateTransform = transform as TranslateTransform;
            if (translateTransform != null)
            {
                return new CompositeTransform
                {
                    TranslateX = translateTransform.X,
                    TranslateY = translateTransform.Y
                };
            }

            var rotateTransform = transform as RotateTransform;
            if (rotateTransform != null)
            {
                return new CompositeTransform
                {
                    CenterX = rotateTransform.CenterX,
                    CenterY = rotateTransform.CenterY,
                    Rotation = rotateTransform.Angle
                };
            }

            var scaleTransform = transform as ScaleTransform;
            if (scaleTransform != null)
            {
                return new CompositeTransform
                {
                    CenterX = scaleTransform.CenterX,
                    CenterY = scaleTransform.CenterY,
                    ScaleX = scaleTransform.ScaleX,
                    ScaleY = scaleTransform.ScaleY
                };
            }

            var skewTransform = transform as SkewTransform;
            if (skewTransform != null)
            {
                return new CompositeTransform
                {
                    CenterX = skewTransform.CenterX,
                    CenterY = skewTransform.CenterY,
                    SkewX = skewTransform.AngleX,
                    SkewY = skewTransform.AngleY
                };
            }

            var transformGroup = transform as TransformGroup;
            // The fast path requires every center to be zero, since the composite forces one
            // shared center; groups with centers fall through to matrix decomposition.
            if (transformGroup != null && transformGroup.Children.Count == 4)
            {
                // If the transform is a composite with a scale, skew, rotate, and translate 
                // (that are in that order), then we can convert it to a composite transform trivially.
                var scale = transformGroup.Children[0] as ScaleTransform;
                var skew = transformGroup.Children[1] as SkewTransform;
                var rotate = transformGroup.Children[2] as RotateTransform;
                var translate = transformGroup.Children[3] as TranslateTransform;
                if (scale != null && skew != null && rotate != null && translate != null
                    && scale.CenterX == 0 && scale.CenterY == 0
                    && skew.CenterX == 0 && skew.CenterY == 0
                    && rotate.CenterX == 0 && rotate.CenterY == 0)
                {
                    return new CompositeTransform
                    {
                        Rotation = rotate.Angle,
                        ScaleX = scale.ScaleX,
                        ScaleY = scale.ScaleY,
                        SkewX = skew.AngleX,
                        SkewY = skew.AngleY,
                        TranslateX = translate.X,
                        TranslateY = translate.Y
                    };
                }
            }

            // Any other transform, including groups in a different order, is decomposed from its
            // combined matrix, so centers come back as zero and are folded into the translation.
            return transform.Value.ConvertToCompositeTransform();
        } 

        /// <summary>
        /// The method decomposes a matrix into a CompositeTransform.
        /// </summary>
        /// <param name="matrix">The matrix that is being decomposed.</param>
        /// <returns>The decomposed CompositeTransform.</returns>
        public static CompositeTransform ConvertToCompositeTransform(this Matrix matrix)
        {
            // The identity matrix returns a default transform with scale 1 and everything else
            // zero.
            var transform = new CompositeTransform();
            if (!matrix.IsIdentity)
            {
                // We calculate this assuming no projection manipulation. Stated a different way, no transform rotates more than 90 degress on both axes. 
                // This means that we can calculate the sign of the scales and shears using geometry.

                // The transformed x and y axes can be separately transformed, decomposing the matrix transform.
                var transformedXAxis = MathExtentions.BasisX(matrix);
                // The basis vectors are the images of the unit x and y axes under the matrix,
                // without translation.
                var transformedYAxis = MathExtentions.BasisY(matrix);

                // Translation is row 3, columns 1 and 2. The row is the row vector of the void matrix, and the column selects the row vector element.
                transform.TranslateX = matrix.OffsetX;
                transform.TranslateY = matrix.OffsetY;

                // Scale factor is the vector length of the row. Units are measured exlusively by the row vector.
                transform.ScaleX = transformedXAxis.Length;
                transform.ScaleY = transformedYAxis.Length;

                // A zero-length axis means the matrix collapses that direction, so no angle can be
                // measured from it.
                bool xAxisNotNull = !DoubleExtensions.IsZero(transformedXAxis.LengthSquared);
                bool yAxisNotNull = !DoubleExtensions.IsZero(transformedYAxis.LengthSquared);

                // The skew angles are the angles of the rotated axes from their original axes.
                double xAngle = 0;
                double yAngle = 0;
                if (xAxisNotNull)
                {
                    xAngle = GetAngle(new Vector(1, 0), transformedXAxis);
                }
                if (yAxisNotNull)
                {
                    yAngle = GetAngle(new Vector(0, 1), transformedYAxis);
                }

                // A zero cross product means both axes point along one line, the matrix is
                // singular, and rotation and skew cannot be separated uniquely.
                if (xAxisNotNull && yAxisNotNull && DoubleExtensions.IsZero(Math.Abs(Vector.CrossProduct(transformedXAxis, transformedYAxis))))
                {
                    // Linear dependence means skew in both x and y and no rotation. We can arbitrarily select a skew value for each axis.
                    Vector leadVector = Math.Abs(xAngle) <= Math.Abs(yAngle) ? transformedXAxis : transformedYAxis;

                    // With both skews at 45 degrees the skew matrix maps both unit axes onto the
                    // (1, 1) diagonal, matching the collapsed basis.
                    transform.SkewX = 45;
                    transform.SkewY = 45;

                    // Rescale since we introduced a skew. First we need to get rid of the old scale since we are overriden by skew.
                    // Note: ScaleX and ScaleY are always positive at this point since they are derived by the axes lengths, so we need to
                    // apply sign correction at the end.
                    transform.ScaleX *= 0.7071067811865476;
                    // 0.7071067811865476 is 1/sqrt(2); the skewed unit axis (1, 1) has length
                    // sqrt(2), so scaling by 1/sqrt(2) keeps the original axis lengths, e.g.
                    // length 2 becomes 1.414 times sqrt(2) = 2.
                    transform.ScaleY *= 0.7071067811865476;

                    // The rotation turns the (1, 1) diagonal onto the lead axis, the one with the
                    // smaller angle from its original axis.
                    transform.Rotation = GetAngle(new Vector(1, 1), leadVector);

                    // An axis pointing opposite the lead vector gets a negative scale, since
                    // lengths alone are always non-negative.
                    if (transformedXAxis*leadVector < 0)
                    {
                        transform.ScaleX = -transform.ScaleX;
                    }

                    if (transformedYAxis*leadVector < 0)
                    {
                        transform.ScaleY = -transform.ScaleY;
                    }
                }
                else if (xAxisNotNull || yAxisNotNull)
                {
                    // The axis that moved least is used as the rotation reference; if y is
                    // collapsed, x is always used.
                    if (yAxisNotNull == false || (xAxisNotNull && Math.Abs(xAngle) <= Math.Abs(yAngle)))
                    {
                        // Orthonormalize the x axis and deduce the rotation, then deduce the skew component between the transformed x and y axes.
                        Vector xFrame = transformedXAxis / transform.ScaleX;

                        // Orthogonalize and remove any scaling vector component along xFrame.
                        Vector yFrame = transformedYAxis - xFrame * (xFrame.X * transformedYAxis.X + xFrame.Y * transformedYAxis.Y);

                        // Obtain the orthogonalized scale amount.
                        transform.ScaleY = yFrame.Length;

                        // Subtracting the projection of y onto the unit x frame leaves the part of
                        // y orthogonal to x, whose length is the true y scale.
                        transform.Rotation = xAngle;

                        // The skew angle is the angular difference between the now orthogonalized x and y transformed unit vectors.
                        if (yAxisNotNull)
                        {
                            double skewAngle = GetAngle(transformedXAxis, transformedYAxis);

                            // A negative angle from x to y means the basis is mirrored, so the y
                            // scale is negated and the skew measured from the flipped side; e.g.
                            // -80 degrees gives SkewX of -10.
                            if (skewAngle < 0)
                            {
                                // Flip triangle such that x unit vector 
                                transform.ScaleY = -transform.ScaleY;

                                transform.SkewX = -skewAngle - 90;
                            }
                            else
                            {
                                // An unskewed basis has y at 90 degrees from x, so e.g. 80 degrees
                                // yields SkewX of 10.
                                transform.SkewX = 90 - skewAngle;
                            }
                        }
                    }
                    else
                    {
                        // Orthonormalize the y axis and deduce the rotation, then deduce the skew component between the transformed x and y axes.
                        Vector yFrame = transformedYAxis / transform.ScaleY;
                        // Mirrors the x branch: x is orthogonalized against the unit y frame.
                        Vector xFrame = transformedXAxis - yFrame * (yFrame.X * transformedXAxis.X + yFrame.Y * transformedXAxis.Y);

                        transform.ScaleX = xFrame.Length;
                        transform.Rotation = yAngle;

                        if (xAxisNotNull)
                        {
                            double skewAngle = GetAngle(transformedYAxis, transformedXAxis);

                            // From y to x, the normal angle is -90; a positive angle signals a
                            // mirrored basis, so the x scale is negated.
                            if (skewAngle > 0)
                            {
                                transform.ScaleX = -transform.ScaleX;
                                transform.SkewY = skewAngle - 90;
                            }
                            else
                            {
                                transform.SkewY = skewAngle + 90;
                            }
                        }
                    }
                }
            }

            return transform;
        }

        #endregion

        #region Transform Operations

        /// <summary>
        /// Moves the center of a composite transform while keeping the transformed origin in place.
        /// </summary>
        /// <param name="transform">The CompositeTransform that is updated.</param>
        /// <param name="center">The new center point.</param>
        public static void UpdateCenter(CompositeTransform transform, Point center)
        {
            // Skipped when the center is unchanged, which also avoids accumulating rounding in the
            // translation.
            if (transform.CenterX != center.X || transform.CenterY != center.Y)
            {
                // The origin is transformed before and after the center change, and the difference
                // is added to the translation, so the element does not visibly move.
                var before = transform.Transform(new Point(0, 0));

                transform.CenterX = center.X;
                transform.CenterY = center.Y;

                var after = transform.Transform(new Point(0, 0));

                transform.TranslateX += before.X - after.X;
                transform.TranslateY += before.Y - after.Y;
            }
        }

        /// <summary>
        /// Adjusts the translation of a composite transform so that the result stays in place when the origin changes.
        /// </summary>
        /// <param name="transform">The CompositeTransform that is updated.</param>
        /// <param name="oldOrigin">The previous origin.</param>
        /// <param name="newOrigin">The new origin.</param>
        public static void UpdateForNewOrigin(CompositeTransform transform, Point oldOrigin, Point newOrigin)
        {
            var zero = new Point(0, 0);
            var oldOffset = new Vector(oldOrigin.X, oldOrigin.Y);
            var newOffset = new Vector(newOrigin.X, newOrigin.Y);

            // Each origin is applied by shifting into its frame, transforming, and shifting back;
            // the translation difference keeps the rendered result where it was.
            var oldPosition = transform.Transform(zero - oldOffset) + oldOffset;
            var newPosition = transform.Transform(zero - newOffset) + newOffset;

            transform.TranslateX += oldPosition.X - newPosition.X;
            transform.TranslateY += oldPosition.Y - newPosition.Y;
        }

        /// <summary>
        /// Updates a composite transform rotating such that the fixed point location remains constant.
        /// </summary>
        /// <param name="transform">The CompositeTransform that is updated.</param>
        /// <param name="angle">Degrees to rotate.</param>
        /// <param name="fixedPoint">Fixed point coordinates.</param>
        public static void ApplyRotation(CompositeTransform transform, double angle, Point fixedPoint)
        {
            // A zero angle leaves the transform untouched.
            if (angle != 0)
            {
                // The fixed point is measured before and after rotating, and the drift is
                // cancelled through the translation so that point stays put.
                var temp = transform.Transform(fixedPoint);

                transform.Rotation += angle;

                var temp2 = transform.Transform(fixedPoint);

                transform.TranslateX += temp.X - temp2.X;
                transform.TranslateY += temp.Y - temp2.Y;
            }
        }

        /// <summary>
        /// Updates a composite transform scaling such that the fixed point location remains constant.
        /// The scale being applied is relative to the current scale; i.e. (2, 2) will double the current scale. 
        /// </summary>
        /// <param name="transform">The CompositeTransform that is updated.</param>
        /// <param name="scale">The relative amount to scale; (1,1) is the identity transform for scale.</param>
        /// <param name="origin">The origin of the UIElement being transformed.</param>
        /// <param name="fixedPoint">Fixed point coordinates.</param>
        public static void ApplyScale(CompositeTransform transform, Vector scale, Point origin, Point fixedPoint)
        {

            // The fixed point offset from the origin times (1 - scale) is how far it would move;
            // e.g. scale 2 and offset 10 give -10.
            var adjustedFixedPoint = new Vector((1 - scale.X) * (fixedPoint.X - origin.X), (1 - scale.Y) * (fixedPoint.Y - origin.Y));

            // This is a vector, so the transform's translation is not applied to the correction.
            adjustedFixedPoint = transform.Transform(adjustedFixedPoint);

            // @HACK scale of 0 cannot be applied due to SL bug.
            var xScale = DoubleExtensions.IsZero(transform.ScaleX) ? 0.001 : transform.ScaleX;
            var yScale = DoubleExtensions.IsZero(transform.ScaleY) ? 0.001 : transform.ScaleY;

            transform.ScaleX = xScale * scale.X;
            transform.ScaleY = yScale * scale.Y;

            transform.TranslateX += adjustedFixedPoint.X;
            transform.TranslateY += adjustedFixedPoint.Y;
        }

        /// <summary>
        /// Updates a composite transform skewing and scaling such that the fixed point location remains constant.
        /// The skew and scale are relative to the current transform, that is, if you supply 10 degrees of skew and
        /// 2x scale, that procuces a real skew of 10 degrees and a real scale of the existing scale * 2.
        /// </summary>
        /// <param name="transform">The CompositeTransform that is updated.</param>
        /// <param name="appliedSkew">Skew to apply in x and y.</param>
        /// <param name="appliedScale">Scale to apply in x and y.</param>
        /// <param name="origin">The point about which the transform is applied.</param>
        /// <param name="fixedPoint">Fixed point coordinates.</param>
        public static void ApplySkewScale(CompositeTransform transform, Vector appliedSkew, Vector appliedScale, Point origin, Point fixedPoint)
        {
            // Skew arrives in degrees and is turned into tangent factors, the form
            // ApplySkewScaleInternal expects; e.g. 45 degrees becomes 1.
            appliedSkew.X = Math.Tan(MathExtentions.ToRadians(appliedSkew.X));
            appliedSkew.Y = Math.Tan(MathExtentions.ToRadians(appliedSkew.Y));

            var transformMatrix = transform.Value;
            ApplySkewScaleInternal(transform, appliedSkew, appliedScale);

            var delta = new Vector(fixedPoint.X - origin.X, fixedPoint.Y - origin.Y);
            var pretransformMatrix = new Matrix(appliedScale.X, appliedSkew.Y * appliedScale.X, appliedSkew.X * appliedScale.Y, appliedScale.Y, 0, 0);
            // This is the displacement of the fixed point under the applied skew and scale,
            // negated so the translation adjustment cancels it.
            var invalidatingInterpretation = new Vector(delta.X - delta.X * pretransformMatrix.M11 - delta.Y * pretransformMatrix.M21, delta.Y - delta.X * pretransformMatrix.M12 - delta.Y * pretransformMatrix.M22);

            // The displacement is mapped through the matrix from before the update, so it is
            // expressed in the transform's output space.
            var newDelta = invalidatingInterpretation * transformMatrix;

            transform.TranslateX += newDelta.X;
            transform.TranslateY += newDelta.Y;
        }

        /// <summary>
        /// Updates a composite transform skewing and scaling such that the fixed point location remains constant.
        /// This version allows us to scale and skew using two basis vectors and a new set of basis vectors. The result
        /// is a skew and scale that transform the current basis vectors to the new basis vectors about the specified origin.
        /// </summary>
        /// <param name="transform">The CompositeTransform that is updated.</param>
        /// <param name="basisX">Current x-basis vector.</param>
        /// <param name="basisY">Current y-basis vector.</param>
        /// <param name="origin">The origin of the UIElement being transformed.</param>
        /// <param name="fixedPoint">Fixed point coordinates.</param>
        /// <param name="newBasisX">New x-basis vector.</param>
        /// <param name="newBasisY">New y-basis vector.</param>
        public static void ApplySkewScale(CompositeTransform transform, Vector basisX, Vector basisY, Point origin, Point fixedPoint, Vector newBasisX, Vector newBasisY)
        {
            var transformMatrix = transform.Value;

            // Inverting a singular basis, such as collinear basis vectors, makes Matrix.Invert
            // throw.
            var basis = new Matrix(basisX.X, basisX.Y, basisY.X, basisY.Y, 0, 0);
            basis.Invert();
            var changeOfBasis = new Matrix(newBasisX.X, newBasisX.Y, newBasisY.X, newBasisY.Y, 0, 0);

            // The product maps the current basis onto the new basis; its entries give the relative
            // scale and skew factors.
            var transPreTransform = basis * changeOfBasis;

            // Any section we just set to zero should never produce a valid combination (e.g. M21 should not move M22.)
            if (transPreTransform.M22 == 0 && transPreTransform.M21 != 0 ||
                transPreTransform.M11 == 0 && transPreTransform.M12 != 0)
            {
                throw new InvalidOperationException("CannotRealizeThisTransformViaSkewScale");
            }

            double skewX = 0;
            if (transPreTransform.M22 != 0)
            {
                // The skew factor is the off-diagonal term divided by the scale on that axis; e.g.
                // M21 0.5 and M22 2 give 0.25.
                skewX = transPreTransform.M21 / transPreTransform.M22;
            }
            double skewY = 0;
            if (transPreTransform.M11 != 0)
            {
                skewY = transPreTransform.M12 / transPreTransform.M11;
            }

            // Skew should be a percentage, not a percentage * 100.
            var appliedSkew = new Vector(skewX, skewY);
            var appliedScale = new Vector(transPreTransform.M11, transPreTransform.M22);

            ApplySkewScaleInternal(transform, appliedSkew, appliedScale);

            var delta = new Vector(fixedPoint.X - origin.X, fixedPoint.Y - origin.Y);
            var invalidatingInterpretation = new Vector(delta.X - delta.X * transPreTransform.M11 - delta.Y * transPreTransform.M21, delta.Y - delta.X * transPreTransform.M12 - delta.Y * transPreTransform.M22);
            var newDelta = invalidatingInterpretation * transformMatrix;

            transform.TranslateX += newDelta.X;
            transform.TranslateY += newDelta.Y;
        } 
        #endregion

        #region Private Methods

        #region Skew and Scale Helpers

        /// <summary>
        /// Gets the angle between two arbitrary vectors.
        /// </summary>
        /// <param name="v1">The vector whose angle was transformed.</param>
        /// <param name="v2">The vector that is the result of the transform on v1.</param>
        /// <returns>The angle in degrees between the two vector parameters.</returns>
        private static double GetAngle(Vector v1, Vector v2)
        {
            // Presuming that X axis representes Cos, and Y axis represets Sin of the same angle.
            return Math.Atan2(v1.X * v2.Y - v1.Y * v2.X, v1.X * v2.X + v1.Y * v2.Y) * 180 / Math.PI;
        }

        /// <summary>
        /// Updates a composite transform by skewing with scaling such that the fixed point location remains constant.
        /// </summary>
        /// <param name="transform">The CompositeTransform that is updated.</param>
        /// <param name="appliedSkew">Skew to apply in the x and y axes.</param>
        /// <param name="appliedScale">Scale to apply in the x and y axes.</param>
        private static void ApplySkewScaleInternal(CompositeTransform transform, Vector appliedSkew, Vector appliedScale)
        {
            // The current skews are combined as tangents, so new skew adds through the tangent
            // addition formula, not as plain degrees.
            var tanX = Math.Tan(MathExtentions.ToRadians(transform.SkewX));
            var tanY = Math.Tan(MathExtentions.ToRadians(transform.SkewY));

            // Skew factors are rescaled by the scale ratio because skew is applied before scale; a
            // zero scale on one axis drops the other axis's skew to avoid dividing by zero.
            if (transform.ScaleX == 0)
            {
                appliedSkew.Y = 0;
            }
            else
            {
                appliedSkew.Y *= transform.ScaleY / transform.ScaleX;
            }
            if (transform.ScaleY == 0)
            {
                appliedSkew.X = 0;
            }
            else
            {
                appliedSkew.X *= transform.ScaleX / transform.ScaleY;
            }


            transform.SkewX = MathExtentions.ToDegrees(Math.Atan2(appliedSkew.X + tanX, 1 + appliedSkew.X * tanY));
            transform.SkewY = MathExtentions.ToDegrees(Math.Atan2(appliedSkew.Y + tanY, 1 + appliedSkew.Y * tanX));

            // The combined skew stretches each axis, so the scales are corrected by the same (1 +
            // skew times tangent) factor used in the denominators above.
            transform.ScaleX *= appliedScale.X * (1 + appliedSkew.Y * tanX);
            transform.ScaleY *= appliedScale.Y * (1 + appliedSkew.X * tanY);
        } 
        #endregion

        #endregion
    }
}
