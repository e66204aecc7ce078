/*
 * Copies the scene view model's current selection. The command stays enabled only while the
 * selection is non-empty, and each selection change re-raises its can-execute state. On execution
 * it passes the selected elements' document nodes to PasteHelper.SetNodes. The static CopyElements
 * can also be called directly with any list of elements.
 */
using System;
using System.Collections.Generic;

using Telranix.DesignSurface;
using Telranix.DesignSurface.Commands;
using Telranix.AldeTro.DesignSurface.Tools.Behaviors;

namespace Telranix.AldeTro.DesignSurface.Commands
{
	public class CopyCommand : SceneCommand
	{
		#region Constructors

		public CopyCommand( SceneViewModel vm )
			: base( vm )
		{
			vm.SelectionChanged += ElementSelectionSet_Changed;
		}

		#endregion

		#region Eventhandlers

		void ElementSelectionSet_Changed( object sender, EventArgs e )
		{
			OnCanExecuteChanged( );
		}


		#endregion

		#region Public overrides

		protected override void DisposeManagedResources( )
		{
			SceneViewModel.SelectionChanged -= ElementSelectionSet_Changed;
			base.DisposeManagedResources( );
		}

		public override bool CanExecute( object parameter )
		{
			if ( !base.CanExecute( parameter ) )
				return false;

			return !SceneViewModel.ElementSelectionSet.IsEmpty;
		}

		public override void Execute( object parameter )
		{
			// Snapshot the selection into a new list so that later selection changes cannot alter
			// what is copied.
			List<SceneElement> elements = new List<SceneElement>( SceneViewModel.ElementSelectionSet.Selection );
			CopyElements( SceneViewModel, elements );
		}

		#endregion

		#region Static Methods

		public static void CopyElements( SceneViewModel viewModel, List<SceneElement> elements )
		{
			List<DocumentNode> nodes = new List<DocumentNode>( );
			elements.ForEach(
				e =>
				{
					nodes.Add( e.DocumentNode );
				} );
			PasteHelper.SetNodes( nodes );
		}


		#endregion
	}
}
