/*
 * Lets a PrintView's artboard switch to actual size by forwarding both availability and execution
 * to the shared ZoomViewer.ActualSize command, with the view's Artboard as the target.
 */
using System;
using Telranix.DesignSurface.Commands;
using Telranix.DesignSurface;
using Telranix.AldeTro.DesignSurface.Views;
using Telranix.Controls;

namespace Telranix.AldeTro.DesignSurface.Commands
{
    public class ActualSizeCommand : SceneViewCommand
    {

        public ActualSizeCommand(PrintView view)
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
            // The cast assumes SceneView is the PrintView given to the constructor; any other view
            // type would throw InvalidCastException here and in Execute.
            return ZoomViewer.ActualSize.CanExecute(null, ((PrintView)this.SceneView).Artboard);
        }

        public override void Execute(object parameter)
        {
            ZoomViewer.ActualSize.Execute(null, ((PrintView)this.SceneView).Artboard);
        }
    }
}
