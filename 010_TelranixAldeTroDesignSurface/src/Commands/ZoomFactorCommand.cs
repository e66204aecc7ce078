using System;
using System.Windows;
using static Telranix.Controls.ZoomViewer;
using Telranix.DesignSurface;
using Telranix.DesignSurface.Commands;
using Telranix.AldeTro.DesignSurface.ViewModels;
using Telranix.AldeTro.DesignSurface.Views;

namespace Telranix.AldeTro.DesignSurface.Commands
{
    /// <summary>
    /// Command to handle the ZoomFactor. Defers to the shared ZoomFactorCommand after getting the ZoomViewer
    /// </summary>
    public class ZoomFactorCommand : SceneViewCommand
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="view"></param>		
        public ZoomFactorCommand(PrintView view)
            : base(view)
        { }


        /// <summary>
        /// Clean up managed resources.
        /// </summary>
        protected override void DisposeManagedResources()
        {
            base.DisposeManagedResources();
        }


        private void BaseSceneView_ZoomChanged(object sender, EventArgs e)
        {
        }

        #region Command Members

        /// <summary>
        /// See <see cref="ICommand.CanExecute(object)"/>
        /// </summary>
        public override bool CanExecute(object parameter)
        {
            // SceneView must be a PrintView, or the cast throws. The shared ZoomFactor logic works
            // on its artboard.
            return ZoomFactor.CanExecute(parameter, ((PrintView)SceneView).Artboard);
        }

        /// <summary>
        /// See <see cref="ICommand.Execute(object)"/>
        /// </summary>
        public override void Execute(object parameter)
        {
            // Same cast as CanExecute. Zooming acts on the artboard, not on the view model.
            ZoomFactor.Execute(parameter, ((PrintView)SceneView).Artboard);
        }


        #endregion

    }
}
