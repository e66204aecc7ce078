/*
 * Keeps the selected scene elements as a null-free, duplicate-free list sorted by the comparer,
 * plus a primary element. Every change, including Clear, the single-element overload and
 * RemoveSelection, goes through the full SetSelection. It builds the new list, picks the primary,
 * and raises the events only when the list or the primary actually differs.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Telranix.Core;

namespace Telranix.DesignSurface
{
    /// <summary>
    /// The selected elements of a scene view model, kept in the comparer's order, with one primary
    /// element. Changing is raised before and Changed after every change.
    /// </summary>
    public class SceneElementSelectionSet
    {
        private readonly SceneViewModel _viewModel;
        private readonly IComparer<SceneElement> _comparer;
        /// <summary>
        /// The list is swapped whole on each change and never edited in place.
        /// </summary>
        private List<SceneElement> _selection = new List<SceneElement>();

        public SceneElementSelectionSet(SceneViewModel viewModel, IComparer<SceneElement> comparer)
        {
            _viewModel = viewModel;
            _comparer = comparer;
        }

        public event EventHandler<SelectionSetChangingEventArgs<SceneElement>> Changing;

        public event EventHandler Changed;

        /// <summary>
        /// Each call wraps the list current at that moment, so a wrapper taken earlier keeps
        /// showing the old selection after a change.
        /// </summary>
        public ReadOnlyCollection<SceneElement> Selection
        {
            get { return _selection.AsReadOnly(); }
        }

        public SceneElement PrimarySelection { get; private set; }

        public int Count
        {
            get { return _selection.Count; }
        }

        public bool IsEmpty
        {
            get { return _selection.Count == 0; }
        }

        public bool IsSelected(SceneElement element)
        {
            return _selection.Contains(element);
        }

        public void Clear()
        {
            this.SetSelection(Enumerable.Empty<SceneElement>(), null);
        }

        public void SetSelection(SceneElement element)
        {
            this.SetSelection(new[] { element }, element);
        }

        /// <summary>
        /// Replaces the selection. A primary element that is not in the new selection is replaced by
        /// the last element of the selection.
        /// </summary>
        public void SetSelection(IEnumerable<SceneElement> selection, SceneElement primarySelection)
        {
            List<SceneElement> newSelection = selection.Where(e => e != null).Distinct().ToList();
            newSelection.Sort(_comparer);
            // Example: new list A, B, C with primary null or D gives primary C; an empty list
            // gives null.
            if (primarySelection == null || !newSelection.Contains(primarySelection))
            {
                primarySelection = newSelection.LastOrDefault();
            }
            // Both lists are sorted by the same comparer, so the same elements compare equal
            // regardless of the order they were passed in.
            if (newSelection.SequenceEqual(_selection) && primarySelection == this.PrimarySelection)
            {
                return;
            }
            if (this.Changing != null)
            {
                this.Changing(this, new SelectionSetChangingEventArgs<SceneElement>());
            }
            _selection = newSelection;
            this.PrimarySelection = primarySelection;
            if (this.Changed != null)
            {
                this.Changed(this, EventArgs.Empty);
            }
        }

        public void RemoveSelection(params SceneElement[] elements)
        {
            // Example: selection A, B, C with primary B; removing B leaves A, C and makes C
            // primary.
            this.SetSelection(_selection.Except(elements).ToList(), this.PrimarySelection);
        }
    }
}
