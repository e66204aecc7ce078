/*
 * Fits the print view's artboard to its viewer by sending the ZoomViewer.Fit routed command to the
 * artboard, both for the enabled check and for execution.
 */
using Telranix.Controls;
using Telranix.DesignSurface.Commands;
using Telranix.AldeTro.DesignSurface.Views;

using System;

namespace Telranix.AldeTro.DesignSurface.Commands
{
	public class FitCommand : SceneViewCommand
	{
		public FitCommand(PrintView view)
			: base(view)
		{
		}

		protected override void DisposeManagedResources()
		{
			base.DisposeManagedResources();
		}

		void BaseSceneView_ZoomChanged(object sender, EventArgs e)
		{
		}

		public override bool CanExecute(object parameter)
		{
			// The cast requires SceneView to be a PrintView; any other view throws.
			return (ZoomViewer.Fit.CanExecute(null, ((PrintView)this.SceneView).Artboard));
		}

		public override void Execute(object parameter)
		{
			ZoomViewer.Fit.Execute(null, ((PrintView)this.SceneView).Artboard);
		}
	}
}
