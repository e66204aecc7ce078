/*
 * Records a list's contents before and after a change so that the change can be undone and redone.
 * The constructor keeps the given old list and takes a snapshot copy of the live list as NewList.
 * Undo and Redo push one snapshot back into Instance, either through the collection's own merge or
 * by clearing and refilling it. MergeKey wraps Instance in a key that compares by reference, so
 * only units for the same list object are offered to Merge.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Telranix.MediaExpert.Editor
{
    public sealed class CollectionChangedUndoUnit : UndoUnit
    {
        /// <summary>
        /// Copies the items into a separate List so later edits to the live list do not alter the
        /// snapshot; for a live list holding a and b, the copy holds a and b.
        /// </summary>
        private static List<object> CreateList(IList list)
        {
            var newList = new List<object>(list.Count);
            newList.AddRange(list.Cast<object>());
            return newList;
        }

        public CollectionChangedUndoUnit()
        {
            
        }

        ///Assigns the arguments to properties and also creates a new list for new list
        public CollectionChangedUndoUnit(IList oldList, IList instance)
        {
            if (oldList == null)
                throw new ArgumentNullException("oldList");
            if (instance == null)
                throw new ArgumentNullException("instance");

            Instance = instance;
            OldList = oldList;
            NewList = CreateList(instance);
        }

        public IList Instance { get; set; }

        public override object MergeKey
        {
			get { return new CollectionChangedUndoUnitKey( Instance ); }
        }

        /// <summary>
        /// Is NewList
        /// </summary>
        public IList NewList { get; set; }

        /// <summary>
        /// The old list
        /// </summary>
        public IList OldList { get; set; }

        /// <summary>
        /// See if we can process this UndoUnit
        /// </summary>
        public override UndoUnitMergeResult Merge(UndoUnit undoUnit)
        {
            // The cast throws if the follow-up unit is of another type; the merge key normally
            // pairs only units for the same list.
            var u = (CollectionChangedUndoUnit)undoUnit;

            // Items are compared with object !=, which is a reference comparison, so two equal
            // boxed numbers count as different. Snapshots of equal length with matching items
            // yield MergedToNothing; otherwise this unit takes the follow-up's OldList.
            if (u.OldList.Count == NewList.Count &&
                !NewList.Cast<object>().Where((t, i) => u.OldList[i] != t).Any())
            {
                //under these circumstances we lost the entire operation
                return UndoUnitMergeResult.MergedToNothing;
            }

            OldList = u.OldList;
            return UndoUnitMergeResult.MergedIntoOneUnit;
        }

        public override void Redo()
        {
            SynchronizeList(NewList);
        }

        void SynchronizeList(IList destination)
        {

            var undoAwareCollection = Instance as IUndoAwareCollection;
            // A collection that handles undo itself is handed the target snapshot to reconcile,
            // and the clear-and-refill path is skipped.
            if( undoAwareCollection != null )
            {
                undoAwareCollection.Merge( destination );
                return;
            }

            var deferable = Instance as IDeferable;
            // Defer is used only when the list supports it; the finally block disposes its handle
            // even if Add throws, so the deferral is ended either way.
            var iDisposable = deferable == null ? null : deferable.Defer();
            try
            {
                // Now we have to alter the VisualCollection to look like the old one again:
                Instance.Clear();
                foreach( object item in destination )
                    Instance.Add( item );
            }
            finally
            {
                if (iDisposable != null) 
                    iDisposable.Dispose();
            }
        }

        /// <summary>
        /// Undo - sets new list to old list
        /// </summary>
        public override void Undo()
        {
            SynchronizeList(OldList);
        }
    }

    public sealed class CollectionChangedUndoUnitKey
    {
		public CollectionChangedUndoUnitKey( IList instance )
		{
			if( instance == null )
				throw new ArgumentNullException( "instance" );

			Instance = instance;
		}

		public override bool Equals( object obj )
		{
			// Two keys are equal only when they wrap the same list object, which matches
			// GetHashCode using that object's own hash.
			var instance = obj as CollectionChangedUndoUnitKey;
			return instance != null
			       && instance.Instance == Instance;
		}

		public override int GetHashCode()
		{
			return Instance.GetHashCode();
		}

		public IList Instance { get; private set; }
    }
}
