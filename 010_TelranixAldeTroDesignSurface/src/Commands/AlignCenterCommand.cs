/*
 * Centres elements horizontally on the primary selection. The AlignCommand base asks GetOffset for
 * each element's shift and labels the undo step with UndoDescription.
 */
using Telranix.Core;
using System.Windows;
using Telranix.Core.Data;
using Telranix.Documents;
using Telranix.DesignSurface;
using Telranix.DesignSurface.Commands;
using Telranix.Documents.Undo;

using Telranix.AldeTro.DesignSurface.ViewModels;

namespace Telranix.AldeTro.DesignSurface.Commands
{
    public class AlignCenterCommand : AlignCommand
    {
        public AlignCenterCommand(SceneViewModel vm)
            : base(vm)
        {
        }

        /// <summary>
        /// Only X moves. For example, a primary spanning 0..100 (centre 50) and an element spanning
        /// 10..30 (centre 20) give an offset of (30, 0).
        /// </summary>
        protected override Point GetOffset(Rect primaryBoundingBox, Rect elementBoundingBox)
        {
            return new Point((primaryBoundingBox.Left + primaryBoundingBox.Right) / 2.0 - (elementBoundingBox.Left + elementBoundingBox.Right) / 2.0, 0);
        }

        protected override string UndoDescription
        {
            get { return StringTable.UndoUnit_AlignCenter; }
        }
    }
}
