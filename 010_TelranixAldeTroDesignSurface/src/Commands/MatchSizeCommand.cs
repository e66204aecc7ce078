/*
 * Gives the base MatchCommand an undo label and a size rule under which each element takes both
 * the width and the height of the primary size; the element's own current size is never read.
 */
using System.Windows;
using System.Windows.Controls;
using Telranix.Core;
using Telranix.DesignSurface;
using Telranix.DesignSurface.Commands;
using Telranix.Documents;
using Telranix.Documents.Undo;
using Telranix.AldeTro.DesignSurface.ViewModels;

namespace Telranix.AldeTro.DesignSurface.Commands
{
    public class MatchSizeCommand : MatchCommand
    {
        // CONSTRUCTION -----------------------------------------------------------------------------

        public MatchSizeCommand(SceneViewModel vm) : base(vm)
        {
        }



        // OBSERVERS -------------------------------------------------------------------------------

        protected override string UndoDescription
        {
            get { return StringTable.UndoUnit_MatchSize;  }
        }



        // IMPLEMENTATION --------------------------------------------------------------------------

        protected override Size GetSize(Base2DElement element, Size primarySize)
        {
            // Builds a new Size from both primary dimensions, so a primary of 120x40 yields 120x40
            // whatever the element measured before.
            return new Size(primarySize.Width, primarySize.Height);
        }
    }
}
