/*
 * Tests helpers of the media editor: CollectionChangedUndoUnit, which swaps a list between two
 * snapshots and merges with earlier units, CanonicalDecomposition of a Matrix into scale, rotation
 * and translation, and the CopyStream extension. The undo tests change a list in place and check
 * its contents after Undo, Redo and Merge.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Telranix.MediaExpert.Editor;
using Telranix.MediaExpert.Editor.Helpers;
using Xunit;

namespace BRAVATRO.Tests
{
    public class Part005EditorTests
    {
        [Fact]
        public void UndoOfALayerChangeRestoresTheOldLayersAndRedoTheNewOnes()
        {
            var layers = new List<object> { "background", "text" };
            var before = layers.ToList();
            layers.Add("shape");
            // The first argument is a copy taken before the change, and the second is the live
            // list. Undo writes the copy's items back into the live list, and Redo writes the
            // newer items back.
            var unit = new CollectionChangedUndoUnit(before, layers);

            unit.Undo();
            Assert.Equal(new object[] { "background", "text" }, layers);
            unit.Redo();
            Assert.Equal(new object[] { "background", "text", "shape" }, layers);
        }

        [Fact]
        public void SuccessiveLayerChangesMergeIntoOneStepOrCancelOut()
        {
            var layers = new List<object> { "a" };
            // Arguments are evaluated left to right, so ToList snapshots the list before Changed
            // adds to it.
            var first = new CollectionChangedUndoUnit(layers.ToList(), Changed(layers, "b"));
            var second = new CollectionChangedUndoUnit(layers.ToList(), Changed(layers, "c"));

            // The later unit takes over the earlier one's start: one undo goes back to "a".
            Assert.Equal(UndoUnitMergeResult.MergedIntoOneUnit, second.Merge(first));
            second.Undo();
            Assert.Equal(new object[] { "a" }, layers);

            // A change that is undone by the next one leaves nothing to undo.
            var add = new CollectionChangedUndoUnit(layers.ToList(), Changed(layers, "d"));
            var remove = new CollectionChangedUndoUnit(layers.ToList(), Removed(layers, "d"));
            // remove's result [a,b,c] equals add's starting list, so the pair leaves no step.
            Assert.Equal(UndoUnitMergeResult.MergedToNothing, remove.Merge(add));
            // The merge key is built from the live list the units change.
            Assert.Equal(new CollectionChangedUndoUnitKey(layers), remove.MergeKey);

            Assert.Throws<ArgumentNullException>(() => new CollectionChangedUndoUnit(null, layers));
            Assert.Throws<ArgumentNullException>(() => new CollectionChangedUndoUnit(layers, null));
        }

        [Fact]
        public void FlipAndRotateWorkOnTheDecompositionOfTheElementTransform()
        {
            var matrix = Matrix.Identity;
            matrix.Scale(2, 3);
            matrix.Rotate(30);
            matrix.Translate(5, 7);

            // Scale, then Rotate, then Translate are applied in that order, so the parts come back
            // as scale 2 and 3, angle 30 and offset (5,7), and Value rebuilds the matrix.
            var decomposition = new CanonicalDecomposition(matrix);
            Assert.Equal(2, decomposition.ScaleX, 9);
            Assert.Equal(3, decomposition.ScaleY, 9);
            Assert.Equal(30, decomposition.RotationAngle, 9);
            Assert.Equal(new Vector(5, 7), decomposition.Translation);
            AssertMatrix(matrix, decomposition.Value);

            // A mirrored transform (negative determinant) comes back as a negative Y scale.
            var mirrored = Matrix.Identity;
            mirrored.Scale(-1, 1);
            var flipped = new CanonicalDecomposition(mirrored);
            Assert.True(flipped.ScaleX * flipped.ScaleY < 0);
            AssertMatrix(mirrored, flipped.Value);
        }

        [Fact]
        public void CopyStreamCopiesInputsLongerAndShorterThanItsBuffer()
        {
            // Lengths are empty, shorter than the buffer and longer than it; byte values wrap
            // every 256.
            foreach (var length in new[] { 0, 10, 10000 })
            {
                var data = Enumerable.Range(0, length).Select(i => (byte)i).ToArray();
                var output = new MemoryStream();
                new MemoryStream(data).CopyStream(output);
                Assert.Equal(data, output.ToArray());
            }
        }

        /// <summary>
        /// Changed mutates the list and returns the same object, so a unit gets the live list, not
        /// a copy.
        /// </summary>
        private static IList Changed(List<object> list, string item)
        {
            list.Add(item);
            return list;
        }

        private static IList Removed(List<object> list, string item)
        {
            list.Remove(item);
            return list;
        }

        /// <summary>
        /// Each of the six entries is compared to 9 decimal places, because rebuilding goes through
        /// trigonometry and rounding.
        /// </summary>
        private static void AssertMatrix(Matrix expected, Matrix actual)
        {
            Assert.Equal(expected.M11, actual.M11, 9);
            Assert.Equal(expected.M12, actual.M12, 9);
            Assert.Equal(expected.M21, actual.M21, 9);
            Assert.Equal(expected.M22, actual.M22, 9);
            Assert.Equal(expected.OffsetX, actual.OffsetX, 9);
            Assert.Equal(expected.OffsetY, actual.OffsetY, 9);
        }
    }
}
