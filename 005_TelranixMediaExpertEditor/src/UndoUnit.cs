namespace Telranix.MediaExpert.Editor
{
	/// <summary>
	/// An unit of undo history in the <see cref="Telranix.MediaExpert.Editor.UndoEngine"/>.  Represents an undoable action.  Note that
	/// this may be a simple action or may actually contain a number of atomic undos that, presumably,
	/// should all be treated as one parent action.  If you are creating a CompositeUndoUnit, please
	/// ensure that it never throws an exception while you are performing your undos and redos by
	/// ensuring that the exceptions are caught within the nested UndoUnits.  If you don't do this
	/// and a failure occurs, you could cause the CompositeUndoUnit to get into a state where part
	/// of it has been processed but some remaining pieces have not.  Say the exception occurred
	/// in the 3rd out of 5 nested UndoUnits.  If you let that exception get out of the 
	/// CompositeUndoUnit, since all undos succeed or fail as a whole, the remaining 3 will not
	/// be processed and the CompositeUndoUnit will still be on the stack, ready to try agin next
	/// time.  But since 2 of the items were already processed, they will be processed again,
	/// causing you to lose track of the state since you are now in a partial state and can't
	/// restore your changes.  So always protect your CompositeUndoUnit from exceptions and be
	/// sure to removed it from the stack if you have processed any changes or it will be reprocessed
	/// again next time.
	/// </summary>
	public abstract class UndoUnit
	{
		/// <summary>
		/// Attempt to merge an undoUnit into this one.  If the two units are able to be
		/// merged in a sensical way, the changes will be folded into this UndoUnit and 
		/// the follow up <see cref="Telranix.MediaExpert.Editor.UndoUnit"/> will be discarded.  
		/// Not all UndoUnits can be merged and so this may return false.  In such a case,  
		/// both <see cref="Telranix.MediaExpert.Editor.UndoUnit"/>s will remain on the UndoStack.  
		/// The undoUnit parameter is the follow up <see cref="Telranix.MediaExpert.Editor.UndoUnit"/> 
		/// that is attempting to merge with this <see cref="Telranix.MediaExpert.Editor.UndoUnit"/>.
		/// The undoUnit will not be merged if the Type
		/// of it is not the same as the original or if the originator is noe the same source.
		/// </summary>
		public abstract UndoUnitMergeResult Merge( UndoUnit undoUnit );

		/// <summary>
		/// Restore the state in the UndoUnit on the <see cref="Telranix.MediaExpert.Editor.Offa.Offstage"/> or
		/// On the Undo stack.
		/// </summary>
		public abstract void Redo();

		/// <summary>
		/// Override Undo.  
		/// </summary>
		public abstract void Undo();

		/// <summary>
		/// A key you can use for merge scenarios.  If this returns non-null and matches the MergeKey on future
		/// UndoUnits, those UndoUnits will have the opporunity to Merge themselves with this UndoUnits.
		/// This exists primarily as an optimization so that you cannot blindly attempt a merge, which is comparatively
		/// expensive.  Instead, if a MergeKey is returned, then it causes exclusions because it indicates that the UndoUnit
		/// MAY be able to merge with others that have the same key.  The Type of key is up to you.  If you return a non-null key,
		/// then your MergeKeys will be checked on Undo Units sent here to see if they are equal.  If they are, we go on to 
		/// try to merge the two units.  Default is null.  You only want to do this in limited circumstances because it
		/// will cause a call to Merge, which is comparatively expensive and, if it ends up not being possible to merge, 
		/// will have gained you nothing and cost you some CPU cycles.
		/// </summary>
		public abstract object MergeKey { get; }

		/// <summary>
		/// Default null; derived units override this to expose the object they affect.
		/// </summary>
		internal virtual IUndoAware UndoAware
		{
			// Hidden from other assemblies, so units outside this one always report null.
			get { return null; }
		}
	}
}
