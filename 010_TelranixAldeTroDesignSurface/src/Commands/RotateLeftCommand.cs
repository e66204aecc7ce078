/*
 * Rotate-left command built on RotateCommand: it passes the scene view model to the base and names
 * its undo step with the rotate-left string from StringTable.
 */
using System.Collections.Generic;

using Telranix.Core;
using Telranix.DesignSurface;
using Telranix.DesignSurface.Commands;

using Telranix.AldeTro.DesignSurface.ViewModels;

namespace Telranix.AldeTro.DesignSurface.Commands
{
    public class RotateLeftCommand : RotateCommand
    {
        public RotateLeftCommand(SceneViewModel vm) : base(vm)
        {

        }

       protected override string UndoDescription
        {
            get
            {
                return StringTable.UndoUnit_RotateLeft;
            }
        }

        protected override void RotateElements(SceneEditTransaction transaction, List<SceneElement> selectedChildren)
        {
        }
    }
}
