/*
 * Spaces the selected elements evenly by the X centre of their bounds in the parent. It sorts them
 * left to right, keeps the first and last where they are, and moves each element in between onto
 * equal steps between those two centres. The new TranslateX values are recorded as undo units in
 * the transaction it is given.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Telranix.DesignSurface;
using Telranix.AldeTro.DesignSurface.ViewModels;
using Telranix.Core;
namespace Telranix.AldeTro.DesignSurface.Commands
{
    public class DistributeHorizontalCentersCommand : DistributeCommand
    {
        /// <summary>
        /// Creates a new DistributeHorizontalCentersCommand.
        /// </summary>
        public DistributeHorizontalCentersCommand(SceneViewModel vm) : base(vm) 
        {
        }

        protected override string UndoDescription
        {
            get { return StringTable.UndoUnit_DistributeHorizontalCenters; }
        }

         protected override void DistributeElements(SceneEditTransaction transaction, List<SceneElement> selectedChildren)
        {
            // The sort by bounds centre makes index 0 the leftmost element and the last index the
            // rightmost, so these two become the fixed ends of the spread.
            selectedChildren.Sort(new ElementComparer());
            double minCenterX;
            minCenterX = ((Base2DElement)selectedChildren[0]).GetBoundsInParent().Center().X;

            double maxCenterX;
            maxCenterX = ((Base2DElement)selectedChildren[selectedChildren.Count - 1]).GetBoundsInParent().Center().X;

            for (int i = 1; i < selectedChildren.Count - 1; i++)
            {
                Base2DElement element = selectedChildren[i] as Base2DElement;
                Rect curElementBounds = element.GetBoundsInParent();

                // The target centre is the i-th of Count-1 equal steps from the leftmost to the
                // rightmost centre. For example, centres 0, 10 and 40 give the middle element a
                // target of 0 + 40/2*1 = 20, so it moves by 10.
                double distanceBetween = minCenterX + (maxCenterX - minCenterX) / (selectedChildren.Count - 1) * i;
                double moveDistance = distanceBetween - curElementBounds.Center().X;
                double TranslateCurrent = RoundingHelper.RoundLength(element.TranslateX + moveDistance);
             
                transaction.AddUndoUnit(new PropertyDictionaryChangeUndoUnit(
                   SceneViewModel, element.DocumentNode, "TranslateX", element.TranslateX, TranslateCurrent));
            }
        }

        public class ElementComparer : IComparer<SceneElement>
        {
            public int Compare(SceneElement x, SceneElement y)
            {
                Rect xRect;
                xRect = ((Base2DElement)x).GetBoundsInParent();
                Rect yRect;
                yRect = ((Base2DElement)y).GetBoundsInParent();

                double valueX;
                valueX = xRect.Center().X;
                return valueX.CompareTo(yRect.Center().X);

            }
        }
    }
}
