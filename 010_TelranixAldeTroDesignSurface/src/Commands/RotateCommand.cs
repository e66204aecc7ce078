/*
 * Base class for rotate commands. It is enabled while at least one element is selected. Execute
 * opens an edit transaction labelled with the subclass's UndoDescription, passes a snapshot of the
 * selection to RotateElements and commits. It then refreshes the selection on the PrintViewModel.
 */
using System.Collections.Generic;

using Telranix.DesignSurface;
using Telranix.AldeTro.DesignSurface.ViewModels;
using Telranix.DesignSurface.Commands;

namespace Telranix.AldeTro.DesignSurface.Commands
{
	public abstract class RotateCommand : SceneCommand
	{
		public RotateCommand( SceneViewModel vm )
			: base( vm )
		{
		}

		public override bool CanExecute( object parameter )
		{
			if ( !base.CanExecute( parameter ) )
				return false;
			return base.SceneViewModel.ElementSelectionSet.Count > 0;
		}

		/// <summary>
		/// Sealed so subclasses only supply RotateElements and UndoDescription. The selection
		/// refresh runs after the transaction has been committed and disposed.
		/// </summary>
		public sealed override void Execute( object parameter )
		{
			using ( SceneEditTransaction transaction = base.SceneViewModel.Document.CreateEditTransaction( UndoDescription ) )
			{
				List<SceneElement> selectedChildren = new List<SceneElement>( base.SceneViewModel.ElementSelectionSet.Selection );
				RotateElements( transaction, selectedChildren );
				transaction.Commit( );
			}
			(SceneViewModel as PrintViewModel).RefreshSelection( );
		}

		protected abstract void RotateElements( SceneEditTransaction transaction, List<SceneElement> selectedChildren );

		protected abstract string UndoDescription
		{
			get;
		}
	}
}
