/*
 * Resizes an edited element by turning a drag's scale into a new Width and Height plus an adjusted
 * render transform. Initialize records the start size and, for path elements, a helper that
 * rescales their path data. ApplyScale computes the new size from the absolute scale and builds a
 * transform from the start transform with only the flip applied. It shifts that transform so the
 * top-left lands where the full scale would put it, records Width and Height as undo units, and
 * copies the result into the editing element set's tracker.
 */
using System;
using System.Linq;
using System.Windows;
using Telranix.AldeTro.DesignSurface.ViewModels;
using Telranix.AldeTro.DesignSurface.Models;
using Telranix.Documents.Undo;
using Telranix.DesignSurface;
using Telranix.DesignSurface.Tools;

namespace Telranix.AldeTro.DesignSurface.Tools.Behaviors.Tasks
{
    public class ResizeTask : ScaleTask
    {
        private Size _startSize;
        private PathTransformHelper _helper;

        public ResizeTask(ToolBehaviorContext toolBehavior) : base(toolBehavior)
        {
        }

        protected override void Initialize()
        {
            base.Initialize();
            _startSize = new Size(StartBounds.Width, StartBounds.Height);

            IPathElement pathElement = EditingElement as IPathElement;
            // Only IPathElement elements get a helper; for any other element, or a null result, it
            // stays null and ApplyScale skips the path update.
            _helper = pathElement != null ? pathElement.TryCreateTransformHelper(EditingElement.GetBounds().Size) : null;
        }

        protected Size ComputeSizeFromScaledDimensions(double scaledWidth, double scaledHeight)
        {
            // Signs are dropped, then each side is floored at the smaller of its start length and
            // the stroke thickness. Start width 40, stroke 4 and scaled width 1 give 4, while
            // start width 2 gives 2; lines and non-shape elements have a floor of 0.
            Size newSize = new Size(Math.Abs(scaledWidth), Math.Abs(scaledHeight));

            double strokeThickness = 0;
            if (EditingElement is ShapeElement && !(EditingElement is LineElement))
            {
                strokeThickness = Math.Abs(((ShapeElement)EditingElement).GetStrokeThickness());
            }
            newSize.Width = Math.Max(Math.Min(StartSize.Width, strokeThickness), newSize.Width);
            newSize.Height = Math.Max(Math.Min(StartSize.Height, strokeThickness), newSize.Height);
            return newSize;
        }

        protected Size ComputeNewSize(Vector scale)
        {
            // A start side under 1e-6 cannot be scaled, so when TestFlags holds for that axis the
            // pointer travel is used: a move from x=100 to x=130 gives width 30. Otherwise the
            // width is StartSize.Width × scale.X, e.g. 50 × 1.2 = 60.
            bool zeroWidth = Math.Abs(StartBounds.Width) < 1e-6;
            bool zeroHeight = Math.Abs(StartBounds.Height) < 1e-6;

            double scaledWidth, scaledHeight;
            if (zeroWidth && TestFlags(EdgeFlags.Left | EdgeFlags.Right))
            {
                Point pointerPosition = CurrentPointerPosition;
                scaledWidth = pointerPosition.X - StartPointerPosition.X;
            }
            else
            {
                scaledWidth = StartSize.Width * scale.X;
            }

            if (zeroHeight && TestFlags(EdgeFlags.Top | EdgeFlags.Bottom))
            {
                Point pointerPosition = CurrentPointerPosition;
                scaledHeight = pointerPosition.Y - StartPointerPosition.Y;
            }
            else
            {
                scaledHeight = StartSize.Height * scale.Y;
            }

            return ComputeSizeFromScaledDimensions(scaledWidth, scaledHeight);
        }

        protected override void ApplyScale(Vector scale, Point center)
        {
            // The size uses the absolute scale while flip keeps only the signs: scale (-1.5, 2)
            // gives size scale (1.5, 2) and flip (-1, 1).
            Vector nScale = new Vector(Math.Abs(scale.X), Math.Abs(scale.Y));
            Vector flip = new Vector(scale.X < 0 ? -1 : 1, scale.Y < 0 ? -1 : 1);

            Point startCenter = this.StartCenter;
            Vector startVector = new Vector(startCenter.X, StartCenter.Y);
            Size elementSize = ComputeNewSize(nScale);
            Point topLeft = StartBounds.TopLeft;

            // TL transformation input
            CompositeTransform tlTransform = (CompositeTransform)StartTransform.Clone();
            // Where the top-left corner would land if the full signed scale were applied to the
            // start transform around the start center; the final transform is corrected to hit
            // this point.
            TransformHelper.ApplyScale(tlTransform, scale, this.StartCenter, center);
            Point newTL = tlTransform.Transform(topLeft - startVector) + startVector;

            // Computing the transform output origin based on the new size
            Point transformOrigin = EditingElement.RenderTransformOrigin;
            // RenderTransformOrigin is relative, so it is scaled by the new size: origin (0.5,
            // 0.5) on an 80×40 element gives (40, 20).
            transformOrigin.X *= elementSize.Width;
            transformOrigin.Y *= elementSize.Height;

            CompositeTransform tlTransformOrigin = (CompositeTransform)StartTransform.Clone();
            TransformHelper.ApplyScale(tlTransformOrigin, flip, transformOrigin, center);

            Vector originVector = new Vector(transformOrigin.X, transformOrigin.Y);
            // Where the top-left lands under the flip-only transform; its difference from newTL is
            // added to the translation so the resized element stays anchored like the scaled one.
            Point newOrigin = tlTransformOrigin.Transform(topLeft - originVector) + originVector;

            // Apply translation correction to composite transform
            tlTransformOrigin.TranslateX += newTL.X - newOrigin.X;
            tlTransformOrigin.TranslateY += newTL.Y - newOrigin.Y;

            UpdateElementTransform(EditingElement, tlTransformOrigin, TransformFlags.ScaleX | TransformFlags.ScaleY | TransformFlags.TranslateX | TransformFlags.TranslateY);

            // Each undo unit carries the old and new value, so the size change is part of the edit
            // transaction.
            this.EditTransaction.AddUndoUnit(new PropertyDictionaryChangeUndoUnit(this.ActiveSceneViewModel, EditingElement.DocumentNode, "Width", EditingElement.Width, elementSize.Width));
            this.EditTransaction.AddUndoUnit(new PropertyDictionaryChangeUndoUnit(this.ActiveSceneViewModel, EditingElement.DocumentNode, "Height", EditingElement.Height, elementSize.Height));

            if (_helper != null)
            {
                // scale × flip equals the absolute scale on each axis, since flip has the same
                // sign as scale.
                _helper.Update(scale.X * flip.X, scale.Y * flip.Y);
            }

            // The element set's tracker is synced from the updated element, with bounds at the
            // origin sized to the new Width and Height, and OnTrackerChanged is called afterwards.
            EditingElementSet.RenderTransform.TranslateX = EditingElement.TranslateX;
            EditingElementSet.RenderTransform.TranslateY = EditingElement.TranslateY;
            EditingElementSet.RenderTransform.ScaleX = EditingElement.ScaleX;
            EditingElementSet.RenderTransform.ScaleY = EditingElement.ScaleY;
            EditingElementSet.Bounds = new Rect(0, 0, EditingElement.Width, EditingElement.Height);
            EditingElementSet.OnTrackerChanged();
        }

        public Size StartSize
        {
            get { return _startSize; }
        }

        public override string UndoUnitString
        {
            get { return StringTable.UndoUnit_Resize; }
        }
    }
}
