/*
 * Spaces selected elements so their top edges are evenly apart between the highest and the lowest
 * one. Elements are sorted by top and the outer two stay put. Every inner element gets a
 * TranslateY change, recorded as an undo unit in the transaction the DistributeCommand base
 * supplies.
 */
using System;
using Telranix.Core;
using Telranix.DesignSurface;
using Telranix.DesignSurface.Commands;
using Telranix.Documents.Undo;
using System.Collections.Generic;


using Telranix.AldeTro.DesignSurface.ViewModels;
using System.Windows;
using System.Diagnostics;

namespace Telranix.AldeTro.DesignSurface.Commands
{
    public class DistributeTopCommand : DistributeCommand
    {
        #region ElementComparer

        /// <summary>
        /// Orders elements by the top of their bounds in their parent, ascending; it casts both
        /// elements to Base2DElement.
        /// </summary>
        public class ElementComparer : IComparer<SceneElement>
        {
            #region IComparer<SceneElement> Members
            public int Compare(SceneElement x, SceneElement y)
            {
                Rect rx = ((Base2DElement)x).GetBoundsInParent();
                Rect ry = ((Base2DElement)y).GetBoundsInParent();
                return rx.Top.CompareTo(ry.Top);
            }
            #endregion
        }
        #endregion

        #region Constructor

        public DistributeTopCommand(SceneViewModel vm)
            : base(vm)
        {
        }
        #endregion

        #region Overrides

        protected override string UndoDescription
        {
            get
            {
                return StringTable.UndoUnit_DistributeTop;
            }
        }

        protected override void DistributeElements(SceneEditTransaction transaction, List<SceneElement> selectedChildren)
        {
            // Sorting elements based on their position..
            selectedChildren.Sort(new ElementComparer());

            // First element position || Last element position
            double firstPos, lastPos;
            Rect boundsFirst = ((Base2DElement)selectedChildren[0]).GetBoundsInParent();
            Rect boundsLast = ((Base2DElement)selectedChildren[selectedChildren.Count - 1]).GetBoundsInParent();
            firstPos = boundsFirst.Top;
            lastPos = boundsLast.Top;

            // With two elements there are no inner elements, so nothing changes.
            for (int i = 1; i < selectedChildren.Count - 1; ++i)
            {
                Base2DElement element = selectedChildren[i] as Base2DElement;
                Rect bounds = element.GetBoundsInParent();
                // The step is the span divided by the number of gaps. For example, tops 0, 10, 70,
                // 90 give a step of 30, so element 1 targets 30 (delta 20) and element 2 targets
                // 60 (delta -10).
                double controlPos = firstPos + ((lastPos - firstPos) / (selectedChildren.Count - 1)) * i;
                double delta = controlPos - bounds.Top;
                // In debug builds, checks that fresh bounds give the same delta to within 0.1.
                Debug.Assert(Math.Abs(controlPos - element.GetBoundsInParent().Top - delta) < 0.1);

                // The shift is added to TranslateY and rounded with RoundingHelper, so the final
                // top can differ slightly from the target.
                double newPos = RoundingHelper.RoundLength(element.TranslateY + delta);
                transaction.AddUndoUnit(new PropertyDictionaryChangeUndoUnit(SceneViewModel, element.DocumentNode, "TranslateY", element.TranslateY, newPos));
            }
        }
        #endregion
    }
}
